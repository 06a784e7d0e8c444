/*
 * Names the kinds of control a design model can describe, from value types like Boolean and
 * Numeric to containers like Tabs and views like Chart.
 */
namespace FenraNix.UI.Design.Models.Controls
{
    public enum UIControlKind
    {
        /// <summary>
        /// Custom is the first member, so it is the enum's default value, zero.
        /// </summary>
        Custom,
        Instance,
        Text,
        Image,
        Button,
        Static,
        Separator,
        Boolean,
        Numeric,
        String,
        DateTime,
        TimeSpan,
        Dictionary,
        Lookup,
        File,
        SearchBox,
        Progress,
        CrumbBar,
        View,
        MultiWorkspace,
        Workspace,
        Tabs,
        Sections,
        MasterDetail,
        Buttons,
        NavBar,
        List,
        Tree,
        Chart,
        Web,
        Map
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Panels
{
    public interface ICustomHeaderButton : IButton
    {
    }
    public interface IDockElement : IControl
    {
        string Id { get; }
    }
    public interface IDockElementLegacy : IDockElement, IControlWithLayoutSuspend
    {
    }
    public interface IDockPagesControl
    {
    }
    public interface IDockPanelLegacy : IControlWithLayoutSuspend
    {
    }
    public interface IFrameControl : IControlWithLayoutSuspend
    {
    }
    public interface IGroupPanelControl : IControlWithLayoutSuspend
    {
    }
    public interface INavigationPageBase
    {
    }
    public interface INavigationPane
    {
    }
    public interface ISplitContainerControl : FenraNix.UI.Controls.Layouts.ISplitLayoutControl
    {
        new ISplitPanel Panel1 { get; }
        new ISplitPanel Panel2 { get; }
        SplitPanelIdentity FixedPanel { get; set; }
        SplitPanelIdentity CollapsePanel { get; set; }
        bool IsPanelCollapsed { get; set; }
        event EventHandler SplitterPositionChanged;
    }
    public interface ISplitPanel
    {
        object Container { get; }
        double MinimumSize { get; set; }
    }
    public interface ITabbedControl : IControl
    {
        IList<ITabbedPage> Pages { get; }
        ITabbedPage? ActivePage { get; set; }
        ITabbedPage CreatePage();
    }
    public interface ITabbedPage : IContentControl, IControlWithCaption, IControlWithIcon, IControlWithLayoutSuspend
    {
    }
}

namespace FenraNix.UI.Controls.Panels
{
    /// <summary>
    /// How a dock pages control shows its pages.
    /// </summary>
    public enum DockViewType
    {
        Tabs
    }

    /// <summary>
    /// Where a dock panel sits.
    /// </summary>
    public enum DockPanelStyle
    {
        None,
        Left,
        Right,
        Top,
        Bottom,
        Fill,
        TabbedDocument
    }
}

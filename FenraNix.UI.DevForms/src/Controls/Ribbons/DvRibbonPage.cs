/*
 * Wraps a DevExpress RibbonPage as IRibbonPage, forwarding caption, icon and tag to the real page
 * and exposing its groups as a transforming proxy list. RefreshVisibility hides each group that
 * has no item with Always visibility, and hides the page when no group stays visible.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRibbonPage : IRibbonPage
    {
        public RibbonPage RealPage { get; }

        public IList<IRibbonPageGroup> Groups { get; }

        public string Caption
        {
            get => RealPage.Text;
            set => RealPage.Text = value;
        }

        public object Icon
        {
            get => RealPage.Image;
            // Values that are not an Image are stored as null.
            set => RealPage.Image = value as Image;
        }

        public object Tag
        {
            get => RealPage.Tag;
            set => RealPage.Tag = value;
        }

        public DvRibbonPage(RibbonPage realPage)
        {
            Guard.ArgumentNotNull(realPage, nameof(realPage));

            RealPage = realPage;
            // The first lambda wraps a real group and the third unwraps a DvRibbonPageGroup,
            // yielding null for other types. The second builds a fresh real group for any
            // IRibbonPageGroup by shallow-copying its interface properties into a new
            // DvRibbonPageGroup.
            Groups = RealPage.Groups.ToTransformProxyListFormCollection<RibbonPageGroup, IRibbonPageGroup>(
                group => new DvRibbonPageGroup(group),
                group =>
                {
                    var newGroup = new DvRibbonPageGroup(new RibbonPageGroup());
                    CloneHelper.ShallowInterfaceUpdate<IRibbonPageGroup>(group, newGroup);
                    return newGroup.RealGroup;
                },
                group => (group as DvRibbonPageGroup)?.RealGroup);
        }

        internal void RefreshVisibility()
        {
            var visible = false;

            foreach (DvRibbonPageGroup group in Groups)
            {
                // Example: a group holding one item set to Never and one set to Always counts as
                // visible. A group whose items are all Never is hidden.
                var groupVisible = group.RealGroup.ItemLinks.Any(x => x.Item.Visibility == BarItemVisibility.Always);
                group.RealGroup.Visible = groupVisible;
                visible |= groupVisible;
            }

            // The page is hidden when it has no groups at all, since visible stays false.
            RealPage.Visible = visible;
        }
    }
}

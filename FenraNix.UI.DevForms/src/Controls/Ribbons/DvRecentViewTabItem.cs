/*
 * Wraps a RecentTabItem. Its ContentPanel wraps the tab's TabPanel, built once in the constructor.
 */
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;

// ReSharper disable once CheckNamespace
namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRecentViewTabItem : DvRecentViewItem, IRecentViewTabItem
    {
        public IRecentViewPanel ContentPanel { get; }

        public DvRecentViewTabItem(RecentTabItem realItem) : base(realItem)
        {
            ContentPanel = new DvRecentViewPanel(realItem.TabPanel);
        }
    }
}

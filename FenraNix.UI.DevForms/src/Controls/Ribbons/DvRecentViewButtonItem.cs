/*
 * Wraps a RecentButtonItem; caption, image and click handling all come from DvRecentViewItem.
 */
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;

// ReSharper disable once CheckNamespace
namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRecentViewButtonItem : DvRecentViewItem, IRecentViewButtonItem
    {
        public DvRecentViewButtonItem(RecentButtonItem realItem) : base(realItem)
        {
        }
    }
}

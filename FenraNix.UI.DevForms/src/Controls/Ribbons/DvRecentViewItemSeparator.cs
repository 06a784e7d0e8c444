/*
 * Wraps a RecentSeparatorItem; apart from the underlying item, it adds no caption, image or click.
 */
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;

// ReSharper disable once CheckNamespace
namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRecentViewItemSeparator : DvRecentViewItemBase, IRecentViewItemSeparator    {
        public DvRecentViewItemSeparator(RecentSeparatorItem realItem) : base(realItem)
        {
        }
    }
}

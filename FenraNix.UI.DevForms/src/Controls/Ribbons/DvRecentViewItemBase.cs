/*
 * Base wrapper that keeps the DevExpress recent item it adapts; the item is checked with
 * Guard.ArgumentNotNull and fixed at construction.
 */
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.Utils;

// ReSharper disable once CheckNamespace
namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRecentViewItemBase : IRecentViewItemBase
    {
        public RecentItemBase RealItem { get; }

        public DvRecentViewItemBase(RecentItemBase realItem)
        {
            Guard.ArgumentNotNull(realItem, nameof(realItem));
            RealItem = realItem;
        }
    }
}

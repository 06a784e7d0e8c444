/*
 * Base for the backstage item wrappers: it holds the native DevExpress item, checked for null, so
 * subclasses and the backstage control can reach it through RealItem.
 */
using DevExpress.XtraBars.Actions;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    class DvBackstageViewItemBase : IBackstageViewItemBase
    {
        public BackstageViewItemBase RealItem { get; }

        public DvBackstageViewItemBase(BackstageViewItemBase realItem)
        {
            Guard.ArgumentNotNull(realItem, nameof(realItem));

            RealItem = realItem;
        }
    }
}

/*
 * Wraps a native backstage separator, adding no members beyond the type that
 * IBackstageViewItemSeparator needs.
 */
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;

namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    class DvBackstageViewItemSeparator : DvBackstageViewItemBase, IBackstageViewItemSeparator
    {
        public DvBackstageViewItemSeparator(BackstageViewItemSeparator realItem) : base(realItem)
        {
        }
    } 
}

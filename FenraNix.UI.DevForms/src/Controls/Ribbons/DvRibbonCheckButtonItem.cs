/*
 * Adapts a BarCheckItem to IRibbonCheckButtonItem. RealItem narrows the base item with a cast, and
 * Checked reads and writes the bar item's own checked state.
 */
using DevExpress.XtraBars;
using FenraNix.UI.Controls.Ribbons;

// ReSharper disable once CheckNamespace
namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRibbonCheckButtonItem : DvRibbonItem, IRibbonCheckButtonItem
    {
        public new BarCheckItem RealItem => (BarCheckItem)base.RealItem;

        public bool Checked { get => RealItem.Checked; set => RealItem.Checked = value; }

        public DvRibbonCheckButtonItem(BarCheckItem realItem) : base(realItem)
        {
        }
    }
}

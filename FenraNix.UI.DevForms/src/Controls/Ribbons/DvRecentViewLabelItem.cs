using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;

// ReSharper disable once CheckNamespace
namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRecentViewLabelItem : DvRecentViewItem, IRecentViewLabelItem
    {
        public new RecentLabelItem RealItem => (RecentLabelItem)base.RealItem;

        public DvRecentViewLabelItem(RecentLabelItem realItem) : base(realItem)
        {
            // The selectable state is left as it is, so wrapping the item again keeps it; a new
            // label starts not selectable (see DvRecentViewControl.CreateLabelItem).
        }

        protected override void OnClickEventChanged(bool isSubscribed)
        {
            // A label is only selectable while someone listens for clicks; with none it falls back
            // to the toolkit default.
            RealItem.AllowSelect = isSubscribed ? DefaultBoolean.True : DefaultBoolean.Default;
        }
    }
}

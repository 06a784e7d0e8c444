/*
 * Wraps a DevExpress BarItemLink and resolves its item back to the wrapper held in the owning
 * ribbon's Items list. Two wrappers of the same native link compare equal, so a newly made wrapper
 * matches one already in a proxy list.
 */
using System.Linq;
using DevExpress.XtraBars;
using FenraNix.Utils;
using FenraNix.UI.Controls.Ribbons;

namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal sealed class DvRibbonItemLink : IRibbonItemLink
    {
        public BarItemLink RealLink { get; }
        public IRibbonItem Item
        {
            get
            {
                var realItem = RealLink.Item;
                // Does a linear search of the ribbon's Items proxy by RealItem. The casts require
                // a RibbonBarManager whose ribbon implements IRibbonControl, and the result is
                // null when no wrapper matches.
                return ((IRibbonControl)((DevExpress.XtraBars.Ribbon.RibbonBarManager)realItem.Manager).Ribbon).Items.FirstOrDefault(x => ((DvRibbonItem)x).RealItem == realItem);
            }
        }

        public DvRibbonItemLink(BarItemLink realLink)
        {
            Guard.ArgumentNotNull(realLink, nameof(realLink));
            RealLink = realLink;
        }

        private bool Equals(DvRibbonItemLink other)
        {
            return Equals(RealLink, other.RealLink);
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            return obj is DvRibbonItemLink link && Equals(link);
        }
        public override int GetHashCode()
        {
            return RealLink?.GetHashCode() ?? 0;
        }
    }
}

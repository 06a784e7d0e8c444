/*
 * Wraps a DevExpress RibbonPageGroup as IRibbonPageGroup, forwarding glyph, caption and tag to the
 * real group and exposing its item links as a proxy list of DvRibbonItemLink wrappers; new links
 * are added through InsertItemLink.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRibbonPageGroup : IRibbonPageGroup
    {
        public RibbonPageGroup RealGroup { get; }

        public IList<IRibbonItemLink> ItemLinks { get; }

        public object Icon
        {
            get => RealGroup.Glyph;
            set => RealGroup.Glyph = value as System.Drawing.Image;
        }

        public string Caption
        {
            get => RealGroup.Text;
            set => RealGroup.Text = value;
        }

        public object Tag
        {
            get => RealGroup.Tag;
            set => RealGroup.Tag = value;
        }

        public DvRibbonPageGroup(RibbonPageGroup realGroup)
        {
            Guard.ArgumentNotNull(realGroup, nameof(realGroup));

            RealGroup = realGroup;

            // Links cannot be created from an arbitrary IRibbonItemLink through the list; the
            // third lambda yields null for anything that is not a DvRibbonItemLink.
            ItemLinks = RealGroup.ItemLinks.ToTransformProxyListFormCollection<BarItemLink, IRibbonItemLink>(
                item => new DvRibbonItemLink(item),
                item => throw new NotSupportedException(),
                item => (item as DvRibbonItemLink)?.RealLink);
        }

        public IRibbonItemLink InsertItemLink(int index, IRibbonItem item)
        {
            // The item must be a DvRibbonItem, or the cast throws. The wrapper returned is read
            // back from the proxy list at the same index, so it reflects the link DevExpress just
            // created.
            RealGroup.ItemLinks.Insert(index, ((DvRibbonItem)item).RealItem);
            return ItemLinks[index];
        }
    }
}

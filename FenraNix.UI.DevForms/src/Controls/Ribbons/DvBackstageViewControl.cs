/*
 * Adapts the DevExpress backstage view to IBackstageViewControl by exposing its native Items
 * collection as a list of Dv wrapper objects. The Create methods wrap new native items but do not
 * add them, so callers insert them through that list. When the control is created, the first item
 * is selected if it is a tab.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.DevForms.Controls.Ribbons;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    class DvBackstageViewControl : BackstageViewControl, IBackstageViewControl
    {
        readonly IList<IBackstageViewItemBase> _items;
        IList<IBackstageViewItemBase> IBackstageViewControl.Items => _items;

        public DvBackstageViewControl()
        {
            DevFormsStyleController.Register(this);
            // Native tab, button and separator items each get a new wrapper of the matching type,
            // and any other native item raises NotSupportedException. The second conversion always
            // throws. The third maps a wrapper back to its native item, or to null if it is not a
            // DvBackstageViewItemBase.
            _items = ((BackstageViewControlItemCollecton)Items).ToTransformProxyListFormCollection<BackstageViewItemBase, IBackstageViewItemBase>(
                item =>
                {
                    if (item is BackstageViewTabItem)
                        return new DvBackstageViewTabItem((BackstageViewTabItem)item);
                    if (item is BackstageViewButtonItem)
                        return new DvBackstageViewButtonItem((BackstageViewButtonItem)item);
                    if (item is BackstageViewItemSeparator)
                        return new DvBackstageViewItemSeparator((BackstageViewItemSeparator)item);

                    throw new NotSupportedException();
                },
                (IBackstageViewItemBase item) =>
                {
                    throw new NotSupportedException();
                },
                (IBackstageViewItemBase item) => (item as DvBackstageViewItemBase)?.RealItem
                );
        }

        public IBackstageViewTabItem CreateTabItem()
        {
            return new DvBackstageViewTabItem(new BackstageViewTabItem());
        }
        public IBackstageViewButtonItem CreateButtonItem()
        {
            return new DvBackstageViewButtonItem(new BackstageViewButtonItem());
        }
        public IBackstageViewItemSeparator CreateSeparator()
        {
            return new DvBackstageViewItemSeparator(new BackstageViewItemSeparator());
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Selection needs the first item to be a tab; if it is a button or separator, no tab
            // is selected.
            if (Items.Count > 0 && Items[0] is BackstageViewTabItem item)
                item.Selected = true;
        }

        object IBackstageViewControl.Tag
        {
            get => Tag;
            set => Tag = value;
        }
    }
}

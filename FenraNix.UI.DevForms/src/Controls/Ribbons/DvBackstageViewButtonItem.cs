/*
 * Wraps a DevExpress backstage button item and re-raises its native ItemClick as the interface's
 * Click event, with the wrapper as sender and the native event arguments passed on unchanged.
 */
using DevExpress.XtraBars.Ribbon;
using System;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Ribbons;

namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    class DvBackstageViewButtonItem : DvBackstageViewItem, IBackstageViewButtonItem
    {
        public DvBackstageViewButtonItem(BackstageViewButtonItem realItem) : base(realItem)
        {
            realItem.ItemClick += RealItem_ItemClick;
        }

        public event EventHandler Click;

        private void RealItem_ItemClick(object sender, BackstageViewItemEventArgs e)
        {
            Click?.Invoke(this, e);
        }
    }
}

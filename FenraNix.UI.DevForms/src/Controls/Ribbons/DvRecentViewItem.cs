/*
 * Adapts a DevExpress text-and-glyph recent item. Caption is forwarded, and Image is turned into
 * the item's glyph at the large icon size. The wrapper's Click event is attached to the real
 * item's ItemClick only while at least one handler is registered. After every add or remove,
 * OnClickEventChanged tells subclasses whether any handler remains. Tag is stored on the wrapper,
 * not on the real item.
 */
using System;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms;

// ReSharper disable once CheckNamespace
namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRecentViewItem : DvRecentViewItemBase, IRecentViewItem
    {
        private EventHandler m_click;
        private object _image;

        public event EventHandler Click
        {
            add
            {
                // Attach to ItemClick only on the first handler and detach when none remain. For
                // example, add A, then add B, and there is a single subscription; remove A and it
                // stays; remove B and it is removed.
                bool hadHandlers = m_click != null;
                m_click += value;
                if (!hadHandlers && m_click != null)
                    RealItem.ItemClick += RealItem_ItemClick;
                OnClickEventChanged(m_click != null);
            }
            remove
            {
                m_click -= value;
                if (m_click == null)
                    RealItem.ItemClick -= RealItem_ItemClick;
                OnClickEventChanged(m_click != null);
            }
        }
        public new RecentTextGlyphItemBase RealItem => (RecentTextGlyphItemBase)base.RealItem;
        public string Caption { get => RealItem.Caption; set => RealItem.Caption = value; }
        public object Image
        {
            get => _image;
            set
            {
                // A reference-equal value skips the conversion; null clears the glyph.
                if (_image == value)
                    return;

                _image = value;
                RealItem.Glyph = _image == null ? null : WinFormsTypesConverter.GetIconImage(value, UIIconSize.Large, IconSizeSerachMode.Nearest);
            }
        }
        public object Tag { get; set; }

        public DvRecentViewItem(RecentTextGlyphItemBase realItem) : base(realItem)
        {
        }

        private void RealItem_ItemClick(object sender, RecentItemEventArgs e)
        {
            // Re-raises the click with this wrapper as sender and the original
            // RecentItemEventArgs.
            m_click?.Invoke(this, e);
        }
        /// <summary>
        /// Called after each add or remove, with true while a handler is still subscribed.
        /// </summary>
        protected virtual void OnClickEventChanged(bool isSubscribed)
        {
        }
    }
}

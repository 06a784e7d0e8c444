/*
 * Adapts a DevExpress recent panel to IRecentViewPanel. Caption is forwarded directly. Items is a
 * proxy over the panel's own item collection: each item read is wrapped by its DevExpress type,
 * and a wrapper passed back is turned into its real item.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.Utils;

// ReSharper disable once CheckNamespace
namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRecentViewPanel : IRecentViewPanel
    {
        public RecentPanelBase RealPanel { get; }
        public string Caption { get => RealPanel.Caption; set => RealPanel.Caption = value; }
        /// <summary>
        /// A value that is not an Image becomes null through the cast, so the glyph is cleared.
        /// </summary>
        public object Glyph { get => RealPanel.Glyph; set => RealPanel.Glyph = value as System.Drawing.Image; }
        public IList<IRecentViewItemBase> Items { get; }

        public DvRecentViewPanel(RecentPanelBase realItem)
        {
            RealPanel = realItem;
            Items = CollectionHelper.ToTransformProxyListFormCollection<RecentItemBase, IRecentViewItemBase>(
                RealPanel.Items,
                item =>
                {
                    // The lambda creates a new wrapper every time it runs.
                    if (item is RecentButtonItem) return new DvRecentViewButtonItem((RecentButtonItem)item);
                    if (item is RecentLabelItem) return new DvRecentViewLabelItem((RecentLabelItem)item);
                    if (item is RecentSeparatorItem) return new DvRecentViewItemSeparator((RecentSeparatorItem)item);
                    if (item is RecentTabItem) return new DvRecentViewTabItem((RecentTabItem)item);
                    // Any other item kinds cannot be read through this list and throw.
                    throw new NotSupportedException();
                },
                item => throw new NotSupportedException(),
                item => (item as DvRecentViewItemBase)?.RealItem
            );
        }
    }
}

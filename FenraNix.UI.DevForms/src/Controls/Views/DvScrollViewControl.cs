/*
 * A panel that always reports AutoScroll as on and exposes its minimum scroll size and child
 * controls through IScrollViewControl. The double-valued sizes sit over the integer
 * AutoScrollMinSize, and Content converts to and from the Controls collection.
 */
using DevExpress.XtraEditors;
using System.Windows.Forms;
using FenraNix.UI.Controls.Views;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms;
using System.Drawing;
using FenraNix.UI.DevForms;
using FenraNix.UI.DevForms.Controls.Views;
using FenraNix.UI.Controls;

namespace FenraNix.UI.DevForms.Controls.Views
{
    public class DvScrollViewControl : XtraPanel, IScrollViewControl
    {
        public IControlVisualController VisualController { get; }

        /// <summary>
        /// Values are truncated to whole pixels, so setting 120.7 stores 120; setting one dimension
        /// keeps the other's current value.
        /// </summary>
        public double AutoScrollMinWidth
        {
            get => AutoScrollMinSize.Width;
            set => AutoScrollMinSize = new Size((int)value, (int)AutoScrollMinHeight);
        }
        public double AutoScrollMinHeight
        {
            get => AutoScrollMinSize.Height;
            set => AutoScrollMinSize = new Size((int)AutoScrollMinWidth, (int)value);
        }

        /// <summary>
        /// Reads as true whatever is assigned, because the setter discards the value.
        /// </summary>
        public override bool AutoScroll { get => true; set { } }

        public object Content
        {
            get => WinFormsTypesConverter.GetContentFormControlCollection(Controls);
            set => WinFormsTypesConverter.SetContentFormControlCollection(Controls, value);
        }

        public DvScrollViewControl()
        {
            VisualController = new WinFormsControlInfo(this);

            

            AutoScroll = true;
        }
    }
}

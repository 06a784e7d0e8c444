using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Common
{
    /// <summary>
    /// Represents an invisible control that is used when creating <see cref="IVisualControlLayout.Placeholder"/>.
    /// </summary>
    /// <seealso cref="IPlaceholderControl"/>
    public class PlaceholderControl : Control, IPlaceholderControl
    {
        /// <summary>
        /// Contains control visual properties.
        /// </summary>
        public IControlVisualController VisualController { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="PlaceholderControl"/> class.
        /// </summary>
        public PlaceholderControl()
        {
            VisualController = new WinFormsControlInfo(this);

            Margin = Padding.Empty;
            AutoSize = true;
        }

        private Control _laidOut;
        private System.Drawing.Size _laidOutSize;

        /// <summary>
        /// The placeholder takes the size of the view shown in it, which fills its width.
        /// </summary>
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize) => Controls.Count == 0 ? base.GetPreferredSize(proposedSize) : Controls[0].GetPreferredSize(proposedSize);
        /// <summary>
        /// The view fills the placeholder as it is sized; one that then sizes itself (a group as
        /// high as its content) keeps that size until the placeholder changes (filled on each layout,
        /// the two resized each other for seconds, holding back the window's painting).
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Controls.Count > 0 && (Controls[0] != _laidOut || ClientSize != _laidOutSize))
            {
                (_laidOut, _laidOutSize) = (Controls[0], ClientSize);
                Controls[0].Bounds = ClientRectangle;
            }
        }

        object IPlaceholderControl.Tag
        {
            get { return Tag; }
            set { Tag = value; }
        }
    }
}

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

        /// <summary>
        /// The placeholder takes the size of the view shown in it, which fills its width.
        /// </summary>
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize) => Controls.Count == 0 ? base.GetPreferredSize(proposedSize) : Controls[0].GetPreferredSize(proposedSize);
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Controls.Count > 0)
                Controls[0].Bounds = ClientRectangle;
        }

        object IPlaceholderControl.Tag
        {
            get { return Tag; }
            set { Tag = value; }
        }
    }
}

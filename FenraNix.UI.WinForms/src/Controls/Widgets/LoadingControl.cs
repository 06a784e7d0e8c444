/*
 * Shows a centred loading animation with a status line, or an exception's message as a link that
 * opens an error display. Every change of Loading, Exception or Text, as well as loading and
 * resizing, reruns RecreateView, which places the picture and the label by hand. Changes made
 * before the handle exists are picked up by the later load.
 */
using System;
using System.Windows.Forms;
using FenraNix.UI.WinForms.Resources;

namespace FenraNix.UI.WinForms.Controls.Widgets
{
    public class LoadingControl : UserControl
    {
        private bool _loading = true;
        private Exception _exception;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.LinkLabel L_Status;
        private System.Windows.Forms.PictureBox PB_Loading;

        public bool Loading
        {
            // An exception overrides the flag, so once Exception is set, Loading reads false even
            // while the field is true.
            get { return _loading && Exception == null; }
            set
            {
                if (_loading != value)
                {
                    _loading = value;
                    if (IsHandleCreated)
                        RecreateView();
                }
            }
        }
        public Exception Exception
        {
            get { return _exception; }
            set
            {
                if (_exception != value)
                {
                    _exception = value;
                    if (IsHandleCreated)
                        RecreateView();
                }
            }
        }
        [System.ComponentModel.Browsable(true)]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (base.Text != value)
                {
                    base.Text = value;
                    if (IsHandleCreated)
                        RecreateView();
                }
            }
        }

        public LoadingControl()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RecreateView();
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RecreateView();
        }

        private void RecreateView()
        {
            // The exception message replaces Text, so an error hides any status text.
            var text = Exception != null ? Exception.Message : Text;
            var hasText = !string.IsNullOrWhiteSpace(text);

            // Text starts 10 pixels from the top when no animation is shown.
            var top = 10;

            SuspendLayout();

            PB_Loading.Visible = Loading;
            L_Status.Visible = hasText;

            // Layout
            if (Loading)
            {
                // Centres the picture horizontally, and vertically together with a text block of
                // one font line plus 12 pixels. For example, a 200x150 control, a 70x70 picture
                // and a font height of 13 give x = 65 and y = (150 - 70 - 25) / 2 = 27. Math.Max
                // keeps both at 0 when the control is smaller.
                PB_Loading.Location = new System.Drawing.Point(Math.Max(0, (Width - PB_Loading.Width) / 2), Math.Max(0, (Height - PB_Loading.Height - (hasText ? L_Status.Font.Height + 12 : 0)) / 2));
                top = PB_Loading.Bottom + 10;
            }
            if (hasText)
            {
                L_Status.Text = text;
                // Below the animation the text is top-aligned right under it; without the
                // animation it is centred in the remaining area.
                L_Status.TextAlign = Loading ? System.Drawing.ContentAlignment.TopCenter : System.Drawing.ContentAlignment.MiddleCenter;
                // An empty link area keeps a normal status text unclickable; with an exception the
                // whole message is the link.
                L_Status.LinkArea = Exception == null ? new LinkArea(0, 0) : new LinkArea(0, L_Status.Text.Length);
                L_Status.Location = new System.Drawing.Point(10, top);
                // The label fills the area below top with a 10-pixel margin at the sides and
                // bottom, clamped at zero.
                L_Status.Size = new System.Drawing.Size(Math.Max(0, Width - 20), Math.Max(0, Height - 10 - top));
            }

            ResumeLayout();
        }
        private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only an error message acts as a link, and it is shown with a null owner.
            if (Exception != null)
                UIManager.ShowExceptionAsync(null, Exception);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.L_Status = new System.Windows.Forms.LinkLabel();
            this.PB_Loading = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.PB_Loading)).BeginInit();
            this.SuspendLayout();
            // 
            // L_Status
            // 
            this.L_Status.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.L_Status.Location = new System.Drawing.Point(10, 85);
            this.L_Status.Margin = new System.Windows.Forms.Padding(10);
            this.L_Status.Name = "L_Status";
            this.L_Status.Size = new System.Drawing.Size(180, 55);
            this.L_Status.TabIndex = 11;
            this.L_Status.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.L_Status.LinkColor = System.Drawing.Color.DodgerBlue;
            this.L_Status.ActiveLinkColor = System.Drawing.Color.DodgerBlue;
            this.L_Status.VisitedLinkColor = System.Drawing.Color.DodgerBlue;
            this.L_Status.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(OnLinkClicked);
            // 
            // PB_Loading
            // 
            this.PB_Loading.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom);
            this.PB_Loading.Image = Images.loading_96x96;
            this.PB_Loading.Location = new System.Drawing.Point(65, 10);
            this.PB_Loading.MinimumSize = new System.Drawing.Size(0, 70);
            this.PB_Loading.Name = "PB_Loading";
            this.PB_Loading.Size = new System.Drawing.Size(70, 70);
            this.PB_Loading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.PB_Loading.TabIndex = 0;
            this.PB_Loading.TabStop = false;
            // 
            // LoadingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.PB_Loading);
            this.Controls.Add(this.L_Status);
            this.Name = "LoadingControl";
            this.Size = new System.Drawing.Size(200, 150);
            ((System.ComponentModel.ISupportInitialize)(this.PB_Loading)).EndInit();
            this.MinimumSize = new System.Drawing.Size(200, 150);
            this.ResumeLayout(false);
        }
    }
}

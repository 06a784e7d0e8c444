using FenraNix.UI.WinForms.Controls.Lists;
using FenraNix.UI.WinForms.Controls.Navigations;
using FenraNix.UI.WinForms.Controls.Panels;

namespace FenraNix.UI.WinForms.Controls.Views
{
    public partial class BrowserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CB_Navigator = new CrumbBar();
            this.G_Grid = new GridControl();
            this.colorPanel1 = new FrameControl();
            this.colorPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // CB_Navigator
            // 
            this.CB_Navigator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CB_Navigator.Location = new System.Drawing.Point(1, 1);
            this.CB_Navigator.Name = "CB_Navigator";
            this.CB_Navigator.Size = new System.Drawing.Size(358, 24);
            this.CB_Navigator.TabIndex = 0;
            this.CB_Navigator.Text = "crumbBar1";
            // 
            // G_Grid
            // 
            this.G_Grid.DataSource = null;
            this.G_Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.G_Grid.Location = new System.Drawing.Point(0, 25);
            this.G_Grid.Name = "G_Grid";
            this.G_Grid.Size = new System.Drawing.Size(360, 199);
            this.G_Grid.TabIndex = 1;
            // 
            // colorPanel1
            // 
            this.colorPanel1.Edges = FrameControlEdge.Top | FrameControlEdge.Left | FrameControlEdge.Right;
            this.colorPanel1.Controls.Add(this.CB_Navigator);
            this.colorPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.colorPanel1.Location = new System.Drawing.Point(0, 0);
            this.colorPanel1.Name = "colorPanel1";
            this.colorPanel1.Size = new System.Drawing.Size(360, 25);
            this.colorPanel1.TabIndex = 2;
            // 
            // BrowserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.G_Grid);
            this.Controls.Add(this.colorPanel1);
            this.Name = "BrowserControl";
            this.Size = new System.Drawing.Size(360, 224);
            this.colorPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private CrumbBar CB_Navigator;
        private GridControl G_Grid;
        private FrameControl colorPanel1;
    }
}

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.WinForms.Controls.Panels;

namespace FenraNix.UI.WinForms.Controls.Lists
{
    partial class GridControl
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.P_Border = new FrameControl();
            this.panel1 = new Panel();
            this.DGV_Data = new DataGridView();
            this.P_Border.SuspendLayout();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.DGV_Data)).BeginInit();
            this.SuspendLayout();
            // 
            // P_Border
            // 
            this.P_Border.Controls.Add(this.panel1);
            this.P_Border.Dock = DockStyle.Fill;
            this.P_Border.Location = new Point(0, 0);
            this.P_Border.Name = "colorPanel1";
            this.P_Border.Size = new Size(388, 332);
            this.P_Border.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.DGV_Data);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(1, 1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(386, 330);
            this.panel1.TabIndex = 0;
            // 
            // DGV_Data
            // 
            this.DGV_Data.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.DGV_Data.BackgroundColor = Color.White;
            this.DGV_Data.BorderStyle = BorderStyle.None;
            this.DGV_Data.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DGV_Data.GridColor = Color.LightGray;
            this.DGV_Data.Location = new Point(-1, -1);
            this.DGV_Data.Name = "DGV_Data";
            this.DGV_Data.RowHeadersVisible = false;
            this.DGV_Data.Size = new Size(388, 331);
            this.DGV_Data.TabIndex = 0;
            // 
            // GridControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.P_Border);
            this.Name = "Grid";
            this.Size = new Size(388, 332);
            this.P_Border.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.DGV_Data)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private FrameControl P_Border;
        private Panel panel1;
        private DataGridView DGV_Data;
    }
}

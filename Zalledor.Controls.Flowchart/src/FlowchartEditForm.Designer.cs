namespace Zalledor.Controls.Flowchart
{
    partial class FlowchartEditForm
    {
        private System.ComponentModel.IContainer components = null;

        private FlowchartEditControl FC_Flowchart;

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
            this.FC_Flowchart = new FlowchartEditControl();
            this.SuspendLayout();
            // 
            // FC_Flowchart
            // 
            this.FC_Flowchart.BackColor = System.Drawing.Color.White;
            this.FC_Flowchart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FC_Flowchart.FlowchartSaver = null;
            this.FC_Flowchart.Location = new System.Drawing.Point(0, 0);
            this.FC_Flowchart.Name = "FC_Flowchart";
            this.FC_Flowchart.Size = new System.Drawing.Size(684, 462);
            this.FC_Flowchart.TabIndex = 0;
            this.FC_Flowchart.Zoom = 1F;
            // 
            // FlowchartEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 462);
            this.Controls.Add(this.FC_Flowchart);
            this.Name = "FlowchartEditForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Edytor grafu";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FlowchartEditForm_FormClosing);
            this.ResumeLayout(false);
        }
    }
}

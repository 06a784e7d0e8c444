namespace Zalledor.Controls.Flowchart
{
    partial class FlowchartEditControl
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlowchartEditControl));
            this.P_Main = new System.Windows.Forms.Panel();
            this.P_Top = new System.Windows.Forms.Panel();
            this.TS_Tools = new System.Windows.Forms.ToolStrip();
            this.TSB_Save = new System.Windows.Forms.ToolStripButton();
            this.TSB_Print = new System.Windows.Forms.ToolStripButton();
            this.TSB_Help = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.TSB_Undo = new System.Windows.Forms.ToolStripButton();
            this.TSB_Redo = new System.Windows.Forms.ToolStripButton();
            this.TSB_Delete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.FCB_FlowChart = new Zalledor.Controls.Flowchart.FlowchartControl();
            this.P_Main.SuspendLayout();
            this.P_Top.SuspendLayout();
            this.TS_Tools.SuspendLayout();
            this.SuspendLayout();
            // 
            // P_Main
            // 
            this.P_Main.AutoScroll = true;
            this.P_Main.Controls.Add(this.FCB_FlowChart);
            this.P_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.P_Main.Location = new System.Drawing.Point(0, 25);
            this.P_Main.Name = "P_Main";
            this.P_Main.Size = new System.Drawing.Size(258, 219);
            this.P_Main.TabIndex = 0;
            // 
            // P_Top
            // 
            this.P_Top.Controls.Add(this.TS_Tools);
            this.P_Top.Dock = System.Windows.Forms.DockStyle.Top;
            this.P_Top.Location = new System.Drawing.Point(0, 0);
            this.P_Top.Name = "P_Top";
            this.P_Top.Size = new System.Drawing.Size(258, 25);
            this.P_Top.TabIndex = 1;
            // 
            // TS_Tools
            // 
            this.TS_Tools.AllowItemReorder = true;
            this.TS_Tools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSB_Save,
            this.TSB_Print,
            this.TSB_Help,
            this.toolStripSeparator3,
            this.TSB_Undo,
            this.TSB_Redo,
            this.TSB_Delete,
            this.toolStripSeparator2});
            this.TS_Tools.Location = new System.Drawing.Point(0, 0);
            this.TS_Tools.Name = "TS_Tools";
            this.TS_Tools.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.TS_Tools.Size = new System.Drawing.Size(258, 25);
            this.TS_Tools.TabIndex = 0;
            this.TS_Tools.Text = "toolStrip1";
            // 
            // TSB_Save
            // 
            this.TSB_Save.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSB_Save.Image = ((System.Drawing.Image)(resources.GetObject("TSB_Save.Image")));
            this.TSB_Save.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSB_Save.Name = "TSB_Save";
            this.TSB_Save.Size = new System.Drawing.Size(23, 22);
            this.TSB_Save.Text = "&Zapisz";
            this.TSB_Save.Click += new System.EventHandler(this.TSB_Save_Click);
            // 
            // TSB_Print
            // 
            this.TSB_Print.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSB_Print.Image = ((System.Drawing.Image)(resources.GetObject("TSB_Print.Image")));
            this.TSB_Print.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSB_Print.Name = "TSB_Print";
            this.TSB_Print.Size = new System.Drawing.Size(23, 22);
            this.TSB_Print.Text = "&Drukuj";
            this.TSB_Print.Click += new System.EventHandler(this.TSB_Print_Click);
            // 
            // TSB_Help
            // 
            this.TSB_Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSB_Help.Image = global::Zalledor.Forms.Flowchart.Resources.Icons.help_16x16;
            this.TSB_Help.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSB_Help.Name = "TSB_Help";
            this.TSB_Help.Size = new System.Drawing.Size(23, 22);
            this.TSB_Help.Text = "Pomoc";
            this.TSB_Help.Click += new System.EventHandler(this.TSB_Help_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // TSB_Undo
            // 
            this.TSB_Undo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSB_Undo.Enabled = false;
            this.TSB_Undo.Image = ((System.Drawing.Image)(resources.GetObject("TSB_Undo.Image")));
            this.TSB_Undo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSB_Undo.Name = "TSB_Undo";
            this.TSB_Undo.Size = new System.Drawing.Size(23, 22);
            this.TSB_Undo.Text = "Cofnij";
            this.TSB_Undo.Click += new System.EventHandler(this.TSB_Undo_Click);
            // 
            // TSB_Redo
            // 
            this.TSB_Redo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSB_Redo.Enabled = false;
            this.TSB_Redo.Image = ((System.Drawing.Image)(resources.GetObject("TSB_Redo.Image")));
            this.TSB_Redo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSB_Redo.Name = "TSB_Redo";
            this.TSB_Redo.Size = new System.Drawing.Size(23, 22);
            this.TSB_Redo.Text = "Powtórz";
            this.TSB_Redo.Click += new System.EventHandler(this.TSB_Redo_Click);
            // 
            // TSB_Delete
            // 
            this.TSB_Delete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TSB_Delete.Image = global::Zalledor.Forms.Flowchart.Resources.Icons.delete_16x16;
            this.TSB_Delete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSB_Delete.Name = "TSB_Delete";
            this.TSB_Delete.Size = new System.Drawing.Size(23, 22);
            this.TSB_Delete.Text = "Usuń";
            this.TSB_Delete.Click += new System.EventHandler(this.TSB_Delete_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // FCB_FlowChart
            // 
            this.FCB_FlowChart.Location = new System.Drawing.Point(0, 0);
            this.FCB_FlowChart.Name = "FCB_FlowChart";
            this.FCB_FlowChart.Size = new System.Drawing.Size(258, 219);
            this.FCB_FlowChart.TabIndex = 0;
            this.FCB_FlowChart.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FCB_FlowChart_KeyDown);
            // 
            // FlowchartEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.P_Main);
            this.Controls.Add(this.P_Top);
            this.Name = "FlowchartEditControl";
            this.Size = new System.Drawing.Size(258, 244);
            this.P_Main.ResumeLayout(false);
            this.P_Top.ResumeLayout(false);
            this.P_Top.PerformLayout();
            this.TS_Tools.ResumeLayout(false);
            this.TS_Tools.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel P_Main;
        private System.Windows.Forms.Panel P_Top;
        private FlowchartControl FCB_FlowChart;
        private System.Windows.Forms.ToolStrip TS_Tools;
        private System.Windows.Forms.ToolStripButton TSB_Undo;
        private System.Windows.Forms.ToolStripButton TSB_Redo;
        private System.Windows.Forms.ToolStripButton TSB_Save;
        private System.Windows.Forms.ToolStripButton TSB_Print;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton TSB_Delete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton TSB_Help;
    }
}

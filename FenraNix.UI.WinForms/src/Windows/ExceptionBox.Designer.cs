namespace FenraNix.UI.WinForms.Windows
{
    internal sealed partial class ExceptionBox
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button B_Ok;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label L_Message;
        private System.Windows.Forms.LinkLabel LL_Details;
        private System.Windows.Forms.LinkLabel LL_Link;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.LL_Details = new System.Windows.Forms.LinkLabel();
            this.B_Ok = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.L_Message = new System.Windows.Forms.Label();
            this.LL_Link = new System.Windows.Forms.LinkLabel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.panel1.Controls.Add(this.LL_Link);
            this.panel1.Controls.Add(this.LL_Details);
            this.panel1.Controls.Add(this.B_Ok);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 67);
            this.panel1.MaximumSize = new System.Drawing.Size(0, 49);
            this.panel1.MinimumSize = new System.Drawing.Size(0, 49);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(9, 12, 18, 11);
            this.panel1.Size = new System.Drawing.Size(469, 49);
            this.panel1.TabIndex = 0;
            // 
            // LL_Details
            // 
            this.LL_Details.ActiveLinkColor = System.Drawing.SystemColors.HotTrack;
            this.LL_Details.AutoSize = true;
            this.LL_Details.Dock = System.Windows.Forms.DockStyle.Left;
            this.LL_Details.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.LL_Details.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.LL_Details.Location = new System.Drawing.Point(9, 12);
            this.LL_Details.MinimumSize = new System.Drawing.Size(0, 26);
            this.LL_Details.Name = "LL_Details";
            this.LL_Details.Size = new System.Drawing.Size(42, 26);
            this.LL_Details.TabIndex = 1;
            this.LL_Details.TabStop = true;
            this.LL_Details.Text = "Details";
            this.LL_Details.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.LL_Details.VisitedLinkColor = System.Drawing.SystemColors.HotTrack;
            this.LL_Details.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LL_Details_LinkClicked);
            // 
            // B_Ok
            // 
            this.B_Ok.Dock = System.Windows.Forms.DockStyle.Right;
            this.B_Ok.Location = new System.Drawing.Point(363, 12);
            this.B_Ok.Name = "B_Ok";
            this.B_Ok.Size = new System.Drawing.Size(88, 26);
            this.B_Ok.TabIndex = 0;
            this.B_Ok.Text = "OK";
            this.B_Ok.UseVisualStyleBackColor = true;
            this.B_Ok.Click += new System.EventHandler(this.B_Ok_Click);
            // 
            // panel2
            // 
            this.panel2.AutoSize = true;
            this.panel2.Controls.Add(this.L_Message);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.panel2.MinimumSize = new System.Drawing.Size(0, 67);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(9, 26, 9, 26);
            this.panel2.Size = new System.Drawing.Size(469, 67);
            this.panel2.TabIndex = 1;
            // 
            // L_Message
            // 
            this.L_Message.AutoSize = true;
            this.L_Message.Dock = System.Windows.Forms.DockStyle.Top;
            this.L_Message.Location = new System.Drawing.Point(9, 26);
            this.L_Message.MaximumSize = new System.Drawing.Size(436, 0);
            this.L_Message.MinimumSize = new System.Drawing.Size(436, 0);
            this.L_Message.Name = "L_Message";
            this.L_Message.Size = new System.Drawing.Size(436, 15);
            this.L_Message.TabIndex = 0;
            // 
            // LL_Link
            // 
            this.LL_Link.ActiveLinkColor = System.Drawing.SystemColors.HotTrack;
            this.LL_Link.AutoSize = true;
            this.LL_Link.Dock = System.Windows.Forms.DockStyle.Left;
            this.LL_Link.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.LL_Link.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.LL_Link.Location = new System.Drawing.Point(51, 12);
            this.LL_Link.MinimumSize = new System.Drawing.Size(0, 26);
            this.LL_Link.Name = "LL_Link";
            this.LL_Link.Padding = new System.Windows.Forms.Padding(12, 0, 0, 0);
            this.LL_Link.Size = new System.Drawing.Size(41, 26);
            this.LL_Link.TabIndex = 2;
            this.LL_Link.TabStop = true;
            this.LL_Link.Text = "Link";
            this.LL_Link.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.LL_Link.Visible = false;
            this.LL_Link.VisitedLinkColor = System.Drawing.SystemColors.HotTrack;
            this.LL_Link.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LL_Link_LinkClicked);
            // 
            // ExceptionBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(469, 116);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(485, 155);
            this.Name = "ExceptionBox";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}

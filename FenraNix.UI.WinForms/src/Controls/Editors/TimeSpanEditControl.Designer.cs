namespace FenraNix.UI.WinForms.Controls.Editors
{
    partial class TimeSpanEditControl
    {
        /// <summary> Wymagana zmienna projektanta. </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Czyści wszystkie używane zasoby.
        /// </summary>
        /// <param name="disposing">prawda, jeżeli zarządzane zasoby powinny zostać zlikwidowane; Fałsz w przeciwnym wypadku.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Kod generowany przez Projektanta składników

        /// <summary> 
        /// Metoda wymagana do obsługi projektanta — nie należy modyfikować 
        /// jej zawartości w edytorze kodu.
        /// </summary>
        private void InitializeComponent()
        {
            this.colorPanel1 = new FenraNix.UI.WinForms.Controls.Panels.FrameControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.TB_Days = new System.Windows.Forms.TextBox();
            this.L_Days = new System.Windows.Forms.Label();
            this.TB_Hours = new System.Windows.Forms.TextBox();
            this.L_Hours = new System.Windows.Forms.Label();
            this.TB_Minutes = new System.Windows.Forms.TextBox();
            this.L_Minutes = new System.Windows.Forms.Label();
            this.TB_Seconds = new System.Windows.Forms.TextBox();
            this.L_Seconds = new System.Windows.Forms.Label();
            this.L_Sign = new System.Windows.Forms.Label();
            this.colorPanel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // colorPanel1
            // 
            this.colorPanel1.Controls.Add(this.tableLayoutPanel1);
            this.colorPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.colorPanel1.Location = new System.Drawing.Point(0, 0);
            this.colorPanel1.Name = "colorPanel1";
            this.colorPanel1.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.colorPanel1.Size = new System.Drawing.Size(164, 21);
            this.colorPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 9;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.TB_Days, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.L_Days, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.TB_Hours, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.L_Hours, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.TB_Minutes, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.L_Minutes, 6, 0);
            this.tableLayoutPanel1.Controls.Add(this.TB_Seconds, 7, 0);
            this.tableLayoutPanel1.Controls.Add(this.L_Seconds, 8, 0);
            this.tableLayoutPanel1.Controls.Add(this.L_Sign, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(158, 19);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // TB_Days
            // 
            this.TB_Days.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.TB_Days.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TB_Days.Location = new System.Drawing.Point(24, 3);
            this.TB_Days.Margin = new System.Windows.Forms.Padding(4, 3, 0, 3);
            this.TB_Days.MaxLength = 9;
            this.TB_Days.Name = "TB_Days";
            this.TB_Days.Size = new System.Drawing.Size(1, 13);
            this.TB_Days.TabIndex = 0;
            this.TB_Days.Text = "0";
            this.TB_Days.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TB_Days.TextChanged += new System.EventHandler(this.TB_Time_TextChanged);
            this.TB_Days.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TB_Time_KeyDown);
            this.TB_Days.Leave += new System.EventHandler(this.TB_Time_Leave);
            // 
            // L_Days
            // 
            this.L_Days.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.L_Days.AutoSize = true;
            this.L_Days.ForeColor = System.Drawing.Color.DimGray;
            this.L_Days.Location = new System.Drawing.Point(25, 3);
            this.L_Days.Margin = new System.Windows.Forms.Padding(0);
            this.L_Days.Name = "L_Days";
            this.L_Days.Size = new System.Drawing.Size(13, 13);
            this.L_Days.TabIndex = 5;
            this.L_Days.Text = "d";
            this.L_Days.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TB_Hours
            // 
            this.TB_Hours.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.TB_Hours.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TB_Hours.Location = new System.Drawing.Point(42, 3);
            this.TB_Hours.Margin = new System.Windows.Forms.Padding(4, 3, 0, 3);
            this.TB_Hours.MaxLength = 3;
            this.TB_Hours.Name = "TB_Hours";
            this.TB_Hours.Size = new System.Drawing.Size(14, 13);
            this.TB_Hours.TabIndex = 2;
            this.TB_Hours.Text = "0";
            this.TB_Hours.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TB_Hours.SizeChanged += new System.EventHandler(this.TB_Hours_SizeChanged);
            this.TB_Hours.TextChanged += new System.EventHandler(this.TB_Time_TextChanged);
            this.TB_Hours.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TB_Time_KeyDown);
            this.TB_Hours.Leave += new System.EventHandler(this.TB_Time_Leave);
            // 
            // L_Hours
            // 
            this.L_Hours.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.L_Hours.AutoSize = true;
            this.L_Hours.ForeColor = System.Drawing.Color.DimGray;
            this.L_Hours.Location = new System.Drawing.Point(56, 3);
            this.L_Hours.Margin = new System.Windows.Forms.Padding(0);
            this.L_Hours.Name = "L_Hours";
            this.L_Hours.Size = new System.Drawing.Size(13, 13);
            this.L_Hours.TabIndex = 6;
            this.L_Hours.Text = "h";
            this.L_Hours.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TB_Minutes
            // 
            this.TB_Minutes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.TB_Minutes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TB_Minutes.Location = new System.Drawing.Point(73, 3);
            this.TB_Minutes.Margin = new System.Windows.Forms.Padding(4, 3, 0, 3);
            this.TB_Minutes.MaxLength = 3;
            this.TB_Minutes.Name = "TB_Minutes";
            this.TB_Minutes.Size = new System.Drawing.Size(14, 13);
            this.TB_Minutes.TabIndex = 3;
            this.TB_Minutes.Text = "0";
            this.TB_Minutes.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TB_Minutes.TextChanged += new System.EventHandler(this.TB_Time_TextChanged);
            this.TB_Minutes.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TB_Time_KeyDown);
            this.TB_Minutes.Leave += new System.EventHandler(this.TB_Time_Leave);
            // 
            // L_Minutes
            // 
            this.L_Minutes.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.L_Minutes.AutoSize = true;
            this.L_Minutes.ForeColor = System.Drawing.Color.DimGray;
            this.L_Minutes.Location = new System.Drawing.Point(87, 3);
            this.L_Minutes.Margin = new System.Windows.Forms.Padding(0);
            this.L_Minutes.Name = "L_Minutes";
            this.L_Minutes.Size = new System.Drawing.Size(39, 13);
            this.L_Minutes.TabIndex = 7;
            this.L_Minutes.Text = "m";
            this.L_Minutes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TB_Seconds
            // 
            this.TB_Seconds.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.TB_Seconds.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TB_Seconds.Location = new System.Drawing.Point(132, 3);
            this.TB_Seconds.Margin = new System.Windows.Forms.Padding(6, 3, 0, 3);
            this.TB_Seconds.MaxLength = 3;
            this.TB_Seconds.Name = "TB_Seconds";
            this.TB_Seconds.Size = new System.Drawing.Size(14, 13);
            this.TB_Seconds.TabIndex = 4;
            this.TB_Seconds.Text = "0";
            this.TB_Seconds.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TB_Seconds.TextChanged += new System.EventHandler(this.TB_Time_TextChanged);
            this.TB_Seconds.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TB_Time_KeyDown);
            this.TB_Seconds.Leave += new System.EventHandler(this.TB_Time_Leave);
            // 
            // L_Seconds
            // 
            this.L_Seconds.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.L_Seconds.AutoSize = true;
            this.L_Seconds.ForeColor = System.Drawing.Color.DimGray;
            this.L_Seconds.Location = new System.Drawing.Point(146, 3);
            this.L_Seconds.Margin = new System.Windows.Forms.Padding(0);
            this.L_Seconds.Name = "L_Seconds";
            this.L_Seconds.Size = new System.Drawing.Size(12, 13);
            this.L_Seconds.TabIndex = 8;
            this.L_Seconds.Text = "s";
            this.L_Seconds.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // L_Sign
            // 
            this.L_Sign.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.L_Sign.AutoSize = true;
            this.L_Sign.Cursor = System.Windows.Forms.Cursors.Hand;
            this.L_Sign.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.L_Sign.ForeColor = System.Drawing.Color.Gray;
            this.L_Sign.Location = new System.Drawing.Point(3, 0);
            this.L_Sign.Name = "L_Sign";
            this.L_Sign.Size = new System.Drawing.Size(14, 18);
            this.L_Sign.TabIndex = 9;
            this.L_Sign.Text = "+";
            this.L_Sign.Click += new System.EventHandler(this.L_Sign_Click);
            this.L_Sign.DoubleClick += new System.EventHandler(this.L_Sign_Click);
            // 
            // TimeSpanEditControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.colorPanel1);
            this.MaximumSize = new System.Drawing.Size(0, 21);
            this.MinimumSize = new System.Drawing.Size(80, 21);
            this.Name = "TimeSpanEditControl";
            this.Size = new System.Drawing.Size(164, 21);
            this.colorPanel1.ResumeLayout(false);
            this.colorPanel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox TB_Days;
        private System.Windows.Forms.TextBox TB_Hours;
        private System.Windows.Forms.TextBox TB_Minutes;
        private System.Windows.Forms.TextBox TB_Seconds;
        private System.Windows.Forms.Label L_Days;
        private Panels.FrameControl colorPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label L_Seconds;
        private System.Windows.Forms.Label L_Minutes;
        private System.Windows.Forms.Label L_Hours;
        private System.Windows.Forms.Label L_Sign;
    }
}

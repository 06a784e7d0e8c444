namespace Zalledor.Services.Biometric.ZK.Forms {
    partial class RegisteringIdentificatingForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                UnregisterEvents();
            }
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.registeringCtrl1 = new global::Zalledor.Services.Biometric.ZK.Forms.RegisteringIdentificatingCtrl();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.connectBttn = new System.Windows.Forms.Button();
            this.registerBttn = new System.Windows.Forms.Button();
            this.identifyBttn = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.registeringCtrl1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 88.38174F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(284, 262);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // registeringCtrl1
            // 
            this.registeringCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.registeringCtrl1.Location = new System.Drawing.Point(3, 3);
            this.registeringCtrl1.Name = "registeringCtrl1";
            this.registeringCtrl1.Size = new System.Drawing.Size(278, 224);
            this.registeringCtrl1.TabIndex = 0;
            this.registeringCtrl1.OnRegistrationFinished += new System.EventHandler<Zalledor.Services.Biometric.RegistrationFinishedEventArgs>(this.registeringCtrl1_OnRegistrationFinished);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.connectBttn);
            this.flowLayoutPanel1.Controls.Add(this.registerBttn);
            this.flowLayoutPanel1.Controls.Add(this.identifyBttn);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 233);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(278, 26);
            this.flowLayoutPanel1.TabIndex = 2;
            // 
            // connectBttn
            // 
            this.connectBttn.Dock = System.Windows.Forms.DockStyle.Right;
            this.connectBttn.Location = new System.Drawing.Point(200, 3);
            this.connectBttn.Name = "connectBttn";
            this.connectBttn.Size = new System.Drawing.Size(75, 23);
            this.connectBttn.TabIndex = 1;
            this.connectBttn.Text = "Polacz";
            this.connectBttn.UseVisualStyleBackColor = true;
            this.connectBttn.Click += new System.EventHandler(this.connectBttn_Click);
            // 
            // registerBttn
            // 
            this.registerBttn.Location = new System.Drawing.Point(119, 3);
            this.registerBttn.Name = "registerBttn";
            this.registerBttn.Size = new System.Drawing.Size(75, 23);
            this.registerBttn.TabIndex = 2;
            this.registerBttn.Text = "Rejestruj";
            this.registerBttn.UseVisualStyleBackColor = true;
            this.registerBttn.Click += new System.EventHandler(this.registerBttn_Click);
            // 
            // identifyBttn
            // 
            this.identifyBttn.Location = new System.Drawing.Point(38, 3);
            this.identifyBttn.Name = "identifyBttn";
            this.identifyBttn.Size = new System.Drawing.Size(75, 23);
            this.identifyBttn.TabIndex = 3;
            this.identifyBttn.Text = "Identyfikuj";
            this.identifyBttn.UseVisualStyleBackColor = true;
            this.identifyBttn.Click += new System.EventHandler(this.identifyBttn_Click);
            // 
            // TestRegisteringForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "TestRegisteringForm";
            this.Text = "TestRegisteringForm";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private RegisteringIdentificatingCtrl registeringCtrl1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button connectBttn;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button registerBttn;
        private System.Windows.Forms.Button identifyBttn;
    }
}

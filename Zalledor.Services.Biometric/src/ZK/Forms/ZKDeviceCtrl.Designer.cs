namespace Zalledor.Services.Biometric.ZK.Forms {
    partial class ZKDeviceCtrl {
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZKDeviceCtrl));
            this.axZK = new AxZKFPEngXControl.AxZKFPEngX();
            this.SuspendLayout();
            // 
            // ZKDeviceCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.axZK);
            this.Name = "ZKDeviceCtrl";
            this.Size = new System.Drawing.Size(208, 175);
            ((System.ComponentModel.ISupportInitialize)(this.axZK)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private AxZKFPEngXControl.AxZKFPEngX axZK;
    }
}

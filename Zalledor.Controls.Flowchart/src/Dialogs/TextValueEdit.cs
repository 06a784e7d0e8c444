/*
 * Dialog for editing one text value: the caller sets Value before showing it, loading copies it
 * into the text box, and OK copies the edited text back and closes with an OK result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalledor.UI.Forms;

namespace Zalledor.Controls.Flowchart.Dialogs
{
    public class TextValueEdit : ZalledorForm
    {
        private IContainer components;
        private System.Windows.Forms.Button B_Ok;
        private System.Windows.Forms.TextBox TB_Title;

        public string Value { get; set; }

        public TextValueEdit()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Copied at load rather than in the constructor, so a Value set after construction
            // still appears.
            TB_Title.Text = this.Value;
        }

        private void B_Ok_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            // Value changes only here, so closing any other way keeps the caller's value.
            this.Value = TB_Title.Text;
            Close();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextValueEdit));
			this.B_Ok = new System.Windows.Forms.Button();
			this.TB_Title = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// B_Ok
			// 
			resources.ApplyResources(this.B_Ok, "B_Ok");
			this.B_Ok.Name = "B_Ok";
			this.B_Ok.UseVisualStyleBackColor = true;
			this.B_Ok.Click += new System.EventHandler(this.B_Ok_Click);
			// 
			// TB_Title
			// 
			resources.ApplyResources(this.TB_Title, "TB_Title");
			this.TB_Title.Name = "TB_Title";
			// 
			// TextValueEdit
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.TB_Title);
			this.Controls.Add(this.B_Ok);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "TextValueEdit";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

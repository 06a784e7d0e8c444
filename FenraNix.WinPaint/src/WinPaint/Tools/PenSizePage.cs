/*
 * A small dialog that edits an integer PenSize through a numeric box, with OK and Cancel buttons
 * that set DialogResult.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.Utils;

namespace FenraNix.WinPaint.Tools
{
    internal class PenSizePage : System.Windows.Forms.Form
    {
        private IContainer components;
        private NumericUpDown NUD_Size;
        private Label L_WidthCaption;
        private TableLayoutPanel tableLayoutPanel1;
        private ColorPanel colorPanel1;
        private Button B_Cancel;
        private Button B_Ok;

        public int PenSize { get; set; }

        public PenSizePage()
        {
            InitializeComponent();

            // The two lambdas turn PenSize into a decimal for the box and cast the box value back
            // to int. OnPropertyChanged pushes each change as it happens.
            NUD_Size.Bind(x => x.Value,
                this, x => (decimal)x.PenSize, (x, v) => x.PenSize = (int)v, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The box is limited to 1 through 10 and starts at 1.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(PenSizePage));
            NUD_Size = new NumericUpDown();
            L_WidthCaption = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            colorPanel1 = new ColorPanel();
            B_Cancel = new Button();
            B_Ok = new Button();
            ((ISupportInitialize)NUD_Size).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            colorPanel1.SuspendLayout();
            SuspendLayout();
            //
            // NUD_Size
            //
            resources.ApplyResources(NUD_Size, "NUD_Size");
            NUD_Size.Maximum = 10;
            NUD_Size.Minimum = 1;
            NUD_Size.Name = "NUD_Size";
            NUD_Size.Value = 1;
            //
            // L_WidthCaption
            //
            resources.ApplyResources(L_WidthCaption, "L_WidthCaption");
            L_WidthCaption.Name = "L_WidthCaption";
            //
            // tableLayoutPanel1
            //
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(L_WidthCaption, 0, 0);
            tableLayoutPanel1.Controls.Add(NUD_Size, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            //
            // colorPanel1
            //
            colorPanel1.Controls.Add(B_Ok);
            colorPanel1.Controls.Add(B_Cancel);
            resources.ApplyResources(colorPanel1, "colorPanel1");
            colorPanel1.Name = "colorPanel1";
            colorPanel1.ShowBorder = true;
            //
            // B_Cancel
            //
            resources.ApplyResources(B_Cancel, "B_Cancel");
            B_Cancel.Name = "B_Cancel";
            B_Cancel.DialogResult = DialogResult.Cancel;
            B_Cancel.UseVisualStyleBackColor = true;
            //
            // B_Ok
            //
            resources.ApplyResources(B_Ok, "B_Ok");
            B_Ok.Name = "B_Ok";
            B_Ok.DialogResult = DialogResult.OK;
            B_Ok.UseVisualStyleBackColor = true;
            //
            // PenSizePage
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Controls.Add(colorPanel1);
            Name = "PenSizePage";
            ((ISupportInitialize)NUD_Size).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            colorPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}

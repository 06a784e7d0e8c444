/*
 * A dialog form that collects a new bitmap width, height and four edge-anchor flags. It exposes
 * them as public properties, which the Bind helper ties to the controls so that the properties
 * follow each edit as it is made.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.Utils;

namespace FenraNix.WinPaint.Tools
{
    internal class ResizePage : Form
    {
        private IContainer components;
        private Label L_AnchorCaption;
        private NumericUpDown NUD_Width;
        private NumericUpDown NUD_Height;
        private Label L_WidthCaption;
        private Label L_HeightCaption;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckBox CB_Anchor_Top;
        private CheckBox CB_Anchor_Bottom;
        private CheckBox CB_Anchor_Right;
        private CheckBox CB_Anchor_Left;

        public int BitmapWidth { get; set; }
        public int BitmapHeight { get; set; }
        public bool BitmapAnchorTop { get; set; }
        public bool BitmapAnchorBottom { get; set; }
        public bool BitmapAnchorLeft { get; set; }
        public bool BitmapAnchorRight { get; set; }

        public ResizePage()
        {
            InitializeComponent();

            // All four anchors start as true, and they are set before the bindings that link them
            // to the checkboxes.
            BitmapAnchorTop = true;
            BitmapAnchorBottom = true;
            BitmapAnchorLeft = true;
            BitmapAnchorRight = true;

            // Width and height are converted between the control's decimal Value and the int
            // properties. The control's range of 1 to 100000 keeps the cast within int.
            NUD_Width.Bind(x => x.Value,
                this, x => (decimal)x.BitmapWidth, (x, v) => x.BitmapWidth = (int)v, DataSourceUpdateMode.OnPropertyChanged);

            NUD_Height.Bind(x => x.Value,
                this, x => (decimal)x.BitmapHeight, (x, v) => x.BitmapHeight = (int)v, DataSourceUpdateMode.OnPropertyChanged);

            CB_Anchor_Top.Bind(x => x.Checked,
                this, x => x.BitmapAnchorTop, DataSourceUpdateMode.OnPropertyChanged);
            CB_Anchor_Bottom.Bind(x => x.Checked,
                this, x => x.BitmapAnchorBottom, DataSourceUpdateMode.OnPropertyChanged);
            CB_Anchor_Left.Bind(x => x.Checked,
                this, x => x.BitmapAnchorLeft, DataSourceUpdateMode.OnPropertyChanged);
            CB_Anchor_Right.Bind(x => x.Checked,
                this, x => x.BitmapAnchorRight, DataSourceUpdateMode.OnPropertyChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Places captions in column 0 and inputs in column 1 of the table. It fixes the form at
        /// 165 pixels high and 200 to 250 pixels wide.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ResizePage));
            L_AnchorCaption = new Label();
            NUD_Width = new NumericUpDown();
            NUD_Height = new NumericUpDown();
            L_WidthCaption = new Label();
            L_HeightCaption = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            CB_Anchor_Top = new CheckBox();
            CB_Anchor_Bottom = new CheckBox();
            CB_Anchor_Right = new CheckBox();
            CB_Anchor_Left = new CheckBox();
            ((ISupportInitialize)NUD_Width).BeginInit();
            ((ISupportInitialize)NUD_Height).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            //
            // L_AnchorCaption
            //
            resources.ApplyResources(L_AnchorCaption, "L_AnchorCaption");
            L_AnchorCaption.Name = "L_AnchorCaption";
            //
            // NUD_Width
            //
            resources.ApplyResources(NUD_Width, "NUD_Width");
            NUD_Width.Maximum = 100000;
            NUD_Width.Minimum = 1;
            NUD_Width.Name = "NUD_Width";
            NUD_Width.Value = 1;
            //
            // NUD_Height
            //
            resources.ApplyResources(NUD_Height, "NUD_Height");
            NUD_Height.Maximum = 100000;
            NUD_Height.Minimum = 1;
            NUD_Height.Name = "NUD_Height";
            NUD_Height.Value = 1;
            //
            // L_WidthCaption
            //
            resources.ApplyResources(L_WidthCaption, "L_WidthCaption");
            L_WidthCaption.Name = "L_WidthCaption";
            //
            // L_HeightCaption
            //
            resources.ApplyResources(L_HeightCaption, "L_HeightCaption");
            L_HeightCaption.Name = "L_HeightCaption";
            //
            // tableLayoutPanel1
            //
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(L_AnchorCaption, 0, 2);
            tableLayoutPanel1.Controls.Add(NUD_Height, 1, 1);
            tableLayoutPanel1.Controls.Add(L_HeightCaption, 0, 1);
            tableLayoutPanel1.Controls.Add(L_WidthCaption, 0, 0);
            tableLayoutPanel1.Controls.Add(NUD_Width, 1, 0);
            tableLayoutPanel1.Controls.Add(CB_Anchor_Top, 1, 2);
            tableLayoutPanel1.Controls.Add(CB_Anchor_Bottom, 1, 3);
            tableLayoutPanel1.Controls.Add(CB_Anchor_Right, 1, 5);
            tableLayoutPanel1.Controls.Add(CB_Anchor_Left, 1, 4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            //
            // CB_Anchor_Top
            //
            resources.ApplyResources(CB_Anchor_Top, "CB_Anchor_Top");
            CB_Anchor_Top.Name = "CB_Anchor_Top";
            CB_Anchor_Top.UseVisualStyleBackColor = true;
            //
            // CB_Anchor_Bottom
            //
            resources.ApplyResources(CB_Anchor_Bottom, "CB_Anchor_Bottom");
            CB_Anchor_Bottom.Name = "CB_Anchor_Bottom";
            CB_Anchor_Bottom.UseVisualStyleBackColor = true;
            //
            // CB_Anchor_Right
            //
            resources.ApplyResources(CB_Anchor_Right, "CB_Anchor_Right");
            CB_Anchor_Right.Name = "CB_Anchor_Right";
            CB_Anchor_Right.UseVisualStyleBackColor = true;
            //
            // CB_Anchor_Left
            //
            resources.ApplyResources(CB_Anchor_Left, "CB_Anchor_Left");
            CB_Anchor_Left.Name = "CB_Anchor_Left";
            CB_Anchor_Left.UseVisualStyleBackColor = true;
            //
            // ResizePage
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            MaximumSize = new Size(250, 165);
            MinimumSize = new Size(200, 165);
            Name = "ResizePage";
            ((ISupportInitialize)NUD_Width).EndInit();
            ((ISupportInitialize)NUD_Height).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}

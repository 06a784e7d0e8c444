/*
 * Builds a date-range editor from two date editors supplied by the platform control factory, with
 * a fixed-width button between them. InitializeComponent creates and places the children and sets
 * the minimum size. OnSizeChanged then splits the remaining width evenly between the two editors
 * around the button. The internal properties give other code in the assembly access to the three
 * children.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.WinForms.Controls.Editors
{
    public class DateTimeRangeEditControlCore : UserControl, IControl
    {
        #region Properties

        internal IDateEditControl StartDateControl { get; private set; }
        internal IDateEditControl EndDateControl { get; private set; }
        internal FenraNix.UI.Controls.Common.IButtonControl RangePickerButton { get; private set; }

        public IControlVisualController VisualController { get; }

        #endregion

        #region Constructors

        public DateTimeRangeEditControlCore()
        {
            VisualController = new WinFormsControlInfo(this);

            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The factory results are cast to Control, so the factory must return WinForms controls.
        /// The children sit left to right with 2-pixel gaps: the start editor at 75x20 scaled, the
        /// button at 23x20 scaled, then the end editor. The minimum width is the end editor's right
        /// edge.
        /// </summary>
        private void InitializeComponent()
        {
            var cf = WinFormsPlatform.Instance.ControlFactory;
            var scaleFactor = this.GetScaleFactor();

            StartDateControl = cf.CreateDateEditControl();
            EndDateControl = cf.CreateDateEditControl();
            RangePickerButton = cf.CreateButtonControl();

            SuspendLayout();

            // StartDateControl
            var startDateControlControl = (Control)StartDateControl;
            startDateControlControl.Location = new Point(0, 0);
            startDateControlControl.Size = new Size((int)(scaleFactor * 75), (int)(scaleFactor * 20));
            startDateControlControl.TabIndex = 0;
            StartDateControl.Minimum = DateTime.MinValue;
            StartDateControl.Maximum = DateTime.MaxValue;

            // RangePickerButton
            var rangePickerButtonControl = (Control)RangePickerButton;
            rangePickerButtonControl.TabStop = false;
            rangePickerButtonControl.Anchor = AnchorStyles.Top;
            rangePickerButtonControl.Location = new Point(startDateControlControl.Right + 2, 0);
            rangePickerButtonControl.MinimumSize = new Size((int)(scaleFactor * 23), (int)(scaleFactor * 20));
            rangePickerButtonControl.MaximumSize = rangePickerButtonControl.MinimumSize;
            rangePickerButtonControl.Size = rangePickerButtonControl.MinimumSize;
            rangePickerButtonControl.Text = " -";
            if (rangePickerButtonControl is Button rangePickerButtonControl2)
            {
                rangePickerButtonControl2.FlatAppearance.BorderColor = Color.Silver;
                rangePickerButtonControl2.FlatStyle = FlatStyle.Flat;
                rangePickerButtonControl2.TextImageRelation = TextImageRelation.TextBeforeImage;
                rangePickerButtonControl2.UseVisualStyleBackColor = true;
            }

            // EndDateControl
            var endDateControlControl = (Control)EndDateControl;
            endDateControlControl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            endDateControlControl.Location = new Point(rangePickerButtonControl.Right + 2, 0);
            endDateControlControl.Size = startDateControlControl.Size;
            endDateControlControl.TabIndex = 1;
            EndDateControl.Minimum = DateTime.MinValue;
            EndDateControl.Maximum = DateTime.MaxValue;

            // Controls
            Controls.Add(rangePickerButtonControl);
            Controls.Add(endDateControlControl);
            Controls.Add(startDateControlControl);

            // Self
            MinimumSize = new Size(endDateControlControl.Right, Math.Max(startDateControlControl.Height, rangePickerButtonControl.Height));
            Size = MinimumSize;

            ResumeLayout(false);
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            var scaleFactor = this.GetScaleFactor();
            var rangePickerButtonWidth = (int)(23 * scaleFactor);
            // Two 2-pixel gaps are subtracted before halving. At Width 200 and scale 1, each
            // editor gets (200 - 23 - 4) / 2 = 86, the button sits at x 88, and the end editor at
            // x 113.
            var dateHalfWidth = (Width - rangePickerButtonWidth - 4) / 2;

            var StartDateControl = (Control)this.StartDateControl;
            var EndDateControl = (Control)this.EndDateControl;
            var RangePickerButton = (Control)this.RangePickerButton;

            SuspendLayout();

            RangePickerButton.Location = new Point(dateHalfWidth + 2, 0);
            RangePickerButton.Width = rangePickerButtonWidth;

            StartDateControl.Width = dateHalfWidth;

            EndDateControl.Location = new Point(RangePickerButton.Right + 2, 0);
            EndDateControl.Width = dateHalfWidth;

            ResumeLayout(false);

            base.OnSizeChanged(e);
        }

        #endregion
    }
}

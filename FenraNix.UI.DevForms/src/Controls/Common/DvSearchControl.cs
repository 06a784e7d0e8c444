/*
 * Wraps a DevExpress search editor so it also exposes a string Value, a ValueChanged notification
 * and a thin progress strip along its bottom edge. Setting Progress above zero creates the strip
 * or updates it, and zero or less removes and disposes it. Both strip creation and each layout
 * pass call RefreshProgressSize, so the strip follows the control's size.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.DevForms.Controls.Widgets;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Controls;
using FenraNix.UI.Controls;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Common
{
    public class DvSearchControl : SearchControl, ISearchBarControlWithProgress
    {
        /// <summary>
        /// Null whenever no progress is shown; only the Progress setter creates or clears it.
        /// </summary>
        private DvProgressBarControl _progressControl;
        
        #region Control

        public event EventHandler ValueChanged;

        #endregion

        #region ISearchBarControlWithProgress

        public IControlVisualController VisualController { get; }

        public string Value
        {
            get { return Text; }
            set { Text = value; }
        }

        public double Progress
        {
            // Reads 0 while no strip exists, which matches the setter's rule that zero or less
            // means hidden.
            get { return _progressControl?.Value ?? 0; }
            set
            {
                // A later positive value after removal builds a fresh strip rather than reusing
                // the disposed one.
                if (value <= 0)
                {
                    if (_progressControl != null)
                    {
                        this.Controls.Remove(_progressControl);
                        _progressControl.Dispose();
                        _progressControl = null;
                    }
                    return;
                }

                if (_progressControl != null)
                {
                    _progressControl.Value = value;
                }
                else
                {
                    _progressControl = new DvProgressBarControl()
                    {
                        BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder,
                        Value = value,
                    };

                    // The field is already assigned here, so the size method does not take its
                    // early return and sizes the new strip before it is added.
                    RefreshProgressSize();
                    this.Controls.Add(_progressControl);
                }
            }
        }
        public IControl TargetControl { get; set; }

        #endregion

        public DvSearchControl()
        {
            // Init style
            DevFormsStyleController.Register(this);
            this.VisualController = new WinFormsControlInfo(this);

            // Control layout
            foreach (EditorButton b in Properties.Buttons)
            {
                if (b != null)
                    b.Width = 32;
            }

            // Editor properties
            Properties.MaxItemCount = 0;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Raised after the base handling, so handlers already read the updated Value.
            this.ValueChanged?.Invoke(this, e);
        }
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            RefreshProgressSize();
        }

        private void RefreshProgressSize()
        {
            if (_progressControl == null)
                return;

            // Gives a 2-pixel strip inset by 1 pixel, with its top 3 pixels above the bottom edge;
            // for a 200x20 control the bounds are (1, 17, 198, 2), and Math.Max keeps the width at
            // 0 when the control is under 2 pixels wide.
            _progressControl.SetBounds(1, this.Height - 3, Math.Max(0, this.Width - 2), 2);
        }
    }
}

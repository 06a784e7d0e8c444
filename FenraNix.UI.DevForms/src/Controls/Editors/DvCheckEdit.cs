/*
 * Wraps the DevExpress check box as a nullable boolean editor with a caption. The three-state
 * CheckState maps to bool?, with Indeterminate read and written as null. ThreeState maps to
 * AllowGrayed, ReadOnly is expressed through Enabled, and every change that reaches
 * RaiseEditValueChanged is re-raised as ValueChanged.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraEditors;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvCheckEdit : CheckEdit, ICheckEditControl, IControlWithCaption
    {
        #region Fields and Properties

        public event EventHandler ValueChanged;
        public IControlVisualController VisualController { get; }

        /// <summary>
        /// The untyped getter returns the bool? mapping, but the setter writes EditValue directly,
        /// so conversion of the passed object is left to the base editor.
        /// </summary>
        object IEditControl.Value
        {
            get => Value;
            set => EditValue = value;
        }
        public bool? Value
        {
            get => CheckState == System.Windows.Forms.CheckState.Indeterminate
                ? new bool?()
                : CheckState == System.Windows.Forms.CheckState.Checked;
            set => CheckState = value.HasValue
                ? value.Value
                    ? System.Windows.Forms.CheckState.Checked
                    : System.Windows.Forms.CheckState.Unchecked
                : System.Windows.Forms.CheckState.Indeterminate;
        }
        public bool ThreeState
        {
            get => Properties.AllowGrayed;
            set => Properties.AllowGrayed = value;
        }
        public string Caption
        {
            get => Text;
            set => Text = value;
        }
        /// <summary>
        /// Read-only is the same flag as disabled, so anything that sets Enabled also changes
        /// ReadOnly, and the reverse.
        /// </summary>
        public bool ReadOnly
        {
            get => Enabled == false;
            set => Enabled = value == false;
        }

        #endregion

        #region Ctor

        public DvCheckEdit()
        {
            DevFormsStyleController.Register(this);
            VisualController = new WinFormsControlInfo(this);
            Properties.AutoWidth = true;
            Text = string.Empty;
            Properties.HotTrackWhenReadOnly = false;
        }

        #endregion

        /// <summary>
        /// The base notification runs first, then ValueChanged, so subscribers to both always see
        /// them in that order.
        /// </summary>
        protected override void RaiseEditValueChanged()
        {
            base.RaiseEditValueChanged();
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

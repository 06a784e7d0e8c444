/*
 * Check box that exposes its checked state as an object Value. It raises ValueChanged on each
 * change of the checked state and ignores clicks while read-only.
 */
using System;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.WinForms.Controls.Editors
{
    /// <summary>
    /// A check box editing a bool (or bool?) value; the caption is shown beside the box.
    /// </summary>
    public class CheckEditControl : CheckBox, ICheckEditControl, IControlWithCaption
    {
        private bool _readOnly;

        public IControlVisualController VisualController { get; }
        public event EventHandler ValueChanged;

        public object Value
        {
            get => Checked;
            // Anything but a boxed true, including null, unchecks the box. The getter always
            // returns a bool, never null.
            set => Checked = value is bool b && b;
        }
        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                _readOnly = value;
                // With AutoCheck off, clicks no longer toggle the box, but Value can still be set
                // from code.
                AutoCheck = !value;
            }
        }
        public string Caption
        {
            get => Text;
            set => Text = value;
        }

        public CheckEditControl()
        {
            VisualController = new WinFormsControlInfo(this);
            AutoSize = true;
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            // Fires for both user clicks and Value assignments, after the base CheckedChanged
            // handlers.
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

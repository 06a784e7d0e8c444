/*
 * Lays out a dialog form as a fill-docked content panel above a bottom-docked navigation menu. The
 * panel's single child is exposed as Content and its padding as a Thickness. The navigation menu
 * is rebuilt from the merged menu each time the menu controller reports a change, and layout
 * suspension spans the form and both child controls.
 */
using System.Windows.Forms;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.WinForms.Windows
{
    internal class DialogFormController : FormControllerBase, IControlWithPadding, IControlWithLayoutSuspend
    {
        private readonly Panel _contentPanel;
        private readonly FormNavigationMenuControl _navigationMenuControl;

        public override object Content
        {
            get => WinFormsTypesConverter.GetContentFormControlCollection(_contentPanel.Controls);
            set
            {
                WinFormsTypesConverter.SetContentFormControlCollection(_contentPanel.Controls, value);
                // AutoScroll is turned on only when the panel holds exactly one child that sizes
                // itself. Assigning null leaves the previous AutoScroll value unchanged.
                if (value != null)
                    _contentPanel.AutoScroll = _contentPanel.Controls.Count == 1 && _contentPanel.Controls[0].AutoSize;
            }
        }
        public Thickness Padding
        {
            get => WinFormsTypesConverter.ConvertPaddingToThickness(_contentPanel.Padding);
            set => _contentPanel.Padding = WinFormsTypesConverter.ConvertThicknessToPadding(value);
        }

        public DialogFormController(Form form) : base(form)
        {
            _contentPanel = new Panel();
            _navigationMenuControl = new FormNavigationMenuControl();

            ((IControlWithLayoutSuspend)this).SuspendLayout();

            _contentPanel.Dock = DockStyle.Fill;
            Form.Controls.Add(_contentPanel);

            // WinForms docks later-added controls first, so the menu claims the bottom strip and
            // the earlier fill panel takes the space that remains.
            _navigationMenuControl.Dock = DockStyle.Bottom;
            Form.Controls.Add(_navigationMenuControl);

            ((IControlWithLayoutSuspend)this).ResumeLayout(false);

            // The sender is cast back to MenuController to read the merged menu, so the menu is
            // rebuilt from that merged result on every change.
            MenuController.MenuChanged += (s, _) => _navigationMenuControl.Rebuild(((MenuController)s).MergedMenu);
        }

        void IControlWithLayoutSuspend.SuspendLayout()
        {
            Form.SuspendLayout();
            _contentPanel.SuspendLayout();
            _navigationMenuControl.SuspendLayout();
        }
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout)
        {
            // The children resume before the form, in the reverse order of suspension, so the
            // form's own layout sees children that have already settled.
            _contentPanel.ResumeLayout(performLayout);
            _navigationMenuControl.ResumeLayout(performLayout);
            Form.ResumeLayout(performLayout);
        }
    }
}

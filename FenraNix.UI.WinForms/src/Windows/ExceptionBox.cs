/*
 * Shows a fixed-size dialog with a message, an OK button and two optional links. The links appear
 * only if a handler is attached to the matching event before the form loads. Details raises
 * ShowDetails and closes the box, while the other link raises LinkClicked and leaves it open.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using FenraNix.UI.WinForms.Resources;

namespace FenraNix.UI.WinForms.Windows
{
    partial class ExceptionBox : Form
    {
        public event EventHandler ShowDetails;
        public event EventHandler LinkClicked;

        public string LinkText
        {
            get => LL_Link.Text;
            set => LL_Link.Text = value ?? string.Empty;
        }

        public ExceptionBox(string message)
        {
            InitializeComponent();
            Font = SystemFonts.MessageBoxFont;

            L_Message.Text = message;
            LL_Details.Text = Strings.ExceptionBox_ShowDetails;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Visibility is decided once at load, so handlers attached after this point leave the
            // links hidden.
            LL_Details.Visible = ShowDetails != null;
            LL_Link.Visible = LinkClicked != null;

            // A throwaway Form is created only to compare icons: if this form still has the same
            // icon instance a new Form gets by default, the entry assembly's icon replaces it.
            bool hasDefaultIcon;
            using (var defaultForm = new Form())
                hasDefaultIcon = ReferenceEquals(Icon, defaultForm.Icon);

            if (hasDefaultIcon && Assembly.GetEntryAssembly() != null)
            {
                var assemblyIcon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
                if (assemblyIcon != null)
                    Icon = assemblyIcon;
            }
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape with no modifier keys closes the box; every other key goes to the default
            // dialog handling.
            if (ModifierKeys == Keys.None && keyData == Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        private void B_Ok_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void LL_Details_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowDetails?.Invoke(this, EventArgs.Empty);
            Close();
        }
        private void LL_Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}

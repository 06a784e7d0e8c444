using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VPhone.Commands;
using VPhone.Framework.Forms;
using VPhone.Logic;
using VPhone.Resources;

namespace VPhone.Controls
{
    /// <summary>
    /// Interaction logic for DialPanel.xaml
    /// </summary>
    public partial class DialPanel : UserControl
    {
        public DialPanel()
        {
            InitializeComponent();
        }

        #region UI Events

        private void B_Call_Click(object sender, RoutedEventArgs e)
        {
            this.Call();
        }
        private void B_Transfer_Click(object sender, RoutedEventArgs e)
        {
            this.Transfer();
        }
        private void B_Backspace_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.TB_Number.Text))
                return;

            // Drops the last character, so "123" becomes "12". The empty check above prevents
            // Remove(-1) on an empty box.
            this.TB_Number.Text = this.TB_Number.Text.Remove(this.TB_Number.Text.Length - 1);
        }

        private void TB_Number_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                this.Call();
        }
        
        /// <summary>
        /// DialPanel's dial pad gathers a number in TB_Number from DialButton clicks or from
        /// typing. The Call button or the Return key hands the raw text to MakeCallCommand. The
        /// Transfer button opens a context menu whose items run the transfer or secretary-call
        /// command with the formatted number. The text box is cleared only after a command has
        /// actually run.
        /// </summary>
        private void DialButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as DialButton;
            if (button == null)
                return;

            // Appends the clicked key's digit, so "12" plus a key numbered "3" gives "123".
            this.TB_Number.Text += button.Number;
        }

        #endregion

        #region Helpers

        private void Call()
        {
            // If CanExecute refuses the text, the method returns early and the typed number stays
            // in the box.
            if (!VoipCommands.MakeCallCommand.CanExecute(this.TB_Number.Text))
                return;
            VoipCommands.MakeCallCommand.Execute(this.TB_Number.Text);

            this.TB_Number.Text = string.Empty;
        }
        private void Transfer()
        {
            if (!VoipCommands.TransferCallCommand.CanExecute(this.TB_Number.Text))
                return;

            // A new menu is built on each click and opened below the panel. Both items get the
            // same number.
            var menu = new ContextMenu();
            menu.Items.Add(this.CreateMenuItem(this.TB_Number.Text, VoipCommands.TransferCallCommand, "Przekaż połączenie", Icons.transfer_32x32));
            menu.Items.Add(this.CreateMenuItem(this.TB_Number.Text, VoipCommands.MakeSecretaryCallCommand, "Połączenie sekretarskie", Icons.call_secretary_32x32));

            menu.PlacementTarget = this;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menu.IsOpen = true;
        }

        private MenuItem CreateMenuItem(string item, ICommand command, string header, System.Drawing.Bitmap icon)
        {
            // The number is formatted once, when the item is created. The click handler runs the
            // command with that value, not with whatever TB_Number holds when it is clicked, and
            // then clears the box.
            var number = PhoneNumberHelper.FormatDisplayNumber(item);

            var menuItem = new MenuItem { Header = header };
            menuItem.Click += (s, e) =>
                {
                    command.Execute(number);
                    this.TB_Number.Text = string.Empty;
                };
            menuItem.Icon = new Image { Source = ImageHelper.CreateBitmapSourceFromBitmap(icon) };

            return menuItem;
        }

        #endregion
    }
}

/*
 * PhoneNumberControl holds one or more phone numbers joined into a single string and acts on them
 * when its link button is clicked. A single number with no call in progress is dialled at once
 * through MakeCallCommand. In every other case a context menu opens below the control. While a
 * call is active, the menu offers call, transfer and secretary-call actions for each number;
 * otherwise it offers one call item per number. Each number is formatted with
 * PhoneNumberHelper.FormatDisplayNumber before it reaches a command.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VPhone.Commands;
using VPhone.Framework.Forms;
using VPhone.Logic;
using VPhone.Resources;

namespace VPhone.Controls
{
    /// <summary>
    /// Interaction logic for PhoneNumberControl.xaml
    /// </summary>
    public partial class PhoneNumberControl : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// The source is a plain string, not a collection. It is split into numbers only when the
        /// button is clicked.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
                    "ItemsSource",
                    typeof(string),
                    typeof(PhoneNumberControl));

        #endregion

        #region Properties

        public string ItemsSource
        {
            get { return (string)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        #endregion

        public PhoneNumberControl()
        {
            this.InitializeComponent();
        }

        #region Helpers

        private MenuItem CreateMenuItem(string item, System.Windows.Input.ICommand command, string header, System.Drawing.Bitmap icon)
        {
            // Formatting happens once here. The click handler only runs the command and leaves the
            // control's state alone.
            var number = PhoneNumberHelper.FormatDisplayNumber(item);

            var menuItem = new MenuItem { Header = header };
            menuItem.Click += (s, e) => command.Execute(number);
            menuItem.Icon = new Image { Source = ImageHelper.CreateBitmapSourceFromBitmap(icon) };

            return menuItem;
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Kliknięcie w przycisk telefonu.
        /// </summary>
        private void LinkButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ItemsSource == null)
                return;

            var menu = new ContextMenu();
            // RemoveEmptyEntries drops empty segments between separators, so "A" + sep + sep + "B"
            // gives two items, and a string made only of separators gives none, which returns
            // without a menu.
            var items = this.ItemsSource.Split(new[] { 'É' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
            if (items.Count == 0)
                return;

            if (items.Count == 1)
            {
                var item = items.FirstOrDefault();
                // IsActiveCall is checked while the menu is built, not when an item is later
                // clicked.
                if (Program.Voip.IsActiveCall)
                {
                    menu.Items.Add(CreateMenuItem(item, VoipCommands.MakeCallCommand, "Połącz", Icons.call_32x32));
                    menu.Items.Add(CreateMenuItem(item, VoipCommands.TransferCallCommand, "Przekaż połączenie", Icons.transfer_32x32));
                    menu.Items.Add(CreateMenuItem(item, VoipCommands.MakeSecretaryCallCommand, "Połączenie sekretarskie", Icons.call_secretary_32x32));
                }
                else
                {
                    var number = PhoneNumberHelper.FormatDisplayNumber(item);
                    // This runs Execute directly without calling CanExecute, and it leaves the
                    // menu empty, so the final check keeps it closed.
                    VoipCommands.MakeCallCommand.Execute(number);
                }
            }
            else
            {
                foreach (var item in items)
                {
                    // For two or more numbers, each one becomes a submenu headed by the formatted
                    // number with three actions during a call. Otherwise each becomes a single
                    // call item whose header is that formatted number.
                    if (Program.Voip.IsActiveCall)
                    {
                        var submenu = new MenuItem();
                        submenu.Header = PhoneNumberHelper.FormatDisplayNumber(item);
                        submenu.Items.Add(CreateMenuItem(item, VoipCommands.MakeCallCommand, "Połącz", Icons.call_32x32));
                        submenu.Items.Add(CreateMenuItem(item, VoipCommands.TransferCallCommand, "Przekaż połączenie", Icons.transfer_32x32));
                        submenu.Items.Add(CreateMenuItem(item, VoipCommands.MakeSecretaryCallCommand, "Połączenie sekretarskie", Icons.call_secretary_32x32));

                        menu.Items.Add(submenu);
                    }
                    else
                    {
                        menu.Items.Add(this.CreateMenuItem(item, VoipCommands.MakeCallCommand, PhoneNumberHelper.FormatDisplayNumber(item), Icons.call_32x32));
                    }
                }
            }

            if (menu.Items.Count > 0)
            {
                menu.PlacementTarget = this;
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                menu.IsOpen = true;
            }
        }

        #endregion
    }
}

/*
 * Asks where to copy or move a set of items and how to handle name conflicts. The caller reads
 * Destination and Policy once the dialog closes with DialogResult true.
 */
using System.Windows;
using Foundation.Shell.Contracts.V1.Operations;
using Microsoft.Win32;

namespace Foundation.Shell.Ui;

public partial class CopyMoveDialog : Window
{
    public CopyMoveDialog(bool isMove, int itemCount, string defaultDestination)
    {
        InitializeComponent();

        string verb = isMove ? "Move" : "Copy";
        Title = $"{verb} {itemCount} item(s)";
        // Singular wording is used only when itemCount is exactly 1. For example, 3 gives "Move 3
        // items to:", while the title always keeps the "item(s)" form.
        HeaderText.Text = itemCount == 1 ? $"{verb} 1 item to:" : $"{verb} {itemCount} items to:";
        OkButton.Content = verb;
        HintText.Text = isMove
            ? "Source items will be removed after a successful copy."
            : "Source items remain untouched.";
        DestinationBox.Text = defaultDestination ?? string.Empty;
        DestinationBox.SelectAll();

        Loaded += (_, _) =>
        {
            DestinationBox.Focus();
        };
    }

    public string Destination { get; private set; } = string.Empty;
    public ConflictPolicy Policy { get; private set; } = ConflictPolicy.Overwrite;

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        Destination = DestinationBox.Text;
        // Radio buttons are tested in the order Skip, SkipIfOlder, AutoRename, Fail. If none is
        // checked, the result is Overwrite, matching the property default.
        Policy = PolicySkip.IsChecked == true
            ? ConflictPolicy.Skip
            : PolicySkipIfOlder.IsChecked == true
                ? ConflictPolicy.SkipIfOlder
                : PolicyAutoRename.IsChecked == true
                    ? ConflictPolicy.AutoRename
                    : PolicyFail.IsChecked == true
                        ? ConflictPolicy.Fail
                        : ConflictPolicy.Overwrite;
        DialogResult = true;
        Close();
    }
}

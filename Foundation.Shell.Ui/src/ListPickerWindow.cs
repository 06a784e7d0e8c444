using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Foundation.Shell.Ui;

/// <summary>Small modal list: pick one entry with a double-click or Enter; Escape cancels.</summary>
public sealed class ListPickerWindow : Window
{
    private readonly ListBox _list;

    private ListPickerWindow(string title, IReadOnlyList<string> items)
    {
        Title = title;
        Width = 360;
        Height = 320;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        ResizeMode = ResizeMode.CanResizeWithGrip;
        _list = new ListBox { ItemsSource = items, Margin = new Thickness(8) };
        _list.MouseDoubleClick += (_, _) => Accept();
        PreviewKeyDown += (_, e) =>
        {
            if (e.Key == Key.Enter) { e.Handled = true; Accept(); }
            else if (e.Key == Key.Escape) { e.Handled = true; DialogResult = false; }
        };
        Content = _list;
        Loaded += (_, _) =>
        {
            if (_list.Items.Count > 0) _list.SelectedIndex = 0;
            _list.Focus();
        };
    }

    /// <summary>Shows the list and returns the picked index, or -1 when dismissed.</summary>
    public static int Pick(Window? owner, string title, IReadOnlyList<string> items)
    {
        var window = new ListPickerWindow(title, items);
        if (owner is not null) window.Owner = owner;
        return window.ShowDialog() == true ? window._list.SelectedIndex : -1;
    }

    private void Accept()
    {
        if (_list.SelectedIndex < 0) return;
        DialogResult = true;
    }
}

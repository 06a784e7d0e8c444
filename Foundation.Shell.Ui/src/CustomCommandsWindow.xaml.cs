using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Foundation.Shell.Contracts;

namespace Foundation.Shell.Ui;

/// <summary>Editor window for the user's custom commands (name / glyph /
/// program / arguments / working dir / hotkey / ...). Edits stay local
/// until the user clicks Save, which writes the list to the settings
/// store and drops <see cref="CustomCommandUi"/>'s cached copy.</summary>
public partial class CustomCommandsWindow : Window
{
    // Local mutable copy; committed to the store only on Save. Each
    // CustomCommand is a class (not struct) so in-place edits don't need
    // an explicit reassign back into the list.
    private readonly System.Collections.ObjectModel.ObservableCollection<CustomCommand> _commands = new();
    /// <summary>
    /// Row whose fields the editor shows and writes back to; null when nothing is selected, which
    /// turns every edit handler into a no-op.
    /// </summary>
    private CustomCommand? _current;
    /// <summary>
    /// Set while LoadEditor fills the boxes, so the TextChanged events those assignments raise are
    /// not written back into the newly selected command.
    /// </summary>
    private bool _loading;

    public CustomCommandsWindow()
    {
        // Must run before the list is touched: CommandList and the editor boxes only exist after
        // InitializeComponent.
        InitializeComponent();
        // Deep copy of the persisted list so Cancel leaves the stored
        // commands untouched.
        foreach (var c in SettingsStore.Load().CustomCommands ?? new System.Collections.Generic.List<CustomCommand>())
        {
            _commands.Add(new CustomCommand
            {
                Name = c.Name,
                Glyph = c.Glyph,
                Program = c.Program,
                Arguments = c.Arguments,
                WorkingDir = c.WorkingDir,
                RunInShell = c.RunInShell,
                ConfirmBeforeRun = c.ConfirmBeforeRun,
                Hotkey = c.Hotkey,
            });
        }

        CommandList.ItemsSource = _commands;
        if (_commands.Count > 0)
        {
            // Selecting here raises OnSelectionChanged, which sets _current and fills the editor;
            // with an empty list the editor stays disabled.
            CommandList.SelectedIndex = 0;
        }

        UpdateButtons();
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _current = CommandList.SelectedItem as CustomCommand;
        LoadEditor(_current);
        UpdateButtons();
    }

    private void LoadEditor(CustomCommand? c)
    {
        // Cleared again at the end of this method; any early return added in between would leave
        // OnFieldChanged ignoring all input.
        _loading = true;
        EditorPanel.IsEnabled = c != null;
        NameBox.Text = c?.Name ?? string.Empty;
        ProgramBox.Text = c?.Program ?? string.Empty;
        ArgumentsBox.Text = c?.Arguments ?? string.Empty;
        WorkingDirBox.Text = c?.WorkingDir ?? string.Empty;
        GlyphBox.Text = c?.Glyph ?? string.Empty;
        HotkeyBox.Text = c?.Hotkey ?? string.Empty;
        RunInShellCheck.IsChecked = c?.RunInShell ?? false;
        ConfirmCheck.IsChecked = c?.ConfirmBeforeRun ?? false;
        _loading = false;
    }

    private void OnFieldChanged(object sender, RoutedEventArgs e)
    {
        if (_loading || _current == null) return;
        // Name and glyph are trimmed, while program, arguments and folder are stored exactly as
        // typed, so a deliberate leading or trailing space survives.
        _current.Name = (NameBox.Text ?? string.Empty).Trim();
        _current.Program = (ProgramBox.Text ?? string.Empty);
        _current.Arguments = (ArgumentsBox.Text ?? string.Empty);
        _current.WorkingDir = (WorkingDirBox.Text ?? string.Empty);
        _current.Glyph = (GlyphBox.Text ?? string.Empty).Trim();
        // IsChecked is a nullable bool, so only an explicit true counts; null reads as false.
        _current.RunInShell = RunInShellCheck.IsChecked == true;
        _current.ConfirmBeforeRun = ConfirmCheck.IsChecked == true;
        // Refresh the list so name / glyph edits show up in it.
        CommandList.Items.Refresh();
    }

    /// <summary>Captures the next keystroke as the hotkey. Without a
    /// modifier only function keys (F1-F24) are taken; modifier-only
    /// presses are dropped by <see cref="HotkeyParser.Format"/>.</summary>
    private void OnHotkeyBoxPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Marked handled before any check so that no keystroke, not even a plain letter, reaches
        // the read-only box as text.
        e.Handled = true;
        if (_current == null) return;

        // WPF reports Alt+X as Key.System with SystemKey = X; normalise
        // back to X.
        var key = e.Key == Key.System ? e.SystemKey : e.Key;
        var mods = Keyboard.Modifiers;

        // A bare key only counts when it is a function key, so typing a
        // plain letter doesn't bind it.
        var isFunctionKey = key >= Key.F1 && key <= Key.F24;
        if (mods == ModifierKeys.None && !isFunctionKey)
            return;

        var combo = HotkeyParser.Format(mods, key);
        // Format returns an empty string for modifier-only presses such as Ctrl on its own, so the
        // previous hotkey is kept until a real key arrives.
        if (combo.Length == 0) return;
        _current.Hotkey = combo;
        HotkeyBox.Text = combo;
    }

    private void OnHotkeyClearClick(object sender, RoutedEventArgs e)
    {
        if (_current == null) return;
        _current.Hotkey = string.Empty;
        HotkeyBox.Text = string.Empty;
    }

    private void OnAddClick(object sender, RoutedEventArgs e)
    {
        var c = new CustomCommand { Name = "New command" };
        _commands.Add(c);
        // Selecting the new row goes through OnSelectionChanged, which loads it into the editor
        // before the name box is focused.
        CommandList.SelectedItem = c;
        NameBox.Focus();
        NameBox.SelectAll();
    }

    private void OnRemoveClick(object sender, RoutedEventArgs e)
    {
        if (_current == null) return;
        // The index is taken before removal so the row that slides into the same position gets
        // selected; for example, removing index 2 of 3 selects the new last row, index 1.
        var idx = _commands.IndexOf(_current);
        _commands.Remove(_current);
        if (_commands.Count > 0)
        {
            CommandList.SelectedIndex = Math.Min(idx, _commands.Count - 1);
        }
        else
        {
            // Selection raises no change once the list is empty, so the editor is cleared and
            // disabled directly; _current still points at the removed row, which means Remove
            // stays enabled.
            LoadEditor(null);
        }
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        RemoveButton.IsEnabled = _current != null;
    }

    private void OnSaveClick(object sender, RoutedEventArgs e)
    {
        // Drop unnamed rows, persist the rest and invalidate the cached
        // command list so menus and hotkeys pick up the change.
        var clean = _commands.Where(c => !string.IsNullOrWhiteSpace(c.Name)).ToList();
        // Rows whose names are blank or whitespace are dropped here rather than rejected, so
        // saving never fails because of an unfinished entry.
        SettingsStore.Update(s => s.CustomCommands = clean);
        CustomCommandUi.Invalidate();
        DialogResult = true;
        Close();
    }

    private void OnCancelClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Escape inside a text box is left to that box; it only cancels the window while focus is
        // elsewhere.
        if (e.Key == Key.Escape && !(Keyboard.FocusedElement is TextBox))
        {
            e.Handled = true;
            DialogResult = false;
            Close();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Foundation.Shell.Contracts;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui;

/// <summary>Shared entry points for the user's custom commands: the cached
/// list, hotkey dispatch, context-menu population, the picker and the
/// manager window.</summary>
public static class CustomCommandUi
{
    /// <summary>
    /// Null means not loaded yet; it is filled on the next read of Commands and reset by Invalidate
    /// after the editor saves.
    /// </summary>
    private static List<CustomCommand>? _cache;

    /// <summary>Named commands from the settings store, loaded once and
    /// kept until <see cref="Invalidate"/> is called.</summary>
    public static IReadOnlyList<CustomCommand> Commands
    {
        get
        {
            var list = _cache;
            if (list == null)
            {
                // Applies the same blank-name filter as Save, so entries edited straight in the
                // settings without a name are hidden as well.
                list = (SettingsStore.Load().CustomCommands ?? new List<CustomCommand>())
                    .Where(c => !string.IsNullOrWhiteSpace(c.Name))
                    .ToList();
                _cache = list;
            }
            return list;
        }
    }

    /// <summary>Drops the cached list so the next read reloads it.</summary>
    public static void Invalidate()
    {
        _cache = null;
    }

    /// <summary>Runs the first command whose hotkey matches the combo.
    /// Keys pressed without a modifier are dispatched here only when they are function keys.</summary>
    public static bool TryRunHotkey(Key key, ModifierKeys mods, Func<CommandContext>? contextFactory, Window owner)
    {
        // Bare keys are not dispatched, except a lone function key like F5, which the editor
        // accepts as a hotkey.
        if (mods == ModifierKeys.None && (key < Key.F1 || key > Key.F24)) return false;

        foreach (var cmd in Commands)
        {
            // List order decides which command wins when two share a hotkey: only the first match
            // runs.
            if (!string.IsNullOrWhiteSpace(cmd.Hotkey) && HotkeyParser.Matches(cmd.Hotkey, key, mods))
            {
                // The context is built only when the command is about to run, not for every key
                // press that is checked.
                Run(cmd, contextFactory?.Invoke(), owner);
                return true;
            }
        }
        return false;
    }

    /// <summary>Rebuilds <paramref name="parent"/>'s items: one entry per
    /// command, a separator when there are any, then the manage entry.
    /// The new items are appended first and the previous ones removed
    /// afterwards.</summary>
    public static void PopulateSubmenu(MenuItem parent, Func<CommandContext>? contextFactory, Window owner)
    {
        if (parent == null) return;

        // The old items stay in place while the new ones are built and are removed from the front
        // afterwards, so the menu never passes through an empty state; oldCount holds that
        // boundary.
        var oldCount = parent.Items.Count;
        var added = 0;
        foreach (var cmd in Commands)
        {
            var item = new MenuItem
            {
                Header = cmd.Name,
                InputGestureText = cmd.Hotkey ?? string.Empty,
            };
            if (!string.IsNullOrWhiteSpace(cmd.Glyph))
            {
                item.Icon = new TextBlock
                {
                    Text = cmd.Glyph,
                    FontFamily = new FontFamily("Segoe Fluent Icons, Segoe MDL2 Assets"),
                };
            }
            // The context is taken from the factory at click time, not while the menu is built.
            item.Click += (_, _) => Run(cmd, contextFactory?.Invoke(), owner);
            parent.Items.Add(item);
            added++;
        }

        if (added > 0)
        {
            parent.Items.Add(new Separator());
        }

        var manage = new MenuItem { Header = LocalizationManager.Instance["Context_ManageCommands"] };
        manage.Click += (_, _) => OpenManager(owner);
        parent.Items.Add(manage);

        for (var i = 0; i < oldCount; i++)
        {
            parent.Items.RemoveAt(0);
        }
    }

    /// <summary>Runs <paramref name="cmd"/>, asking first when the command
    /// wants confirmation, and shows the runner's error message if any.</summary>
    public static void Run(CustomCommand cmd, CommandContext? ctx, Window owner)
    {
        if (cmd == null) return;
        // Commands may be run with no context, and the runner always gets a non-null one.
        ctx ??= new CommandContext();

        if (cmd.ConfirmBeforeRun
            && MessageBox.Show(owner, $"Run “{cmd.Name}”?", "Custom command",
                MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
        {
            return;
        }

        // The runner reports failure with a message string and null means success; exceptions are
        // not caught here.
        var error = CustomCommandRunner.Run(cmd, ctx);
        if (error != null)
        {
            MessageBox.Show(owner, error, "Custom command", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    public static void OpenManager(Window owner)
    {
        new CustomCommandsWindow { Owner = owner }.ShowDialog();
    }

    /// <summary>Lets the user pick a command from a list; the last entry
    /// opens the manager instead and refreshes <paramref name="bar"/>.</summary>
    public static void PickAndRun(Window owner, Func<CommandContext>? contextFactory, CommandBar? bar = null)
    {
        var commands = Commands;
        var manageLabel = LocalizationManager.Instance["Context_ManageCommands"];
        var names = commands.Select(c => c.Name).ToList();
        // The manage entry is appended last, so any index at or beyond commands.Count means that
        // entry.
        names.Add(manageLabel);

        var index = ListPickerWindow.Pick(owner, "Commands", names);
        if (index < 0) return;

        // Uses the list captured before the picker opened, so the indices still match what the
        // user saw even if the cache was invalidated meanwhile.
        if (index >= commands.Count)
        {
            OpenManager(owner);
            // The manager may have changed the commands, so the bar is refreshed once the modal
            // dialog closes.
            bar?.Refresh();
            return;
        }

        Run(commands[index], contextFactory?.Invoke(), owner);
    }
}

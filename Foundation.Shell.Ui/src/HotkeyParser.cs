using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Foundation.Shell.Ui;

/// <summary>
/// Converts a human-readable hotkey string ("Ctrl+Shift+P") into a
/// <see cref="ModifierKeys"/> + <see cref="Key"/> pair the WPF input
/// system can match against, and back.
///
/// Format: zero or more "modifier+" tokens followed by a single key
/// token. Modifier names are case-insensitive: <c>ctrl</c>,
/// <c>control</c>, <c>alt</c>, <c>shift</c>, <c>win</c>, <c>windows</c>.
/// Key tokens match the names of <see cref="Key"/> members (<c>p</c>,
/// <c>f5</c>, <c>up</c>, <c>escape</c>, etc.).
/// </summary>
public static class HotkeyParser
{
    /// <summary>Builds the canonical string ("Ctrl+Shift+P") for a
    /// captured key combo. Modifiers are emitted in a stable order
    /// (Ctrl, Alt, Shift, Win) so two distinct combos always serialize
    /// to distinct strings.</summary>
    public static string Format(ModifierKeys mods, Key key)
    {
        // Skip pure-modifier presses (Shift / Ctrl / Alt / Win keys); the
        // editor's PreviewKeyDown handler is responsible for normalising
        // the actual key (WPF can report Alt+key as Key.System with key
        // in SystemKey).
        if (key == Key.None || key is Key.LWin or Key.RWin || key is >= Key.LeftShift and <= Key.RightAlt)
            return string.Empty;

        // Modifier order is fixed at Ctrl, Alt, Shift, Win, so the same combo always produces the
        // same string, for example "Ctrl+Shift+P".
        var parts = new List<string>();
        if (mods.HasFlag(ModifierKeys.Control)) parts.Add("Ctrl");
        if (mods.HasFlag(ModifierKeys.Alt)) parts.Add("Alt");
        if (mods.HasFlag(ModifierKeys.Shift)) parts.Add("Shift");
        if (mods.HasFlag(ModifierKeys.Windows)) parts.Add("Win");
        // Key's enum name, such as "F5" or "OemComma", is what TryParse later reads back with
        // Enum.TryParse.
        parts.Add(key.ToString());
        return string.Join("+", parts);
    }

    /// <summary>Parses a hotkey string; returns <c>false</c> when the
    /// string is malformed (an unknown modifier token or no recognisable
    /// key token).</summary>
    public static bool TryParse(string? s, out ModifierKeys mods, out Key key)
    {
        mods = ModifierKeys.None;
        key = Key.None;
        if (string.IsNullOrWhiteSpace(s)) return false;

        // Empty pieces are removed, so "Ctrl++P" parses as Ctrl+P, and a "+" key can't be
        // expressed; whitespace around tokens is ignored.
        var tokens = s.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (tokens.Length == 0) return false;

        // Every token except the last must be a modifier; repeating one, as in "Ctrl+Ctrl+P", just
        // sets the same flag twice.
        for (var i = 0; i < tokens.Length - 1; i++)
        {
            switch (tokens[i].ToLowerInvariant())
            {
                case "ctrl":
                case "control":
                    mods |= ModifierKeys.Control;
                    break;
                case "alt":
                    mods |= ModifierKeys.Alt;
                    break;
                case "shift":
                    mods |= ModifierKeys.Shift;
                    break;
                case "win":
                case "windows":
                    mods |= ModifierKeys.Windows;
                    break;
                default:
                    // Unrecognised modifier token: the string is invalid.
                    return false;
            }
        }

        var keyToken = tokens[^1];
        // Enum.TryParse also accepts numeric text, so a digit string can parse as a Key value;
        // Key.None is rejected explicitly.
        return Enum.TryParse(keyToken, ignoreCase: true, out key) && key != Key.None;
    }

    /// <summary>True when <paramref name="s"/> parses to a valid combo and
    /// that combo equals <paramref name="key"/> + <paramref name="mods"/>.</summary>
    public static bool Matches(string? s, Key key, ModifierKeys mods)
    {
        // The modifiers must be equal, not merely included, so Ctrl+Shift+P does not match a
        // "Ctrl+P" binding.
        return TryParse(s, out var panel, out var panelKey)
               && panel == mods
               && panelKey == key;
    }
}

/*
 * Builds the default on-screen keyboard: a layout of six rows, listed top to bottom, each holding
 * keys in left-to-right order. Each key carries a legend, a SendKeys code or a Keys value, and
 * optional size, margin, height, group, colour or font overrides. The form calls CreateLayout when
 * it first needs a layout or when the controller changes, then calls Calculate on the result and
 * places each key. The form multiplies each element's X, Y, Width and Height by its per-key pixel
 * size, so all sizes here are in key units, where 1 is one standard key.
 */
using System.Windows.Forms;

namespace FenraNix.UI.WinForms
{
    /// <summary>
    /// Supplies the layout shown by VirtualKeyboardForm. The form creates a default instance on
    /// first use. UseController&lt;T&gt; swaps in a subclass, and assigning a different instance
    /// rebuilds every button.
    /// </summary>
    internal class VirtualKeyboardController
    {
        /// <summary>
        /// Virtual so a subclass can return another layout. It must return fresh key objects on
        /// every call. Each key caches its button in Control, and RefreshButtons only creates a
        /// button for a key whose Control is null, so new keys are what get new buttons after the
        /// form runs ClearAndDispose on its controls.
        /// </summary>
        protected internal virtual VirtualKeyboardLayout CreateLayout()
        {
            // Small gap used as a Margin, and as a row argument, between the main block, the
            // navigation keys (Group 1) and the numeric pad (Group 2).
            var x = 0.04; // margin
            // Height for every key of the function row, so that row is 0.6 of a normal row; Height
            // defaults to 1 for other keys.
            var F = 0.6;
            // Codes follow SendKeys syntax, so characters SendKeys treats as special are wrapped
            // in braces: "{+}" sends a literal plus and "{{}" a literal brace. Keys built with a
            // Keys value (Caps, Shift, Ctrl, Alt, Win, the close key) go through the form's switch
            // instead of SendKeys. Numpad "+" and "Enter" use Height = 2 to span two rows.
            return new VirtualKeyboardLayout
            {
                new VirtualKeyboardLayoutRow
                {
                    // Function row: Margin 1 after Esc and 0.5 before F5 and F9 set the usual gaps
                    // between blocks of four. The final close key, mapped to Keys.Cancel, is
                    // pushed right with Margin x + 3 and drawn in the danger colour.
                    new VirtualKeyboardKey("Esc", "{ESC}") {Height = F},
                    new VirtualKeyboardKey("F1", "{F1}") {Height = F, Margin = 1},
                    new VirtualKeyboardKey("F2", "{F2}") {Height = F},
                    new VirtualKeyboardKey("F3", "{F3}") {Height = F},
                    new VirtualKeyboardKey("F4", "{F4}") {Height = F},
                    new VirtualKeyboardKey("F5", "{F5}") {Height = F, Margin = 0.5},
                    new VirtualKeyboardKey("F6", "{F6}") {Height = F},
                    new VirtualKeyboardKey("F7", "{F7}") {Height = F},
                    new VirtualKeyboardKey("F8", "{F8}") {Height = F},
                    new VirtualKeyboardKey("F9", "{F9}") {Height = F, Margin = 0.5},
                    new VirtualKeyboardKey("F10", "{F10}") {Height = F},
                    new VirtualKeyboardKey("F11", "{F11}") {Height = F},
                    new VirtualKeyboardKey("F12", "{F12}") {Height = F},

                    new VirtualKeyboardKey("PrtScn", "{PRTSC}") {Group = 1, Height = F, Margin = x},
                    new VirtualKeyboardKey("ScrLk", "{SCROLLLOCK}") {Group = 1, Height = F},
                    new VirtualKeyboardKey("Pause", "{BREAK}") {Group = 1, Height = F},

                    new VirtualKeyboardKey("✕", Keys.Cancel) {Group = 1, Margin = x + 3, Height = F, Color = VirtualKeyboardTheme.DangerButtonColor},
                },
                new VirtualKeyboardLayoutRow(x)
                {
                    new VirtualKeyboardKey("`", "`", "~", "{~}"),
                    new VirtualKeyboardKey('1', '!'),
                    new VirtualKeyboardKey('2', '@'),
                    new VirtualKeyboardKey('3', '#'),
                    new VirtualKeyboardKey('4', '$'),
                    new VirtualKeyboardKey("5", "5", "%", "{%}"),
                    new VirtualKeyboardKey("6", "6", "^", "{^}"),
                    new VirtualKeyboardKey("7", "7", "&", "&"),
                    new VirtualKeyboardKey('8', '*'),
                    new VirtualKeyboardKey("9", "9", "(", "{(}"),
                    new VirtualKeyboardKey("0", "0", ")", "{)}"),
                    new VirtualKeyboardKey('-', '_'),
                    new VirtualKeyboardKey("=", "=", "+", "{+}"),
                    new VirtualKeyboardKey('\\', '|'),
                    new VirtualKeyboardKey("⌫", "{BACKSPACE}")
                    {
                        Font = new System.Drawing.Font("Segoe UI Symbol", 11),
                    },

                    new VirtualKeyboardKey("Insert", "{INSERT}") {Group = 1, Margin = x},
                    new VirtualKeyboardKey("Home", "{HOME}") {Group = 1},
                    new VirtualKeyboardKey("Pg Up", "{PGUP}") {Group = 1},

                    new VirtualKeyboardKey("÷", "{DIVIDE}") {Group = 2, Margin = x},
                    new VirtualKeyboardKey("×", "{MULTIPLY}") {Group = 2},
                    new VirtualKeyboardKey("-", "{SUBTRACT}") {Group = 2, Width = 2},
                },
                new VirtualKeyboardLayoutRow
                {
                    new VirtualKeyboardKey("Tab", "{TAB}") {Width = 1.5},
                    new VirtualKeyboardKey('q'),
                    new VirtualKeyboardKey('w'),
                    new VirtualKeyboardKey('e'),
                    new VirtualKeyboardKey('r'),
                    new VirtualKeyboardKey('t'),
                    new VirtualKeyboardKey('y'),
                    new VirtualKeyboardKey('u'),
                    new VirtualKeyboardKey('i'),
                    new VirtualKeyboardKey('o'),
                    new VirtualKeyboardKey('p'),
                    new VirtualKeyboardKey("[", "[", "{", "{{}"),
                    new VirtualKeyboardKey("]", "]", "}", "{}}"),

                    new VirtualKeyboardKey("Del", "{DELETE}") {Width = 1.5},

                    new VirtualKeyboardKey("Del", "{DELETE}") {Group = 1, Margin = x},
                    new VirtualKeyboardKey("End", "{END}") {Group = 1},
                    new VirtualKeyboardKey("Pg Dn", "{PGDN}") {Group = 1},

                    new VirtualKeyboardKey('7') {Group = 2, Margin = x},
                    new VirtualKeyboardKey('8') {Group = 2},
                    new VirtualKeyboardKey('9') {Group = 2},
                    new VirtualKeyboardKey("+", "{ADD}") {Group = 2, Height = 2},
                },
                new VirtualKeyboardLayoutRow
                {
                    new VirtualKeyboardKey("Caps", Keys.Capital) {Width = 1.75},
                    new VirtualKeyboardKey('a'),
                    new VirtualKeyboardKey('s'),
                    new VirtualKeyboardKey('d'),
                    new VirtualKeyboardKey('f'),
                    new VirtualKeyboardKey('g'),
                    new VirtualKeyboardKey('h'),
                    new VirtualKeyboardKey('j'),
                    new VirtualKeyboardKey('k'),
                    new VirtualKeyboardKey('l'),
                    new VirtualKeyboardKey(';', ':'),
                    new VirtualKeyboardKey('\'', '"'),
                    new VirtualKeyboardKey("Enter", "{ENTER}") {Width = 2.25},

                    new VirtualKeyboardKey('4') {Group = 2, Margin = 3 + x * 2},
                    new VirtualKeyboardKey('5') {Group = 2},
                    new VirtualKeyboardKey('6') {Group = 2},
                },
                new VirtualKeyboardLayoutRow
                {
                    new VirtualKeyboardKey("Shift", Keys.LShiftKey) {Width = 2.25},
                    new VirtualKeyboardKey('z'),
                    new VirtualKeyboardKey('x'),
                    new VirtualKeyboardKey('c'),
                    new VirtualKeyboardKey('v'),
                    new VirtualKeyboardKey('b'),
                    new VirtualKeyboardKey('n'),
                    new VirtualKeyboardKey('m'),
                    new VirtualKeyboardKey(',', '<'),
                    new VirtualKeyboardKey('.', '>'),
                    new VirtualKeyboardKey('/', '?'),
                    new VirtualKeyboardKey("Shift", Keys.RShiftKey) {Width = 2.75},

                    new VirtualKeyboardKey("↑", "{UP}") {Group = 1, Margin = x + 1},

                    new VirtualKeyboardKey('1') {Group = 2, Margin = 1 + x},
                    new VirtualKeyboardKey('2') {Group = 2},
                    new VirtualKeyboardKey('3') {Group = 2},
                    new VirtualKeyboardKey("Enter", "{ENTER}") {Group = 2, Height = 2},
                },
                new VirtualKeyboardLayoutRow
                {
                    new VirtualKeyboardKey("Ctrl", Keys.LControlKey),
                    new VirtualKeyboardKey("Win", Keys.LWin),
                    new VirtualKeyboardKey("Alt", Keys.Alt),
                    new VirtualKeyboardKey("Space", " ") {Width = 9},
                    new VirtualKeyboardKey("Alt", Keys.RMenu),
                    new VirtualKeyboardKey("Win", Keys.RWin),
                    new VirtualKeyboardKey("Ctrl", Keys.RControlKey),

                    new VirtualKeyboardKey("←", "{LEFT}") {Group = 1, Margin = x},
                    new VirtualKeyboardKey("↓", "{DOWN}") {Group = 1},
                    new VirtualKeyboardKey("→", "{RIGHT}") {Group = 1},

                    new VirtualKeyboardKey('0') {Group = 2, Width = 2, Margin = x},
                    new VirtualKeyboardKey('.') {Group = 2}
                },
            };
        }
    }
}

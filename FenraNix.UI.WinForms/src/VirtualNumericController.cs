/*
 * Supplies a numeric keypad layout: a backspace row above four rows of three keys holding the
 * digits, minus and decimal point. Only the layout differs from the base controller. Positions
 * come from VirtualKeyboardLayout.Calculate, which places the rows in the order listed here.
 */
using System.Drawing;

namespace FenraNix.UI.WinForms
{
    internal class VirtualNumericController : VirtualKeyboardController
    {
        protected internal override VirtualKeyboardLayout CreateLayout()
        {
            return new VirtualKeyboardLayout()
            {
                new VirtualKeyboardLayoutRow()
                {
                    // The key sends the {BACKSPACE} token rather than a character. With Margin 1
                    // and Width 2, Calculate places it at X = 1 with its right edge at 3, and the
                    // larger symbol font is set for the glyph.
                    new VirtualKeyboardKey("⌫", "{BACKSPACE}")
                    {
                        Margin = 1,
                        Width = 2,
                        Font = new Font("Segoe UI Symbol", 11)
                    },
                },
                new VirtualKeyboardLayoutRow()
                {
                    new VirtualKeyboardKey('7'),
                    new VirtualKeyboardKey('8'),
                    new VirtualKeyboardKey('9'),
                },
                new VirtualKeyboardLayoutRow()
                {
                    new VirtualKeyboardKey('4'),
                    new VirtualKeyboardKey('5'),
                    new VirtualKeyboardKey('6'),
                },
                new VirtualKeyboardLayoutRow()
                {
                    new VirtualKeyboardKey('1'),
                    new VirtualKeyboardKey('2'),
                    new VirtualKeyboardKey('3'),
                },
                new VirtualKeyboardLayoutRow()
                {
                    new VirtualKeyboardKey('-'),
                    new VirtualKeyboardKey('0'),
                    new VirtualKeyboardKey('.'),
                },
            };
        }
    }
}

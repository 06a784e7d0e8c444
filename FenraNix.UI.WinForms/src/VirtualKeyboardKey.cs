/*
 * Models one key: its legend and SendKeys code, an optional shifted legend and code, an optional
 * Keys value for keys the form toggles or presses natively, or a custom action that replaces both.
 * Colour and Font override the button's look. The constructors cover each of these forms, and the
 * action overloads all adapt to one Func signature.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms
{
    internal class VirtualKeyboardKey : VirtualKeyboardElement
    {
        /// <summary>
        /// True only for a one-character letter, so legends like "Tab" are excluded. It drives the
        /// casing display and the Caps-xor-Shift rule.
        /// </summary>
        public bool IsLetter => Text.Length == 1 && char.IsLetter(Text[0]);

        public int Group { get; set; }
        public string Text { get; set; }
        public string Code { get; set; }
        public string ShiftText { get; set; }
        public string ShiftCode { get; set; }
        /// <summary>
        /// Keys.None, the default, means Code is sent through SendKeys; any other value goes to the
        /// form's switch.
        /// </summary>
        public Keys Key { get; set; }
        /// <summary>
        /// Returning false, or throwing, makes the form flash the key red.
        /// </summary>
        public Func<VirtualKeyboardKey, bool> CustomAction { get; set; }
        public Color Color { get; set; }
        public Font Font { get; set; }

        /// <summary>
        /// Code equals the legend, which suits only characters SendKeys does not treat as special;
        /// the controller uses the string overloads with braced codes for those.
        /// </summary>
        public VirtualKeyboardKey(char key)
        {
            Text = key.ToString();
            Code = Text;
        }
        public VirtualKeyboardKey(char key, char shiftKey)
        {
            Text = key.ToString();
            Code = Text;
            ShiftText = shiftKey.ToString();
            ShiftCode = ShiftText;
        }
        public VirtualKeyboardKey(string text, string code)
        {
            Text = text;
            Code = code;
        }
        public VirtualKeyboardKey(string text, string code, string shiftText, string shiftCode)
        {
            Text = text;
            Code = code;
            ShiftText = shiftText;
            ShiftCode = shiftCode;
        }
        public VirtualKeyboardKey(string text, Keys key)
        {
            Text = text;
            Key = key;
        }
        /// <summary>
        /// Wrapped so that the action always reports success.
        /// </summary>
        public VirtualKeyboardKey(string text, Action customAction)
        {
            if (customAction == null)
                throw new ArgumentNullException(nameof(customAction));

            Text = text;
            CustomAction = x => { customAction(); return true; };
        }
        public VirtualKeyboardKey(string text, Func<bool> customAction)
        {
            if (customAction == null)
                throw new ArgumentNullException(nameof(customAction));

            Text = text;
            CustomAction = x => customAction();
        }
        /// <summary>
        /// Null is rejected at construction, so the form may call CustomAction without a null
        /// check.
        /// </summary>
        public VirtualKeyboardKey(string text, Func<VirtualKeyboardKey, bool> customAction)
        {
            Text = text;
            CustomAction = customAction ?? throw new ArgumentNullException(nameof(customAction));
        }
    }
}

using System;

namespace FenraNix.UI
{
    /// <summary>
    /// A key with its modifiers; the key codes and modifier bits follow the Windows virtual-key
    /// layout, so a key combination is one value (UIKey.Control | UIKey.F).
    /// </summary>
    [Flags]
    public enum UIKey
    {
        None = 0,
        KeyCode = 0xFFFF,
        Modifiers = unchecked((int)0xFFFF0000),

        Back = 8,
        Tab = 9,
        Enter = 13,
        Escape = 27,
        Space = 32,
        PageUp = 33,
        PageDown = 34,
        End = 35,
        Home = 36,
        ArrowLeft = 37,
        ArrowUp = 38,
        ArrowRight = 39,
        ArrowDown = 40,
        Insert = 45,
        Delete = 46,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Oemtilde = 192,

        Shift = 0x10000,
        Control = 0x20000,
        Alt = 0x40000,

        ControlA = Control | A,
        ControlF = Control | F
    }

    public enum UIKeyboard
    {
        Default,
        Email,
        Url,
        Phone,
        NumericDef
    }

    /// <summary>
    /// Writes keys as "Control+Shift+F" and reads them back.
    /// </summary>
    public static class UIKeyHelper
    {
        private static readonly UIKey[] s_modifiers = { UIKey.Control, UIKey.Shift, UIKey.Alt };

        public static string ToCode(UIKey key)
        {
            var code = string.Empty;
            foreach (var modifier in s_modifiers)
            {
                if ((key & modifier) == modifier)
                    code += modifier + "+";
            }

            return code + (key & UIKey.KeyCode);
        }

        /// <summary>
        /// Gives null for text that names no key.
        /// </summary>
        public static UIKey? Parse(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
                return null;

            var parts = code.Split('+');
            var key = UIKey.None;
            for (var i = 0; i < parts.Length; i++)
            {
                var part = parts[i].Trim();
                if (!Enum.TryParse(part, true, out UIKey value) || int.TryParse(part, out _))
                    return null;

                var isModifier = Array.IndexOf(s_modifiers, value) >= 0;
                if (isModifier == (i == parts.Length - 1))
                    return null;

                key |= value;
            }

            return key;
        }
    }
}

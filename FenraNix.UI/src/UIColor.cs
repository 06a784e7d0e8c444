using System;
using System.Globalization;

namespace FenraNix.UI
{
    /// <summary>
    /// A colour: either an ARGB value or a named style colour ("@primary") that the platform's
    /// theme resolves. The default value means "no colour", and the control keeps its own.
    /// </summary>
    public readonly struct UIColor : IEquatable<UIColor>
    {
        private readonly int _argb;
        private readonly bool _hasValue;

        public static readonly UIColor Default = default;

        public string Name { get; }
        public bool IsDefault => !_hasValue && Name == null;
        public bool IsNamed => Name != null;

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        private UIColor(int argb, string name, bool hasValue)
        {
            _argb = argb;
            Name = name;
            _hasValue = hasValue;
        }

        public static UIColor FromArgb(int argb) => new UIColor(argb, null, true);
        public static UIColor FromArgb(int a, int r, int g, int b) => FromArgb(((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF));
        public static UIColor FromRgb(int r, int g, int b) => FromArgb(255, r, g, b);
        public static UIColor FromName(string name) => string.IsNullOrEmpty(name) ? Default : new UIColor(0, name, false);

        /// <summary>
        /// Reads "#RGB", "#RRGGBB", "#AARRGGBB", a style name ("@primary") or the name of a
        /// UIColors member ("Green"); an empty string gives Default.
        /// </summary>
        public static UIColor FromString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return Default;

            value = value.Trim();
            if (value[0] == '@')
                return FromName(value);
            if (value[0] == '#')
            {
                var hex = value.Substring(1);
                if (hex.Length == 3)
                    hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                    return FromArgb(hex.Length == 6 ? (int)(v | 0xFF000000) : (int)v);
            }
            else
            {
                var property = typeof(UIColors).GetProperty(value, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
                if (property != null && property.PropertyType == typeof(UIColor))
                    return (UIColor)property.GetValue(null);
            }

            throw new FormatException($"'{value}' is not a colour.");
        }

        public int ToArgb() => _argb;

        public string ToHexRgb() => "#" + R.ToString("X2", CultureInfo.InvariantCulture) + G.ToString("X2", CultureInfo.InvariantCulture) + B.ToString("X2", CultureInfo.InvariantCulture);

        /// <summary>
        /// Moves the colour towards white (factor above zero) or black (below zero) by the given
        /// share of the distance, keeping alpha; factors are clamped to -1..1. Default and named
        /// colours are returned unchanged.
        /// </summary>
        public UIColor Brightness(double factor)
        {
            if (!_hasValue)
                return this;

            factor = Math.Max(-1, Math.Min(1, factor));
            int Channel(byte c) => (int)Math.Round(factor >= 0 ? c + (255 - c) * factor : c * (1 + factor), MidpointRounding.AwayFromZero);
            return FromArgb(A, Channel(R), Channel(G), Channel(B));
        }

        public bool Equals(UIColor other) => _hasValue == other._hasValue && _argb == other._argb && Name == other.Name;
        public override bool Equals(object obj) => obj is UIColor other && Equals(other);
        public override int GetHashCode() => Name?.GetHashCode() ?? (_hasValue ? _argb : 0);
        public static bool operator ==(UIColor left, UIColor right) => left.Equals(right);
        public static bool operator !=(UIColor left, UIColor right) => !left.Equals(right);

        /// <summary>
        /// Gives the text FromString reads back: the name, "#RRGGBB" when opaque, else
        /// "#AARRGGBB"; Default gives an empty string.
        /// </summary>
        public override string ToString()
        {
            if (Name != null)
                return Name;
            if (!_hasValue)
                return string.Empty;
            return A == 255 ? ToHexRgb() : "#" + _argb.ToString("X8", CultureInfo.InvariantCulture);
        }
    }
}

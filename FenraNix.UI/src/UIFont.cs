/*
 * A font request whose unset parts (null name, size 0, weight 0) keep the control's own font.
 * Equality and IsDefault compare all four parts, so a font counts as default only when every part
 * is unset.
 */
using System;
using System.Globalization;

namespace FenraNix.UI
{
    /// <summary>
    /// A font request; unset parts (no name, size 0, default weight) keep the control's own font.
    /// </summary>
    public readonly struct UIFont : IEquatable<UIFont>
    {
        public static readonly UIFont Default = default;
        /// <summary>
        /// Only the weight is set here, so the control keeps its own name and size.
        /// </summary>
        public static readonly UIFont Bold = new UIFont(null, 0, UIFontWeight.Bold);

        public string Name { get; }
        public double FontSize { get; }
        public UIFontWeight Weight { get; }
        public bool? IsItalic { get; }

        /// <summary>
        /// The default weight is 0, not Normal, so a font that asks for Normal weight is not
        /// default.
        /// </summary>
        public bool IsDefault => Equals(Default);

        public UIFont(string name, double fontSize, UIFontWeight weight, bool? isItalic = null)
        {
            Name = name;
            FontSize = fontSize;
            Weight = weight;
            IsItalic = isItalic;
        }

        public UIFont With(UIFontWeight weight) => new UIFont(Name, FontSize, weight, IsItalic);

        public bool Equals(UIFont other) => Name == other.Name && FontSize.Equals(other.FontSize) && Weight == other.Weight && IsItalic == other.IsItalic;
        public override bool Equals(object obj) => obj is UIFont other && Equals(other);
        public static bool operator ==(UIFont left, UIFont right) => left.Equals(right);
        public static bool operator !=(UIFont left, UIFont right) => !left.Equals(right);
        public override int GetHashCode() => ((Name?.GetHashCode() ?? 0) * 397) ^ FontSize.GetHashCode() ^ ((int)Weight << 2) ^ (IsItalic?.GetHashCode() ?? 0);

        public override string ToString()
        {
            // Unset parts become empty strings and Trim removes the spaces at the ends, so
            // UIFont.Bold prints "Bold" and new UIFont("Arial", 12, UIFontWeight.Bold) prints
            // "Arial 12 Bold".
            return IsDefault ? "Default" : string.Join(" ", Name ?? "", FontSize > 0 ? FontSize.ToString(CultureInfo.InvariantCulture) : "", Weight == 0 ? "" : Weight.ToString(), IsItalic == true ? "Italic" : "").Trim();
        }
    }

    /// <summary>
    /// No member has the value 0, so the default weight 0 means "unset" and is left out by
    /// ToString.
    /// </summary>
    public enum UIFontWeight
    {
        Normal = 400,
        Medium = 500,
        Bold = 700
    }
}

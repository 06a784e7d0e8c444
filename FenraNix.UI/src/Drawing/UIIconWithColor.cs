/*
 * Pairs an icon object with a UIColor as an immutable value whose equality, hash code and ==/!=
 * all depend on both parts.
 */
using System;
using FenraNix.Utils;

namespace FenraNix.UI.Drawing
{
    public class UIIconWithColor
    {
        public object Icon { get; }
        public UIColor Color { get; }

        public UIIconWithColor(object icon, UIColor color)
        {
            Guard.ArgumentNotNull(icon, nameof(icon));

            this.Icon = icon;
            this.Color = color;
        }

        private bool Equals(UIIconWithColor other)
        {
            // The static object.Equals compares the icons through the icon's own Equals override.
            return Equals(Icon, other.Icon) && Color.Equals(other.Color);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so a subclass instance never equals a base
            // instance, even with the same icon and color.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((UIIconWithColor) obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply by 397 wrap on overflow instead of throwing.
            unchecked
            {
                return ((Icon != null ? Icon.GetHashCode() : 0) * 397) ^ Color.GetHashCode();
            }
        }

        public static bool operator ==(UIIconWithColor left, UIIconWithColor right)
        {
            // The static object.Equals is true when both sides are null and false when only one
            // is; otherwise it calls the Equals(object) override.
            return Equals(left, right);
        }

        public static bool operator !=(UIIconWithColor left, UIIconWithColor right)
        {
            return !Equals(left, right);
        }
    }
}

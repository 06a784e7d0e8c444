/*
 * Holds one color as four bytes, alpha, red, green and blue, with saturating arithmetic, equality,
 * access to its color part as an Rgb and implicit conversion to and from System.Drawing.Color.
 * Values built from int or float arithmetic go through the clamping constructor, so channels
 * saturate instead of wrapping around. Alpha takes part in equality and in the operators but not
 * in the Rgb methods.
 */
using System;

namespace FenraNix.Drawing
{
    public struct Argb
    {
        #region Fields

        /// <summary>
        /// The fields are declared blue first, so with the default sequential struct layout the
        /// bytes lie in memory as blue, green, red, alpha.
        /// </summary>
        private byte _blue;
        private byte _green;
        private byte _red;
        private byte _alpha;

        #endregion

        #region Properties

        public byte Alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }
        public byte Red
        {
            get { return _red; }
            set { _red = value; }
        }
        public byte Green
        {
            get { return _green; }
            set { _green = value; }
        }
        public byte Blue
        {
            get { return _blue; }
            set { _blue = value; }
        }

        #endregion

        #region Constructors

        public Argb(byte alpha, byte red, byte green, byte blue)
        {
            _alpha = alpha;
            _red = red;
            _green = green;
            _blue = blue;
        }
        /// <summary>
        /// Clamps each value to 0..255 before the cast instead of letting it wrap, so 300 becomes
        /// 255 and -20 becomes 0; the arithmetic operators rely on this.
        /// </summary>
        public Argb(int alpha, int red, int green, int blue)
        {
            _alpha = (byte)(alpha > byte.MaxValue ? byte.MaxValue : (alpha < byte.MinValue ? byte.MinValue : alpha));
            _red = (byte)(red > byte.MaxValue ? byte.MaxValue : (red < byte.MinValue ? byte.MinValue : red));
            _green = (byte)(green > byte.MaxValue ? byte.MaxValue : (green < byte.MinValue ? byte.MinValue : green));
            _blue = (byte)(blue > byte.MaxValue ? byte.MaxValue : (blue < byte.MinValue ? byte.MinValue : blue));
        }

        #endregion

        #region ToRgb

        /// <summary>
        /// Drops alpha; the result holds only the three color channels.
        /// </summary>
        public Rgb GetRgb()
        {
            return new Rgb(Red, Green, Blue);
        }

        /// <summary>
        /// Replaces the color channels and leaves Alpha as it was; the ref overload gives the same
        /// result but takes the argument by reference.
        /// </summary>
        public void SetRgb(Rgb rgb)
        {
            Red = rgb.Red;
            Green = rgb.Green;
            Blue = rgb.Blue;
        }
        public void SetRgb(ref Rgb rgb)
        {
            Red = rgb.Red;
            Green = rgb.Green;
            Blue = rgb.Blue;
        }
        /// <summary>
        /// Clamps like the int constructor, so SetRgb(260, 10, -3) stores 255, 10 and 0.
        /// </summary>
        public void SetRgb(int red, int green, int blue)
        {
            Red = (byte)(red > byte.MaxValue ? byte.MaxValue : (red < byte.MinValue ? byte.MinValue : red));
            Green = (byte)(green > byte.MaxValue ? byte.MaxValue : (green < byte.MinValue ? byte.MinValue : green));
            Blue = (byte)(blue > byte.MaxValue ? byte.MaxValue : (blue < byte.MinValue ? byte.MinValue : blue));
        }

        /// <summary>
        /// Compares only red, green and blue, so two values that differ just in alpha count as
        /// equal here, unlike with == and Equals.
        /// </summary>
        public bool RgbEquals(Rgb rgb)
        {
            return Red == rgb.Red && Green == rgb.Green && Blue == rgb.Blue;
        }
        public bool RgbEquals(ref Rgb rgb)
        {
            return Red == rgb.Red && Green == rgb.Green && Blue == rgb.Blue;
        }

        #endregion

        #region ToString, Equals, Operators

        public override string ToString()
        {
            return $"argb({Alpha}, {Red}, {Green}, {Blue})";
        }

        public override int GetHashCode()
        {
            return (Alpha >> 24) + (Red >> 16 ) + (Green >> 8) + Blue;
        }
        /// <summary>
        /// Any object that is not a boxed Argb, null included, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Argb))
                return false;

            var other = (Argb)obj;
            return other.Alpha == Alpha && other.Red == Red && other.Green == Green && other.Blue == Blue;
        }

        /// <summary>
        /// Sums each channel in int and lets the constructor saturate, so alpha 200 plus 100 gives
        /// 255 rather than wrapping to 44.
        /// </summary>
        public static Argb operator +(Argb left, Argb right)
        {
            return new Argb(left.Alpha + right.Alpha, left.Red + right.Red, left.Green + right.Green, left.Blue + right.Blue);
        }
        /// <summary>
        /// Negative differences clamp to 0, so 10 minus 30 in a channel gives 0.
        /// </summary>
        public static Argb operator -(Argb left, Argb right)
        {
            return new Argb(left.Alpha - right.Alpha, left.Red - right.Red, left.Green - right.Green, left.Blue - right.Blue);
        }
        /// <summary>
        /// Each product is truncated toward zero by the int cast before clamping: 3 * 0.5 = 1.5
        /// gives 1, and 200 * 2 = 400 gives 255.
        /// </summary>
        public static Argb operator *(Argb left, float scale)
        {
            return new Argb((int)(left.Alpha * scale), (int)(left.Red * scale), (int)(left.Green * scale), (int)(left.Blue * scale));
        }
        public static Argb operator /(Argb left, float scale)
        {
            return new Argb((int)(left.Alpha / scale), (int)(left.Red / scale), (int)(left.Green / scale), (int)(left.Blue / scale));
        }
        public static bool operator ==(Argb left, Argb right)
        {
            return left.Alpha == right.Alpha && left.Red == right.Red && left.Green == right.Green && left.Blue == right.Blue;
        }
        public static bool operator !=(Argb left, Argb right)
        {
            return left.Alpha != right.Alpha || left.Red != right.Red || left.Green != right.Green || left.Blue != right.Blue;
        }

        #endregion

        #region Convert

        /// <summary>
        /// Both conversions carry alpha across, so a round trip through Color keeps all four
        /// channels.
        /// </summary>
        public static implicit operator Argb(System.Drawing.Color color)
        {
            return new Argb(color.A, color.R, color.G, color.B);
        }
        public static implicit operator System.Drawing.Color(Argb argb)
        {
            return System.Drawing.Color.FromArgb(argb.Alpha, argb.Red, argb.Green, argb.Blue);
        }

        #endregion
    }
}

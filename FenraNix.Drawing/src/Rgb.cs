/*
 * Holds one color as three bytes and offers gray and luma readings, channel access by index,
 * conversion to and from a YCbCr form packed into the same three channels, saturating arithmetic,
 * ordering by gray level and implicit conversion to and from System.Drawing.Color. Methods named
 * To... return a new value and leave this one unchanged, while SetTo... methods change this value
 * in place. The numeric constructors clamp to 0..255, so arithmetic saturates instead of wrapping.
 */
using System;

namespace FenraNix.Drawing
{
    public struct Rgb : IComparable<Rgb>
    {
        #region Fields

        private byte _blue;
        private byte _green;
        private byte _red;

        #endregion

        #region Properties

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

        /// <summary>
        /// Integer mean of the channels, truncated: (10, 11, 12) gives 33 / 3 = 11 and (1, 1, 2)
        /// gives 4 / 3 = 1. CompareTo orders colors by this value.
        /// </summary>
        public byte Gray => (byte)((Blue + Green + Red) / 3);
        /// <summary>
        /// Channel sum, from 0 for black up to 765 for white.
        /// </summary>
        public int Full => Blue + Green + Red;
        /// <summary>
        /// Weighted luma; the weights add up to 1.0, so the result stays within 0..255, and the
        /// cast truncates any fraction.
        /// </summary>
        public byte Y => (byte)(0.299 * Red + 0.587 * Green + 0.114 * Blue);

        public bool IsWhite => _red == 255 && _green == 255 && _blue == 255;
        public bool IsBlack => _red == 0 && _green == 0 && _blue == 0;
        public bool HasRed => _red > 0;
        public bool HasGreen => _green > 0;
        public bool HasBlue => _blue > 0;
        /// <summary>
        /// Counts channels above zero: 3 when all three are set, 0 only for black.
        /// </summary>
        public int ColorCount
        {
            get
            {
                int result = 0;
                if (HasRed)
                    result++;
                if (HasGreen)
                    result++;
                if (HasBlue)
                    result++;

                return result;
            }
        }

        /// <summary>
        /// Index 0 is red, 1 green and 2 blue; any other index throws IndexOutOfRangeException on
        /// both get and set.
        /// </summary>
        public byte this[int colorIndex]
        {
            get
            {
                switch (colorIndex)
                {
                    case 0: return Red;
                    case 1: return Green;
                    case 2: return Blue;

                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (colorIndex)
                {
                    case 0:
                        Red = value;
                        return;
                    case 1:
                        Green = value;
                        return;
                    case 2:
                        Blue = value;
                        return;

                    default:
                        throw new IndexOutOfRangeException();
                }
            }
        }

        #endregion

        #region Constructors

        public Rgb(byte red, byte green, byte blue)
        {
            _red = red;
            _green = green;
            _blue = blue;
        }
        /// <summary>
        /// Clamps before casting so out-of-range input saturates: (300, -5, 128) stores 255, 0 and
        /// 128.
        /// </summary>
        public Rgb(int red, int green, int blue)
        {
            _red = (byte)(red > byte.MaxValue ? byte.MaxValue : (red < byte.MinValue ? byte.MinValue : red));
            _green = (byte)(green > byte.MaxValue ? byte.MaxValue : (green < byte.MinValue ? byte.MinValue : green));
            _blue = (byte)(blue > byte.MaxValue ? byte.MaxValue : (blue < byte.MinValue ? byte.MinValue : blue));
        }
        /// <summary>
        /// The float and double overloads clamp the same way and then truncate toward zero, so 12.9
        /// becomes 12 and 255.7 becomes 255.
        /// </summary>
        public Rgb(float red, float green, float blue)
        {
            _red = (byte)(red > byte.MaxValue ? byte.MaxValue : (red < byte.MinValue ? byte.MinValue : red));
            _green = (byte)(green > byte.MaxValue ? byte.MaxValue : (green < byte.MinValue ? byte.MinValue : green));
            _blue = (byte)(blue > byte.MaxValue ? byte.MaxValue : (blue < byte.MinValue ? byte.MinValue : blue));
        }
        public Rgb(double red, double green, double blue)
        {
            _red = (byte)(red > byte.MaxValue ? byte.MaxValue : (red < byte.MinValue ? byte.MinValue : red));
            _green = (byte)(green > byte.MaxValue ? byte.MaxValue : (green < byte.MinValue ? byte.MinValue : green));
            _blue = (byte)(blue > byte.MaxValue ? byte.MaxValue : (blue < byte.MinValue ? byte.MinValue : blue));
        }

        #endregion

        #region ToColor

        public void SetToBlack()
        {
            Red = 0;
            Green = 0;
            Blue = 0;
        }
        public void SetToWhite()
        {
            Red = 255;
            Green = 255;
            Blue = 255;
        }

        /// <summary>
        /// The (byte) casts make every argument a byte so the byte overload is chosen; a mix of
        /// byte values and int literals would match two overloads equally.
        /// </summary>
        public Rgb ToRed()
        {
            return new Rgb(Red, (byte)0, (byte)0);
        }
        public void SetToRed()
        {
            Green = 0;
            Blue = 0;
        }
        public Rgb ToGreen()
        {
            return new Rgb((byte)0, Green, (byte)0);
        }
        public void SetToGreen()
        {
            Red = 0;
            Blue = 0;
        }
        public Rgb ToBlue()
        {
            return new Rgb((byte)0, (byte)0, Blue);
        }
        public void SetToBlue()
        {
            Red = 0;
            Green = 0;
        }

        public Rgb ToGray()
        {
            var p = Gray;
            return new Rgb(p, p, p);
        }
        public void SetToGray()
        {
            var p = Gray;
            Red = p;
            Green = p;
            Blue = p;
        }
        /// <summary>
        /// Each channel becomes 255 minus itself, so (0, 100, 255) becomes (255, 155, 0); applying
        /// it twice restores the color.
        /// </summary>
        public Rgb ToNegative()
        {
            return new Rgb((byte)(255 - Red), (byte)(255 - Green), (byte)(255 - Blue));
        }
        public void SetToNegative()
        {
            Red = (byte)(255 - Red);
            Green = (byte)(255 - Green);
            Blue = (byte)(255 - Blue);
        }

        public Rgb ToY()
        {
            var p = (byte)(0.299 * Red + 0.587 * Green + 0.114 * Blue);
            return new Rgb(p, p, p);
        }
        public void SetToY()
        {
            var p = (byte)(0.299 * Red + 0.587 * Green + 0.114 * Blue);
            Red = p;
            Green = p;
            Blue = p;
        }
        /// <summary>
        /// The chroma weights give 128 plus or minus at most 127.5, so the value stays within
        /// 0..255 before the byte cast; the same holds for Cr.
        /// </summary>
        public Rgb ToCb()
        {
            var p = (byte)(128d - 0.169 * Red - 0.331 * Green + 0.5 * Blue);
            return new Rgb(p, p, p);
        }
        public void SetToCb()
        {
            var p = (byte)(128d - 0.169 * Red - 0.331 * Green + 0.5 * Blue);
            Red = p;
            Green = p;
            Blue = p;
        }
        public Rgb ToCr()
        {
            var p = (byte)(128d + 0.5 * Red - 0.419 * Green - 0.081 * Blue);
            return new Rgb(p, p, p);
        }
        public void SetToCr()
        {
            var p = (byte)(128d + 0.5 * Red - 0.419 * Green - 0.081 * Blue);
            Red = p;
            Green = p;
            Blue = p;
        }

        /// <summary>
        /// Stores Y in Red, Cb in Green and Cr in Blue, the layout FromYCbCr expects; black becomes
        /// (0, 128, 128).
        /// </summary>
        public Rgb ToYCbCr()
        {
            var y = (byte)(0.299 * Red + 0.587 * Green + 0.114 * Blue);
            var cb = (byte)(128d - 0.169 * Red - 0.331 * Green + 0.5 * Blue);
            var cr = (byte)(128d + 0.5 * Red - 0.419 * Green - 0.081 * Blue);
            return new Rgb(y, cb, cr);
        }
        public void SetToYCbCr()
        {
            var y = (byte)(0.299 * Red + 0.587 * Green + 0.114 * Blue);
            var cb = (byte)(128d - 0.169 * Red - 0.331 * Green + 0.5 * Blue);
            var cr = (byte)(128d + 0.5 * Red - 0.419 * Green - 0.081 * Blue);
            // All three values are computed before any channel is overwritten, because each
            // formula reads Red, Green and Blue.
            Red = y;
            Green = cb;
            Blue = cr;
        }
        /// <summary>
        /// Reads Y from Red, Cb from Green and Cr from Blue and computes doubles that the clamping
        /// double constructor saturates; (0, 128, 128) gives back black.
        /// </summary>
        public Rgb FromYCbCr()
        {
            var red = Red + 1.4 * (Blue - 128);
            var green = Red - 0.343 * (Green - 128) - 0.711 * (Blue - 128);
            var blue = Red + 1.765 * (Green - 128);
            return new Rgb(red, green, blue);
        }
        public void SetToFromYCbCr()
        {
            // Taking the full result first keeps the inputs intact while channels are reassigned,
            // for the same reason as in SetToYCbCr.
            var rgb = FromYCbCr();
            Red = rgb.Red;
            Green = rgb.Green;
            Blue = rgb.Blue;
        }

        #endregion

        #region ToString, Equals, Operators

        public override string ToString()
        {
            return $"rgb({Red}, {Green}, {Blue})";
        }

        public override int GetHashCode()
        {
            return (Red >> 16) + (Green >> 8) + Blue;
        }
        public override bool Equals(object obj)
        {
            if (!(obj is Rgb))
                return false;

            var other = (Rgb)obj;
            return other.Red == Red && other.Green == Green && other.Blue == Blue;
        }

        /// <summary>
        /// Orders by Gray alone, so different colors with equal gray, such as (30, 0, 0) and (0, 0,
        /// 30), compare as 0 even though == is false.
        /// </summary>
        public int CompareTo(Rgb other)
        {
            return Gray.CompareTo(other.Gray);
        }

        /// <summary>
        /// Sums in int and saturates through the constructor: 200 + 100 in a channel gives 255; the
        /// minus operator stops at 0.
        /// </summary>
        public static Rgb operator +(Rgb left, Rgb right)
        {
            return new Rgb(left.Red + right.Red, left.Green + right.Green, left.Blue + right.Blue);
        }
        public static Rgb operator -(Rgb left, Rgb right)
        {
            return new Rgb(left.Red - right.Red, left.Green - right.Green, left.Blue - right.Blue);
        }
        /// <summary>
        /// Adds the same amount to all three channels; a negative amount darkens and stops at 0.
        /// </summary>
        public static Rgb operator +(Rgb left, int vector)
        {
            return new Rgb(left.Red + vector, left.Green + vector, left.Blue + vector);
        }
        public static Rgb operator -(Rgb left, int vector)
        {
            return new Rgb(left.Red - vector, left.Green - vector, left.Blue - vector);
        }
        /// <summary>
        /// Truncates each product before clamping, so 3 * 0.5 gives 1 and 200 * 2 gives 255.
        /// </summary>
        public static Rgb operator *(Rgb left, float scale)
        {
            return new Rgb((int)(left.Red * scale), (int)(left.Green * scale), (int)(left.Blue * scale));
        }
        public static Rgb operator /(Rgb left, float scale)
        {
            return new Rgb((int)(left.Red / scale), (int)(left.Green / scale), (int)(left.Blue / scale));
        }
        public static bool operator ==(Rgb left, Rgb right)
        {
            return left.Red == right.Red && left.Green == right.Green && left.Blue == right.Blue;
        }
        public static bool operator !=(Rgb left, Rgb right)
        {
            return left.Red != right.Red || left.Green != right.Green || left.Blue != right.Blue;
        }

        #endregion

        #region Convert

        public static implicit operator Rgb(System.Drawing.Color color)
        {
            return new Rgb(color.R, color.G, color.B);
        }
        /// <summary>
        /// Color.FromArgb with three arguments gives a fully opaque color, and the conversion the
        /// other way drops the color's alpha.
        /// </summary>
        public static implicit operator System.Drawing.Color(Rgb rgb)
        {
            return System.Drawing.Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
        }

        #endregion
    }
}

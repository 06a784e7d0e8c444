/*
 * Static color utilities for WinForms drawing. They parse a color from text, scale or blend RGB
 * channels, shift brightness toward black or white, compute luminance and pick a readable text
 * color for a background. The methods share no state and can be called in any order.
 */
using System;
using System.Drawing;

namespace FenraNix.UI.WinForms.Drawing
{
    internal static class ColorHelper
    {
        /// <summary>
        /// Accepts one integer holding 0xRRGGBB ("16711680" gives 255,0,0 with alpha 255) or three
        /// byte values split by semicolons ("255;128;0"). Any other text goes to Color.FromName
        /// untrimmed, including two or four parts or a value that fails to parse. Null or blank
        /// text gives Color.Empty.
        /// </summary>
        public static Color FromRgbString(string color)
        {
            if (string.IsNullOrWhiteSpace(color))
                return Color.Empty;

            var split = color.Split(';');
            if (split.Length == 1)
            {
                if (int.TryParse(split[0].Trim(), out int intColor))
                    return Color.FromArgb(
                        (byte)((intColor >> 16) & 0xff),
                        (byte)((intColor >> 8) & 0xff),
                        (byte)(intColor & 0xff));
            }
            else if (split.Length == 3 && byte.TryParse(split[0].Trim(), out var r) && byte.TryParse(split[1].Trim(), out var g) && byte.TryParse(split[2].Trim(), out var b))
                return Color.FromArgb(r, g, b);

            return Color.FromName(color);
        }

        public static Color Darker(this Color color)
            => ChangeLightness(color, 0.95f);
        public static Color Lighter(this Color color)
            => ChangeLightness(color, 1.05f);
        /// <summary>
        /// Multiplies each channel by coef, clamps it to 0..255 and truncates it to a byte, so 250
        /// * 1.05 = 262.5 becomes 255. Alpha is always set to 255, whatever the input's alpha;
        /// Darker and Lighter pass 0.95 and 1.05.
        /// </summary>
        public static Color ChangeLightness(this Color color, float coef)
            => Color.FromArgb(255,
                (byte)Math.Max(0, Math.Min(color.R * coef, 255)),
                (byte)Math.Max(0, Math.Min(color.G * coef, 255)),
                (byte)Math.Max(0, Math.Min(color.B * coef, 255)));
        /// <summary>
        /// An amount of 0 keeps the start channels and 1 gives the target's; 0.5 from 0 to 200
        /// gives 100. The three-value FromArgb makes the result opaque.
        /// </summary>
        public static Color Lerp(this Color color, Color to, float amount)
            => Color.FromArgb(
                (byte)(color.R + (to.R - color.R) * amount),
                (byte)(color.G + (to.G - color.G) * amount),
                (byte)(color.B + (to.B - color.B) * amount));

        /// <summary>
        /// A negative shift scales channels toward black: -0.48 multiplies by 0.52, so 200 becomes
        /// 104. A non-negative shift moves them toward 255: 0.8 turns 100 into 155 * 0.8 + 100 =
        /// 224. Alpha is kept and channels are truncated to int.
        /// </summary>
        public static Color ChangeBrightness(Color color, double shiftPercent)
        {
            double r = color.R, g = color.G, b = color.B;

            if (shiftPercent < 0)
            {
                shiftPercent = 1 + shiftPercent;
                r *= shiftPercent;
                g *= shiftPercent;
                b *= shiftPercent;
            }
            else
            {
                r = (255 - r) * shiftPercent + r;
                g = (255 - g) * shiftPercent + g;
                b = (255 - b) * shiftPercent + b;
            }

            return Color.FromArgb(color.A, (int)r, (int)g, (int)b);
        }

        /// <summary>
        /// Linearises each sRGB channel, with 0.03928 splitting the linear and power segments, then
        /// weights them 0.2126, 0.7152 and 0.0722; black gives 0 and white 1.
        /// </summary>
        public static double GetLuminance(Color color)
        {
            var c1 = color.R / 255.0; c1 = c1 <= 0.03928 ? c1 / 12.92 : Math.Pow((c1 + 0.055) / 1.055, 2.4);
            var c2 = color.G / 255.0; c2 = c2 <= 0.03928 ? c2 / 12.92 : Math.Pow((c2 + 0.055) / 1.055, 2.4);
            var c3 = color.B / 255.0; c3 = c3 <= 0.03928 ? c3 / 12.92 : Math.Pow((c3 + 0.055) / 1.055, 2.4);
            return 0.2126 * c1 + 0.7152 * c2 + 0.0722 * c3;
        }

        /// <summary>
        /// Weights the channels 0.299, 0.587 and 0.114 into a 0..255 brightness and picks black
        /// above 186, white otherwise; yellow (255,255,0) gives 225.9, so black.
        /// </summary>
        public static Color GetFontColor(Color backgroundColor, Color black, Color white)
        {
            double avg = backgroundColor.R * 0.299 + backgroundColor.G * 0.587 + backgroundColor.B * 0.114;
            return avg > 186 ? black : white;
        }
    }
}

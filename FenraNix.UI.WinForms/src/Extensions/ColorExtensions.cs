/*
 * Exposes ColorHelper.ChangeBrightness as an extension method on Color with the same arguments.
 */
using System.Drawing;
using FenraNix.UI.WinForms.Drawing;

namespace FenraNix.UI.WinForms.Extensions
{
    internal static class ColorExtensions
    {
        public static Color ChangeBrightness(this Color color, double shiftPercent) => ColorHelper.ChangeBrightness(color, shiftPercent);
    }
}

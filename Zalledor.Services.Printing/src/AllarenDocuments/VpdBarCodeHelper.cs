/*
 * Encodes bar code settings as a pipe-separated kind string, such as "Code128|V|40x15|Text", and
 * parses that string back. ToKind takes whole millimetres. FromKind returns sizes in tenths of a
 * millimetre, raised to minimums, and falls back to defaults for missing parts.
 */
using System;

namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary/>
	public static class VpdBarCodeHelper
	{
		/// <summary/>
		public static string ToKind(string symbology, bool isVerticalOrientation, int widthInMillimeters, int heightInMillimeters, bool showText)
			=> $"{symbology ?? "Auto"}|{(isVerticalOrientation ? "V" : "H")}|{widthInMillimeters}x{heightInMillimeters}|{(showText ? "Text" : "NoText")}";

		/// <summary/>
		public static (string Symbology, bool IsVerticalOrientation, int WidthInTenthsOfMillimeter, int HeightInTenthsOfMillimeter, bool ShowText)
			FromKind(string barCodeKind, bool horizontalOnly = false)
		{
			var barCodeKindInfo = barCodeKind?.Split('|');
			var symbology = barCodeKindInfo?.Length > 0 ? barCodeKindInfo[0] : default;
			// Vertical only when the second part is "V" (case ignored) and horizontalOnly is
			// false.
			var isVerticalOrientation = string.Equals(barCodeKindInfo?.Length > 1 ? barCodeKindInfo[1] : default, "V", StringComparison.OrdinalIgnoreCase) && !horizontalOnly;
			// The size part must split into exactly two pieces around 'x'; otherwise both
			// dimensions stay null and fall back to the defaults below.
			var sizeInMillimeters = barCodeKindInfo?.Length > 2 ? barCodeKindInfo[2]?.Split('x') : default;
			var widthInMillimeters = sizeInMillimeters?.Length == 2 ? sizeInMillimeters[0].TryParseDefault<int?>() : default;
			var heightInMillimeters = sizeInMillimeters?.Length == 2 ? sizeInMillimeters[1].TryParseDefault<int?>() : default;
			var minimalValueForWidth = 10;
			var minimalValueForHeight = 6;
			// Zero, negative or missing values use the defaults 30 and 6. The result is at least
			// 10 by 6 mm, times 10: "5x20" gives 100 and 200 tenths, and no size gives 300 and 60.
			var width = Math.Max(minimalValueForWidth, widthInMillimeters > 0 ? widthInMillimeters ?? 0 : 30) * 10;
			var height = Math.Max(minimalValueForHeight, heightInMillimeters > 0 ? heightInMillimeters ?? 0 : 6) * 10;
			// ToKind writes "Text" or "NoText". Only a fourth part equal to "text" (case ignored)
			// turns text on.
			var showText = barCodeKindInfo?.Length > 3 && string.Equals(barCodeKindInfo[3], "text", StringComparison.OrdinalIgnoreCase);

			return (symbology, isVerticalOrientation, width, height, showText);
		}
	}
}

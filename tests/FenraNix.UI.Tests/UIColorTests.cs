/*
 * Tests UIColor parsing, formatting and brightness. FromString reads hex in #RRGGBB, #RGB and
 * #AARRGGBB form, palette names after @ and plain color names, and ToString writes text that
 * FromString reads back.
 */
using System;
using FenraNix.UI;
using Xunit;

namespace FenraNix.UI.Tests
{
    public class UIColorTests
    {
        [Theory]
        [InlineData("#336699", 255, 0x33, 0x66, 0x99)]
        [InlineData("#369", 255, 0x33, 0x66, 0x99)]
        [InlineData("#80336699", 0x80, 0x33, 0x66, 0x99)]
        public void FromString_ReadsHexForms(string text, int a, int r, int g, int b)
        {
            // In the short form each digit is doubled, so #369 reads as #336699, and a missing
            // alpha means opaque.
            Assert.Equal(UIColor.FromArgb(a, r, g, b), UIColor.FromString(text));
        }

        [Fact]
        public void FromString_ReadsNamesAndRoundTripsToString()
        {
            Assert.True(UIColor.FromString("").IsDefault);
            Assert.Equal(UIColors.Primary, UIColor.FromString("@primary"));
            Assert.Equal(UIColors.Green, UIColor.FromString("green"));
            // Two hex digits fit none of the forms.
            Assert.Throws<FormatException>(() => UIColor.FromString("#12"));

            foreach (var color in new[] { UIColor.FromRgb(1, 2, 3), UIColor.FromArgb(16, 1, 2, 3), UIColors.Danger })
                Assert.Equal(color, UIColor.FromString(color.ToString()));
        }

        [Fact]
        public void Default_DiffersFromOpaqueBlackAndTransparent()
        {
            // Default is a value of its own: neither transparent black (ARGB 0) nor opaque black.
            Assert.NotEqual(UIColor.Default, UIColor.FromArgb(0));
            Assert.NotEqual(UIColor.Default, UIColor.FromRgb(0, 0, 0));
            Assert.False(UIColor.FromArgb(0).IsDefault);
        }

        [Fact]
        public void Brightness_MovesTowardsWhiteOrBlackKeepingAlpha()
        {
            var color = UIColor.FromArgb(200, 100, 50, 0);

            // A positive amount moves each channel that fraction of the way to 255, rounding up,
            // and keeps alpha: 100 + 0.5·155 = 177.5 gives 178, and 0 + 127.5 gives 128.
            Assert.Equal(UIColor.FromArgb(200, 178, 153, 128), color.Brightness(0.5));
            // A negative amount scales toward 0: 100·0.5 = 50 and 50·0.5 = 25.
            Assert.Equal(UIColor.FromArgb(200, 50, 25, 0), color.Brightness(-0.5));
            Assert.Equal(UIColor.FromArgb(200, 255, 255, 255), color.Brightness(3));
            Assert.Equal(UIColors.Warning, UIColors.Warning.Brightness(0.8));
            Assert.True(UIColor.Default.Brightness(-0.48).IsDefault);
        }

        [Fact]
        public void ToHexRgb_DropsAlpha()
        {
            Assert.Equal("#0A0B0C", UIColor.FromArgb(1, 10, 11, 12).ToHexRgb());
        }
    }
}

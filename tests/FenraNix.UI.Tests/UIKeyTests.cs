/*
 * Tests UIKey flag arithmetic and the text form that ToCode writes and Parse reads.
 */
using FenraNix.UI;
using Xunit;

namespace FenraNix.UI.Tests
{
    public class UIKeyTests
    {
        [Fact]
        public void Combinations_SplitIntoKeyCodeAndModifiers()
        {
            Assert.Equal(UIKey.Control | UIKey.F, UIKey.ControlF);
            // KeyCode masks out the modifiers, and Modifiers masks out the key.
            Assert.Equal(UIKey.D, (UIKey.Alt | UIKey.D) & UIKey.KeyCode);
            Assert.Equal(UIKey.Alt | UIKey.Shift, (UIKey.Alt | UIKey.Shift | UIKey.F5) & UIKey.Modifiers);
        }

        [Theory]
        [InlineData(UIKey.Escape)]
        [InlineData(UIKey.Control | UIKey.A)]
        [InlineData(UIKey.Control | UIKey.Shift | UIKey.Alt | UIKey.F12)]
        [InlineData(UIKey.Control | UIKey.Oemtilde)]
        public void Code_RoundTrips(UIKey key)
        {
            Assert.Equal(key, UIKeyHelper.Parse(UIKeyHelper.ToCode(key)));
        }

        [Fact]
        public void Code_WritesModifiersFirst()
        {
            // Modifiers come first, whatever order they have in the flags.
            Assert.Equal("Control+Shift+F", UIKeyHelper.ToCode(UIKey.Shift | UIKey.F | UIKey.Control));
            // Parsing ignores case and the spaces around plus signs.
            Assert.Equal(UIKey.ControlF, UIKeyHelper.Parse("control + f"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("Nope")]
        [InlineData("Control")]
        [InlineData("F+Control")]
        [InlineData("65")]
        public void Parse_RejectsTextNamingNoKey(string code)
        {
            // A modifier alone, a modifier after the key, a bare number, null and empty text all
            // give null.
            Assert.Null(UIKeyHelper.Parse(code));
        }
    }
}

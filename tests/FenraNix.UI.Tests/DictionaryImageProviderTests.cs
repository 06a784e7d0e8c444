/*
 * Checks that DictionaryImageProvider looks images up by the lookup value's text, so 7 finds "7".
 * A later Register replaces an earlier one, and unknown or null keys give null.
 */
using FenraNix.UI.Drawing;
using Xunit;

namespace FenraNix.UI.Tests
{
    public class DictionaryImageProviderTests
    {
        [Fact]
        public void GetImage_LooksUpByTextAndLastRegistrationWins()
        {
            var provider = new DictionaryImageProvider();
            provider.Register("7", "old");
            provider.Register("7", "new");

            Assert.Equal("new", provider.GetImage(7));
            Assert.Null(provider.GetImage("8"));
            Assert.Null(provider.GetImage(null));
        }
    }
}

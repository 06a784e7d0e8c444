/*
 * Returns the first non-null image any wrapped provider gives for a value, asking providers in the
 * order they were passed.
 */
using System.Linq;
using FenraNix.UI.Drawing;

namespace FenraNix.Reports.Data
{
    public class MergeReportImageProvider : IImageProvider
    {
        private readonly IImageProvider[] _providers;

        public MergeReportImageProvider(params IImageProvider[] providers)
        {
            // Null entries are dropped once here, so GetImage does not have to check for them.
            _providers = providers.Where(x => x != null).ToArray();
        }

        public object GetImage(object value)
        {
            foreach (var provider in _providers)
            {
                var image = provider.GetImage(value);
                if (image != null)
                    return image;
            }

            // Null when no provider has an image for the value.
            return null;
        }
    }
}

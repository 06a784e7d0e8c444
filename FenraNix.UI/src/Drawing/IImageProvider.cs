using System.Collections.Generic;

namespace FenraNix.UI.Drawing
{
    /// <summary>
    /// Gives the image that stands for a value, or null.
    /// </summary>
    public interface IImageProvider
    {
        object GetImage(object value);
    }

    /// <summary>
    /// Images registered by name; a value is looked up by its text.
    /// </summary>
    public class DictionaryImageProvider : IImageProvider
    {
        private readonly Dictionary<string, object> _images = new Dictionary<string, object>();

        public void Register(string name, object image)
        {
            _images[name] = image;
        }

        public object GetImage(object value)
        {
            var name = value?.ToString();
            return name != null && _images.TryGetValue(name, out var image) ? image : null;
        }
    }
}

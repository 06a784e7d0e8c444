using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FenraNix.UI
{
    /// <summary>
    /// Base of the platform-neutral image descriptions the platforms turn into their images.
    /// </summary>
    public abstract class UIImageSource
    {
    }

    public class UIUrlImage : UIImageSource
    {
        public string Url { get; }

        public UIUrlImage(string url)
        {
            Url = url;
        }
    }

    /// <summary>
    /// SVG markup of an image, without the outer svg element.
    /// </summary>
    public class UISvgImage : UIImageSource
    {
        public string Content { get; }

        public UISvgImage(string content)
        {
            Content = content;
        }
    }

    /// <summary>
    /// An image named in a resource class: a static property of that class, or an embedded
    /// resource of its assembly.
    /// </summary>
    public class UIResourceImage : UIImageSource
    {
        public Type ResourceType { get; }
        public string ResourceName { get; }

        public UIResourceImage(Type resourceType, string resourceName)
        {
            ResourceType = resourceType;
            ResourceName = resourceName;
        }

        public object TryGetAsStaticResource()
        {
            var property = ResourceType.GetProperty(ResourceName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            return property?.GetValue(null);
        }
        public Stream TryGetAsEmbeddedResourceStream()
        {
            var assembly = ResourceType.Assembly;
            var name = ResourceType.Namespace + "." + ResourceName;
            var stream = assembly.GetManifestResourceStream(name);
            if (stream != null)
                return stream;

            name = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("." + ResourceName, StringComparison.Ordinal));
            return name == null ? null : assembly.GetManifestResourceStream(name);
        }
    }
}

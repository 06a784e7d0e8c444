using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;

namespace FenraNix.UI.WinForms
{
    /// <summary>
    /// Keeps images loaded from the web as weak references, so they can be garbage-collected and
    /// downloaded again later.
    /// </summary>
    internal static class WinFormsUrlImageCache
    {
        private static readonly Dictionary<string, WeakReference<Image>> s_images = new();

        public static Image GetImage(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;

            if (s_images.TryGetValue(url, out var weakReference) && weakReference.TryGetTarget(out var image))
                return image;

            // Decoded images from data URIs and files are not cached; only web results are stored.
            if (url.StartsWith("data:image/png;base64,", StringComparison.OrdinalIgnoreCase) ||
                url.StartsWith("data:image/jpg;base64,", StringComparison.OrdinalIgnoreCase))
            {
                // Both accepted prefixes have the same length, so one length strips either of
                // them.
                var dataStr = url.Substring("data:image/png;base64,".Length);
                try
                {
                    using var ms = new MemoryStream(Convert.FromBase64String(dataStr));
                    return (Bitmap)Image.FromStream(ms);
                }
                catch
                {
                    return null;
                }
            }
            else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ||
                     url.StartsWith(@"file:\\", StringComparison.OrdinalIgnoreCase)
                        ? File.Exists(url = url.Substring(7))
                        : (!url.Contains(':') && File.Exists(url)))
            {
                try
                {
                    return Image.FromFile(url);
                }
                catch
                {
                    return null;
                }
            }

            // Anything else is fetched over the network. Any failure, including a file that does
            // not exist, gives null.
            try
            {
                using var webResponse = WebRequest.Create(url).GetResponse();
                using var stream = webResponse.GetResponseStream();

                image = Image.FromStream(stream);
                s_images[url] = new WeakReference<Image>(image);

                return image;
            }
            catch { /**/ }

            return null;
        }
    }
}

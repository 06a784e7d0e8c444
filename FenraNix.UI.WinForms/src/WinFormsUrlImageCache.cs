/*
 * Loads images for URL strings: base64 png or jpg data URLs, local file paths, and otherwise any
 * address WebRequest can fetch. Only web-fetched images are remembered, as weak references keyed
 * by URL, so a cached image can be collected and is then fetched again. Data and file images are
 * decoded on every call, and every failure yields null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;

namespace FenraNix.UI.WinForms
{
    internal static class WinFormsUrlImageCache
    {
        private static readonly Dictionary<string, WeakReference<Image>> s_images = new();

        public static Image GetImage(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;

            // The cache only counts as a hit while the weak reference still points at a live
            // image.
            if (s_images.TryGetValue(url, out var weakReference) && weakReference.TryGetTarget(out var image))
                return image;

            if (url.StartsWith("data:image/png;base64,", StringComparison.OrdinalIgnoreCase) ||
                url.StartsWith("data:image/jpg;base64,", StringComparison.OrdinalIgnoreCase))
            {
                // Both prefixes have the same length, so cutting by the png prefix's length is
                // also correct for the jpg case.
                var dataStr = url.Substring("data:image/png;base64,".Length);
                try
                {
                    // The stream stays open, as the image reads from it for its whole lifetime.
                    var ms = new MemoryStream(Convert.FromBase64String(dataStr));
                    return (Bitmap)Image.FromStream(ms);
                }
                catch
                {
                    return null;
                }
            }
            else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ||
                     url.StartsWith(@"file:\\", StringComparison.OrdinalIgnoreCase)
                        ? File.Exists(url = StripFilePrefix(url))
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

            try
            {
                // The response and its stream are disposed once copied. The MemoryStream copy
                // stays open for the image.
                using var webResponse = WebRequest.Create(url).GetResponse();
                using var stream = webResponse.GetResponseStream();

                // The image reads from its stream for its whole lifetime, so keep an open copy.
                var ms = new MemoryStream();
                stream.CopyTo(ms);
                ms.Position = 0;
                image = Image.FromStream(ms);
                s_images[url] = new WeakReference<Image>(image);

                return image;
            }
            catch { /**/ }

            return null;
        }

        private static string StripFilePrefix(string url)
        {
            var path = url.Substring(7);
            return path.Length > 2 && path[0] == '/' && char.IsLetter(path[1]) && path[2] == ':'
                ? path.Substring(1)
                : path;
        }
    }
}

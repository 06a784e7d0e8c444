/*
 * Publishes embedded image resources as static files under wwwroot and returns their URLs. Each
 * resource is hashed and written once to wwwroot/embedded/<assembly name>/<hash><extension> in the
 * current directory. The path relative to wwwroot is cached per resource type and name, so later
 * calls skip the hashing and the disk access.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FenraNix.UI.BlazorForms.Utils
{
    internal class ResourceUrlProvider
    {
        #region Fields

        private static readonly ConcurrentDictionary<string, string> s_hostedImages = new ConcurrentDictionary<string, string>();

        private static readonly object s_fileLock = new object();

        #endregion

        #region Resources

        public static string GetUrl(UIResourceImage image)
        {
            var key = image.ResourceType.FullName + "-" + image.ResourceName;
            if (!s_hostedImages.TryGetValue(key, out var url))
            {
                var stream = image.TryGetAsEmbeddedResourceStream();
                // A missing resource yields null and is not cached, so each later call tries
                // again.
                if (stream == null)
                    return null;

                string md5;
                using (stream)
                    md5 = CalculateMd5(stream);

                var rootPath = Path.Combine(Environment.CurrentDirectory, "wwwroot");
                var assemblyPath = Path.Combine(rootPath, "embedded", image.ResourceType.Assembly.GetName().Name);
                Directory.CreateDirectory(assemblyPath);

                var extension = Path.GetExtension(image.ResourceName);
                var imagePath = Path.Combine(assemblyPath, md5 + extension);
                // Hashing consumed the first stream, so the file is copied from a fresh one. The
                // lock stops threads in this process from creating the same file at once.
                lock (s_fileLock)
                {
                    if (!File.Exists(imagePath))
                    {
                        using (stream = image.TryGetAsEmbeddedResourceStream())
                        using (var fileStream = File.Create(imagePath))
                            stream.CopyTo(fileStream);
                    }
                }

                url = Path.GetRelativePath(rootPath, imagePath);
                // If another thread cached this key first, its value is kept; the same resource
                // hashes to the same path anyway.
                s_hostedImages.GetOrAdd(key, url);
            }

            return url;
        }

        #endregion

        #region Utils

        private static string CalculateMd5(Stream stream)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(stream);
                var sb = new StringBuilder(32);
                // The 16 hash bytes become 32 lowercase hex characters.
                foreach (var x in hash)
                    sb.Append(x.ToString("x2"));
                return sb.ToString();
            }
        }

        #endregion
    }
}

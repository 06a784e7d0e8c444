using System;
using System.IO;

namespace Zalledor
{
    public static class AllarenPathHelper
    {
        /// <summary>
        /// A new, not yet existing file name in the temporary folder with the given extension
        /// (".pdf" or "pdf").
        /// </summary>
        public static string GetTempFileName(string extension)
        {
            extension = string.IsNullOrEmpty(extension) || extension.StartsWith(".") ? extension : "." + extension;
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }
    }
}

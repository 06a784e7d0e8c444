/*
 * String-only path helpers that treat the directory, alternate directory and volume separator
 * characters as boundaries without touching the disk. GetFileName and GetDirectoryName both split
 * at the last separator that GetLastDirectorySeparator finds. SplitPath repeats the two of them to
 * peel segments off the end, and Combine joins with "/" whatever the platform.
 */
using System.Collections.Generic;
using System.IO;

namespace FenraNix.Utils
{
    internal static class PathHelper
    {
        public static string Combine(string path1, string path2, string path3)
        {
            return Combine(Combine(path1, path2), path3);
        }
        public static string Combine(string path1, string path2)
        {
            // Examples: Combine(null, "a") gives "a", Combine("a", "") gives "a", Combine("a",
            // "b") gives "a/b", and Combine("a/", "b") gives "a/b".
            if (string.IsNullOrEmpty(path2))
                return path1;
            if (string.IsNullOrEmpty(path1))
                return path2;

            var lastPath1Char = path1[path1.Length - 1];
            return lastPath1Char == Path.DirectorySeparatorChar ||
                lastPath1Char == Path.AltDirectorySeparatorChar ||
                lastPath1Char == Path.VolumeSeparatorChar ? path1 + path2 : path1 + "/" + path2;
        }

        public static string GetDirectoryName(string path)
        {
            if (path == null)
                return null;

            var lastDirectorSeparator = GetLastDirectorySeparator(path);
            if (lastDirectorSeparator == -1)
                return string.Empty;

            // A separator at index 0 is kept as the directory, so "/a" gives "/", while "a/b"
            // gives "a" and "a" gives an empty string.
            return lastDirectorSeparator == 0 && path.Length > 1 ? path[0].ToString() : path.Substring(0, lastDirectorSeparator);
        }
        public static string GetFileName(string path)
        {
            if (path == null)
                return null;

            var lastDirectorSeparator = GetLastDirectorySeparator(path);
            return lastDirectorSeparator == -1 ? path : path.Substring(lastDirectorSeparator + 1);
        }
        public static string GetFileNameWithoutExtension(string path)
        {
            if (path == null)
                return null;

            // Get file name
            path = GetFileName(path);

            // Find extension
            var pos = path.LastIndexOf('.');
            // Only the last dot counts, so "archive.tar.gz" gives "archive.tar"; a dot inside a
            // directory segment is ignored because the file name is taken first.
            return pos != -1 ? path.Substring(0, pos) : path;
        }
        public static string GetExtension(string path)
        {
            if (path == null)
                return null;

            // Get file name
            path = GetFileName(path);

            // Find extension
            var pos = path.LastIndexOf('.');
            // The result includes the dot, so "a.md" gives ".md" and a name without a dot gives an
            // empty string.
            return pos != -1 ? path.Substring(pos) : string.Empty;
        }

        public static string[] SplitPath(string path)
        {
            var parts = new List<string>();

            string folderOrFile;
            // For "a/b/c" the loop takes "c", then "b" from "a/b", then "a", and stops when
            // GetDirectoryName("a") returns empty, giving [a, b, c].
            while (!string.IsNullOrEmpty(folderOrFile = GetFileName(path)) && folderOrFile != "/" && folderOrFile != @"\")
            {
                parts.Insert(0, folderOrFile);
                path = GetDirectoryName(path);
            }

            return parts.ToArray();
        }

        private static int GetLastDirectorySeparator(string path)
        {
            if (path != null)
            {
                var length = path.Length;
                // Scans from the end, so the last separator wins; returns -1 for null or when no
                // separator is found.
                while (--length >= 0)
                {
                    char l = path[length];
                    if (l == Path.DirectorySeparatorChar || l == Path.AltDirectorySeparatorChar || l == Path.VolumeSeparatorChar)
                        return length;
                }
            }

            return -1;
        }
    }
}

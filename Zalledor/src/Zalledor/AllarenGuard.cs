/*
 * Checks method arguments and throws ArgumentException when a check fails; six checks pass
 * straight to FenraNix's Guard, and three add file and path rules. Those three build on each
 * other: the full-file-name check runs the rooted-path check on the whole value, then the
 * file-name check on its last segment, so a value must pass both.
 */
using System;
using System.Collections;
using System.IO;
using FenraNix.Utils;

namespace Zalledor
{
    /// <summary>
    /// Argument checks of the Zalledor code; the common ones are FenraNix's Guard.
    /// </summary>
    public static class AllarenGuard
    {
        public static void ArgumentNotNull(object value, string argumentName) => Guard.ArgumentNotNull(value, argumentName);
        public static void ArgumentNotNullOrEmpty(string value, string argumentName) => Guard.ArgumentNotNullOrEmpty(value, argumentName);
        public static void ArgumentNotNullOrWhiteSpace(string value, string argumentName) => Guard.ArgumentNotNullOrWhiteSpace(value, argumentName);
        public static void ArgumentNotNullWithNotNullItems(IEnumerable value, string argumentName) => Guard.ArgumentNotNullWithNotNullItems(value, argumentName);
        public static void ArgumentIndexInRange(int index, string argumentName, int count, int startIndex = 0) => Guard.ArgumentIndexInRange(index, argumentName, count, startIndex);
        public static void ArgumentNonNegative(int value, string argumentName) => Guard.ArgumentNonNegative(value, argumentName);

        /// <summary>
        /// A file name without a directory part.
        /// </summary>
        public static void ArgumentValidFileName(string value, string argumentName)
        {
            // Runs first, so IndexOfAny below is never called on null.
            Guard.ArgumentNotNullOrWhiteSpace(value, argumentName);
            if (value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("Invalid file name: " + value, argumentName);
        }
        /// <summary>
        /// A rooted path of a file.
        /// </summary>
        public static void ArgumentValidFullFileName(string value, string argumentName)
        {
            ArgumentValidDirectoryName(value, argumentName);
            // Path.GetFileName returns the text after the last separator; for "C:\data\" that is
            // empty, and the empty name then goes to Guard's not-null-or-whitespace check.
            ArgumentValidFileName(Path.GetFileName(value), argumentName);
        }
        /// <summary>
        /// A rooted path.
        /// </summary>
        public static void ArgumentValidDirectoryName(string value, string argumentName)
        {
            Guard.ArgumentNotNullOrWhiteSpace(value, argumentName);
            // A relative path such as "data\file.txt" fails here even when every character is
            // valid, because it has no drive or leading separator.
            if (value.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || !Path.IsPathRooted(value))
                throw new ArgumentException("Invalid path: " + value, argumentName);
        }
    }
}

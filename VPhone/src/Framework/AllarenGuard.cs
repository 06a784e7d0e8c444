/*
 * Hands each argument check straight to the same-named method in Zalledor.AllarenGuard. Callers
 * use this local class, while the core decides what counts as invalid and what is thrown.
 */
namespace VPhone.Framework
{
    /// <summary>
    /// Argument checks: those of the Zalledor core.
    /// </summary>
    public static class AllarenGuard
    {
        /// <summary>
        /// Checks only for null; the next two methods add checks for empty and white-space strings.
        /// </summary>
        public static void ArgumentNotNull(object value, string argumentName) => Zalledor.AllarenGuard.ArgumentNotNull(value, argumentName);
        public static void ArgumentNotNullOrEmpty(string value, string argumentName) => Zalledor.AllarenGuard.ArgumentNotNullOrEmpty(value, argumentName);
        public static void ArgumentNotNullOrWhiteSpace(string value, string argumentName) => Zalledor.AllarenGuard.ArgumentNotNullOrWhiteSpace(value, argumentName);
        /// <summary>
        /// Takes an int only, so wider integer values must be narrowed before they can be checked.
        /// </summary>
        public static void ArgumentNonNegative(int value, string argumentName) => Zalledor.AllarenGuard.ArgumentNonNegative(value, argumentName);
        public static void ArgumentValidFileName(string value, string argumentName) => Zalledor.AllarenGuard.ArgumentValidFileName(value, argumentName);
        public static void ArgumentValidFullFileName(string value, string argumentName) => Zalledor.AllarenGuard.ArgumentValidFullFileName(value, argumentName);
        public static void ArgumentValidDirectoryName(string value, string argumentName) => Zalledor.AllarenGuard.ArgumentValidDirectoryName(value, argumentName);
    }
}

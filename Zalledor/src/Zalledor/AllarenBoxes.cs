namespace Zalledor
{
    /// <summary>
    /// Shared boxed values.
    /// </summary>
    public static class AllarenBoxes
    {
        public static readonly object True = true;
        public static readonly object False = false;
        /// <summary>
        /// The text a dialog argument or result holds for "no value".
        /// </summary>
        public const string NullString = "null";
    }
}

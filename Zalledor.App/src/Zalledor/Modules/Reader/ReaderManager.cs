namespace Zalledor.Modules.Reader
{
    /// <summary>
    /// State of the reader workstation shown on its widgets.
    /// </summary>
    public static class ReaderManager
    {
        /// <summary>
        /// Set while the reader reports accidents.
        /// </summary>
        public static bool HasAccidents { get; set; }
    }
}

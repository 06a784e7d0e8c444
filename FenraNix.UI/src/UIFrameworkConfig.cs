namespace FenraNix.UI
{
    /// <summary>
    /// Defaults the annotations start with, set by the app at start.
    /// </summary>
    public static class UIFrameworkConfig
    {
        /// <summary>
        /// Whether lists show their menu unless the attribute says otherwise; off until the app
        /// turns it on.
        /// </summary>
        public static bool ListAttributeShowMenuDefault { get; set; }
    }
}

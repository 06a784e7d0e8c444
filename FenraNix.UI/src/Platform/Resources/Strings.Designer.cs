namespace FenraNix.UI.Platform.Resources
{
    /// <summary>
    /// The core's strings the platforms show (Strings.resx beside this file).
    /// </summary>
    public class Strings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
            => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("FenraNix.UI.Platform.Resources.Strings", typeof(Strings).Assembly));

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to Loading....
        /// </summary>
        public static string Loading => ResourceManager.GetString("Loading", Culture);
    }
}

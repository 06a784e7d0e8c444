namespace VPhone.ResourcesClasses
{
    /// <summary>
    /// Texts of the program (Names.resx), written from the keys its callers use.
    /// </summary>
    internal class Names
    {
        private static global::System.Resources.ResourceManager s_resourceManager;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ?? (s_resourceManager = new global::System.Resources.ResourceManager("VPhone.ResourcesClasses.Names", typeof(Names).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to Initializing program.
        /// </summary>
        internal static string ProgramiInitializing => ResourceManager.GetString("ProgramiInitializing", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Initializing database.
        /// </summary>
        internal static string DatabaseInitializing => ResourceManager.GetString("DatabaseInitializing", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Database initialized.
        /// </summary>
        internal static string DatabaseInitialized => ResourceManager.GetString("DatabaseInitialized", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Initializing VoIP.
        /// </summary>
        internal static string VoipInitializing => ResourceManager.GetString("VoipInitializing", Culture);

        /// <summary>
        ///   Looks up a localized string similar to VoIP initialized.
        /// </summary>
        internal static string VoipInitialized => ResourceManager.GetString("VoipInitialized", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Initializing chat.
        /// </summary>
        internal static string ChatInitializing => ResourceManager.GetString("ChatInitializing", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Chat initialized.
        /// </summary>
        internal static string ChatInitialized => ResourceManager.GetString("ChatInitialized", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Starting.
        /// </summary>
        internal static string Starting => ResourceManager.GetString("Starting", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Close the program?.
        /// </summary>
        internal static string ClosingQuestion => ResourceManager.GetString("ClosingQuestion", Culture);
    }
}

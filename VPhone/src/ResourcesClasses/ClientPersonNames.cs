namespace VPhone.ResourcesClasses
{
    /// <summary>
    /// Texts of the program (ClientPersonNames.resx), written from the keys its callers use.
    /// </summary>
    internal class ClientPersonNames
    {
        private static global::System.Resources.ResourceManager s_resourceManager;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ?? (s_resourceManager = new global::System.Resources.ResourceManager("VPhone.ResourcesClasses.ClientPersonNames", typeof(ClientPersonNames).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        internal static string General => ResourceManager.GetString("General", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Address.
        /// </summary>
        internal static string Address => ResourceManager.GetString("Address", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Contact.
        /// </summary>
        internal static string Contact => ResourceManager.GetString("Contact", Culture);

        /// <summary>
        ///   Looks up a localized string similar to History.
        /// </summary>
        internal static string History => ResourceManager.GetString("History", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Contractor.
        /// </summary>
        internal static string Contractor => ResourceManager.GetString("Contractor", Culture);

        /// <summary>
        ///   Looks up a localized string similar to First name.
        /// </summary>
        internal static string Firstname => ResourceManager.GetString("Firstname", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Surname.
        /// </summary>
        internal static string Surname => ResourceManager.GetString("Surname", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Position.
        /// </summary>
        internal static string Position => ResourceManager.GetString("Position", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        internal static string PositionTitle => ResourceManager.GetString("PositionTitle", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Influence.
        /// </summary>
        internal static string Influence => ResourceManager.GetString("Influence", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Street.
        /// </summary>
        internal static string Street => ResourceManager.GetString("Street", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Postal code.
        /// </summary>
        internal static string ZipOrPostalCode => ResourceManager.GetString("ZipOrPostalCode", Culture);

        /// <summary>
        ///   Looks up a localized string similar to City.
        /// </summary>
        internal static string City => ResourceManager.GetString("City", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Phone number.
        /// </summary>
        internal static string PhoneNumber => ResourceManager.GetString("PhoneNumber", Culture);

        /// <summary>
        ///   Looks up a localized string similar to E-mail address.
        /// </summary>
        internal static string EmailAddress => ResourceManager.GetString("EmailAddress", Culture);
    }
}

namespace VPhone.ResourcesClasses
{
    /// <summary>
    /// Texts of the program (PhoneNames.resx), written from the keys its callers use.
    /// </summary>
    internal class PhoneNames
    {
        private static global::System.Resources.ResourceManager s_resourceManager;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ?? (s_resourceManager = new global::System.Resources.ResourceManager("VPhone.ResourcesClasses.PhoneNames", typeof(PhoneNames).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to Device {0} started.
        /// </summary>
        internal static string Media_DeviceStarted => ResourceManager.GetString("Media_DeviceStarted", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Device {0} stopped.
        /// </summary>
        internal static string Media_DeviceStopped => ResourceManager.GetString("Media_DeviceStopped", Culture);
    }
}

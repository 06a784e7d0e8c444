/*
 * Provides window and desktop state stores that keep their content as string settings. Each
 * store's location combines a context ("Desktops" or "Windows") with the desktop or window id. The
 * location belongs to the current user, or to the startup user when that setting is enabled. Each
 * store turns the stream written by its caller into a string and back. Read and write errors are
 * swallowed so that a failed layout load or save does not stop the application.
 */
using System;
using System.IO;
using Zalledor.Settings;
using ELMEVEX.App.Windows;
using ELMEVEX.IO;

namespace Zalledor.App.Providers
{
    class AllarenAppWindowStateStoreProvider : IAppWindowStateStoreProvider
    {
        public Guid WindowId { get; private set; }
        public bool SaveDesktops { get; private set; }



        #region Constructor

        public AllarenAppWindowStateStoreProvider(Guid windowId, bool saveDesktops)
        {
            WindowId = windowId;
            SaveDesktops = saveDesktops;
        }

        #endregion


        #region Provider

        public IStateStore GetDesktopStore(Guid desktopId)
        {
            var location = GetSettingLocation("Desktops", desktopId.ToString());
            return new WindowStateStore(location);
        }
        public IStateStore GetWindowStore(AppWindowIdentity windowIdentity)
        {
            var location = GetSettingLocation("Windows", windowIdentity.Id.ToString());
            return new WindowStateStore(location);
        }
        /// <summary>
        /// By default the setting belongs to the application location under the current user ID.
        /// When the startup-user setting is on, ownership moves to the startup user's location and
        /// custom id, so everyone sharing that startup user shares layouts.
        /// </summary>
        SettingLocation GetSettingLocation(string contextName, string settingName)
        {
            var settingOwnerType = SettingOwnerType.ApplicationLocation;
            var settingOwnerId = AllarenAppContext.UserID.ToString();

            if (AllarenSettings.ZapisUstawienPodUzytykownikaStartowego()) { settingOwnerType = SettingOwnerType.ApplicationStartupUserLocation; settingOwnerId = AllarenSettings.GetStartupUserCustomId(false); }

            return new SettingLocation(string.Empty, contextName, settingName, settingOwnerType, settingOwnerId);
        }

        class WindowStateStore : IStateStore
        {
            private readonly SettingLocation m_location;



            #region Constructor

            public WindowStateStore(SettingLocation location)
            {
                m_location = location;
            }

            #endregion


            #region Read / Write

            /// <summary>
            /// Any failure while reading the setting or restoring the stream is swallowed, so the
            /// caller may get no content or only part of it.
            /// </summary>
            public void Read(Action<Stream> contentReader)
            {
                try
                {
                    var str = SettingsManager.GetValue<string>(m_location);
                    StreamHelper.RestoreFromString(contentReader, str);
                }
                catch { /* bez wpływu katastrofalnego na działanie programu: wczytanie widoków */ }
            }
            /// <summary>
            /// The content is saved uncompressed, and a failure leaves the previously stored value
            /// in place.
            /// </summary>
            public void Write(Action<Stream> contentWriter)
            {
                try
                {
                    var str = StreamHelper.SaveToString(contentWriter);
                    SettingsManager.SetValue(m_location, str, SettingCompression.None);
                }
                catch { /* bez wpływu katastrofalnego na działanie programu: zapis widoków */ }
            }

            #endregion
        }
        #endregion
    }
}

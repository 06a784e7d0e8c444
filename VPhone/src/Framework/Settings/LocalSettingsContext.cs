/*
 * Keeps settings as a string-keyed dictionary in one JSON file whose path is fixed at
 * construction. Loading fills the inherited m_data from that file, or sets it to null if the file
 * is missing or cannot be read; saving writes m_data back, or deletes the file when there is
 * nothing to store.
 */
using System.Collections.Generic;
using System.IO;
using VPhone.Framework.Data;

namespace VPhone.Framework.Settings
{
    public class LocalSettingsContext : SettingsContext
    {
        #region Properties

        public string SettingsFileName { get; }

        #endregion

        #region Constructor, destructor

        public LocalSettingsContext(string settingsFileName)
        {
            AllarenGuard.ArgumentValidFullFileName(settingsFileName, nameof(settingsFileName));

            SettingsFileName = settingsFileName;
        }
        ~LocalSettingsContext()
        {
            Dispose(false);
        }

        #endregion

        #region Load, Save

        protected override void LoadInner()
        {
            try
            {
                if (!File.Exists(SettingsFileName))
                    m_data = null;
                else
                    m_data = AllarenJsonSerializer.FromFile<Dictionary<string, object>>(SettingsFileName, null);
            }
            catch
            {
                // Any read or parse failure is swallowed here, so loading never throws.
                m_data = null;
            }
        }
        protected override void SaveInner()
        {
            // An empty dictionary deletes the file rather than writing an empty one; File.Delete
            // does not throw if the file is already gone.
            if (m_data == null || m_data.Count == 0)
                File.Delete(SettingsFileName);
            else
            {
                // The folder must exist before writing; this call does nothing if it already does.
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFileName));
                AllarenJsonSerializer.ToFile(m_data, SettingsFileName);
            }
        }

        #endregion
    }
}

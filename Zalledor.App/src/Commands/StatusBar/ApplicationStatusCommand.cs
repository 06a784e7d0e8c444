/*
 * Builds the main status-bar caption from a countdown prefix plus one of three texts: a
 * short-lived message, an action or mode caption, or a base caption fixed at construction. Refresh
 * recomputes the countdown, drops a message after five seconds and otherwise re-reads the action
 * and mode captions. It raises OnCommandChanged only when a stored value changed. ShowMessage
 * pushes a message at once.
 */
using Zalledor.App.Attributes;
using Zalledor.Data.DB;
using Zalledor.License;
using Zalledor.Security;
using Zalledor.Settings;
using Zalledor.UI;
using System;
using FenraNix.UI;
using FenraNix.UI.Components;

namespace Zalledor.App.Commands.StatusBar
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.CommandStrip)]
    internal class ApplicationStatusCommand : AllarenAppCommand, IAllarenAppCommandWithAutoRefresh, IAllarenAppStatusCommand
    {
        /// <summary>
        /// Computed once in the constructor and never refreshed, so license and version warnings
        /// reflect the state when the command was created.
        /// </summary>
        private readonly string m_baseCaption;

        private string m_modeCaption;
        private string m_countdownMessage;

        private string m_message;
        private DateTime m_messageDateTime;

        public override Guid GroupId => AllarenAppCommandGroupIds.StatusGlowny;
        /// <summary>
        /// The countdown text comes first. The second part is the first non-null of message, mode
        /// caption and base caption, so a message hides the mode and a mode hides the base.
        /// </summary>
        public override string Caption => Zalledor.AllarenDataHelper.JoinWithoutNullOrEmpty(" | ", m_countdownMessage, m_message ?? m_modeCaption ?? m_baseCaption);
        public override object Image => null;
        public override float Order => 0;

        public ApplicationStatusCommand()
        {
            m_baseCaption = GetBaseCaption();
        }

        public void Refresh()
        {
            bool changed = false;

            // Null when no countdown is active, which clears a countdown shown earlier.
            string countdownMessage = Countdowns.AllarenAppCountdown.ActiveCountdown?.CountdownString;
            if (countdownMessage != m_countdownMessage)
            {
                m_countdownMessage = countdownMessage;
                changed = true;
            }

            // While a message is shown the mode caption is not re-read. When the message expires
            // here, the mode caption is updated on the next Refresh.
            if (m_message != null)
            {
                // Measured in UTC, like the stamp set by ShowMessage. A message stamped at
                // 10:00:00 survives a refresh at 10:00:05 and is cleared at 10:00:06 or later.
                if ((DateTime.UtcNow - m_messageDateTime).TotalSeconds > 5)
                {
                    m_message = null;
                    changed = true;
                }
            }
            else
            {
                // A running action takes priority over any mode. Null from both lets the base
                // caption show.
                string modeCaption = GetActionCaption() ?? GetModeCaption();
                if (modeCaption != m_modeCaption)
                {
                    m_modeCaption = modeCaption;
                    changed = true;
                }
            }

            if (changed)
                OnCommandChanged();
        }
        public override void Execute()
        {
        }
        public void ShowMessage(FenraNix.UI.Components.DataStateType type, string messge)
        {
            // Replaces any earlier message and restarts its five-second lifetime, raising the
            // change now instead of waiting for Refresh.
            m_message = messge;
            m_messageDateTime = DateTime.UtcNow;
            OnCommandChanged();
        }

        private static string GetBaseCaption()
        {
            var appVersion = Zalledor.ApplicationInfo.AllarenBuildVersion;
            var appPatch = Zalledor.ApplicationInfo.AllarenPatchVersion;
            var dbVersion = DbManager.AllarenDatabaseVersion;
            var dbPath = DbManager.AllarenDatabasePatch;

            // App 5 patch 2 against database 5 patch 3 gives the newer-database caption. App 6
            // patch 0 against database 5 patch 9 gives the older-database caption.
            if (appVersion != dbVersion || appPatch != dbPath)
            {
                if (appVersion < dbVersion || (appVersion == dbVersion && appPatch < dbPath))
                    return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Uwaga_Wersja_bazy_danych_jest_nowsza_od_wersji_programu;
                else
                    return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Uwaga_Wersja_bazy_danych_jest_starsza_od_wersji_programu;
            }

            var today = DateTime.Today;

            // An invalid license uses DateTime.MinValue, giving a large negative count and the
            // expired caption. The cast truncates toward zero: 2.7 days becomes 2, and -0.4
            // becomes 0, the same as today.
            var licenseDaysLeft = (int)((ApplicationInfo.License.IsValid ? ApplicationInfo.License.LicenseUntil : DateTime.MinValue) - today).TotalDays;
            if (licenseDaysLeft < 0)
                return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Licencja_na_uzywanie_programu_wygasla;
            if (licenseDaysLeft == 0)
                return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Licencja_na_uzywanie_programu_wygasnie_dzis;
            if (licenseDaysLeft == 1)
                return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Licencja_na_uzywanie_programu_wygasnie_jutro;
            if (licenseDaysLeft < 7)
                return string.Format(Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Licencja_na_uzywanie_programu_wygasnie_za__0__dni, licenseDaysLeft);
            var warrantyDaysLeft = (int)((ApplicationInfo.License.IsValid ? ApplicationInfo.License.LicenseWarrantyUntil : DateTime.MinValue) - today).TotalDays;
            // Only an expiry 1 to 4 days ago is reported, as a positive count: -3 gives 3. An
            // older expiry produces no caption here, and the checks continue.
            if (warrantyDaysLeft < 0 && warrantyDaysLeft > -5)
                return string.Format(Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Asysta_techniczna_programu_wygasla__0__dni_temu, -warrantyDaysLeft);
            if (warrantyDaysLeft == 0)
                return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Asysta_techniczna_program_wygasnie_dzis;
            if (warrantyDaysLeft == 1)
                return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Asysta_techniczna_programu_wygasnie_jutro;
            if (warrantyDaysLeft < 7)
                return string.Format(Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Asysta_techniczna_programu_wygasnie_za__0__dni, warrantyDaysLeft);

            // Cached in a static field, so the launcher version is parsed at most once per
            // process. A missing config or version becomes an empty string, which TryParse
            // rejects, so the launcher warning is shown.
            if (s_allarenStarterVersionOk == null)
                s_allarenStarterVersionOk = Version.TryParse(AllarenAppLoader.Config?.LauncherVersion ?? string.Empty, out var v) && v >= ApplicationInfo.GetAllarenStarterMinimalVersion();
            if (s_allarenStarterVersionOk == false)
                return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetBaseCaption_Allaren_Starter_wymaga_aktualizacji_do_nowszej_wersji;

            return Zalledor.ResourcesClasses.Names.Ready;
        }
        /// <summary>
        /// Both service modes give a combined caption. Database-only service mode has its own
        /// caption. Application-only service mode gives the service or developer caption. Developer
        /// mode is consulted only when the application service mode is on.
        /// </summary>
        private static string GetModeCaption()
        {
            bool serviceMode = AllarenAppContext.ServiceMode;
            bool databaseServiceMode = DbManager.IsServiceMode;
            if (serviceMode && databaseServiceMode)
            {
                if (!AllarenAppContext.DeveloperMode)
                    return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetModeCaption_Tryb_serwisowy_programu_i_bazy_danych;
                else
                    return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetModeCaption_Tryb_deweloperski_programu_i_serwisowy_bazy_danych;
            }
            if (databaseServiceMode)
                return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetModeCaption_Tryb_serwisowy_bazy_danych;
            if (serviceMode)
            {
                if (!AllarenAppContext.DeveloperMode)
                    return Zalledor.ResourcesClasses.Names.ServiceMode;
                else
                    return Zalledor.ResourcesClasses.Names.DeveloperMode;
            }
            return null;
        }
        private static string GetActionCaption()
        {
            if (PermissionManager.IsRecordsUpdateTaskRunning)
                return Zalledor.App.Resources.Names.ApplicationStatusCommand_GetActionCaption_Przeliczanie_uprawnien;
            return null;
        }

        private static bool? s_allarenStarterVersionOk;
    }
}

/*
 * Holds the running application's shared state: the main window view model, a cached window title,
 * the skin mask colour, and the exit path. Setting MainWindow hands the form to
 * AllarenAppFormManager and clears the cached title, so the next ApplicationTitle read rebuilds it
 * from the current context ids under a lock. The public AppMaskColor goes through
 * RefreshDefaultAppMaskColor, which may override it, into the private AppMaskColorInternal, which
 * pushes the result into the look-and-feel by reflection. Messages go to the main window's status
 * command when one exists, otherwise to AllarenUIManager.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenraNix;
using FenraNix.UI.Components;
using Zalledor.App.Commands;
using Zalledor.App.Countdowns;
using Zalledor.App.UI;
using Zalledor.Data.DB;
using Zalledor.Identity;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using Zalledor.UI.Forms;

namespace Zalledor.App
{
    public static class AllarenAppInfo
    {
        /// <summary>
        /// Raised by CloseMainWindow with a null sender; CloseApp raises it only for an unforced
        /// close.
        /// </summary>
        public static event EventHandler MainWindowCloseRequested;

        private static readonly Object s_locker = new object();
        private static String s_applicationTitle;
        /// <summary>
        /// Context ids the cached title was built for; any mismatch with the current ids forces a
        /// rebuild.
        /// </summary>
        private static (Int32 companyId, Int32? companyOfficeId, Int32 realUserId, Int32 userId) s_applicationTitleIds;

        /// <summary>
        /// _appMaskColor holds the colour the user asked for; _appMaskColorInternal holds the
        /// colour actually applied, which RefreshDefaultAppMaskColor may override.
        /// </summary>
        private static Color? _appMaskColor;
        private static Color? _appMaskColorInternal;

        private static AllarenAppWindowVM _mainWindow;

        public static ELMEVEX.App.Windows.IAppMainWindow MainWindow
        {
            get => _mainWindow;
            // Assigning a value that is not an AllarenAppWindowVM throws InvalidCastException.
            // Null is accepted and also clears the form manager's window. Reassigning the same
            // instance does nothing.
            internal set
            {
                if (!ReferenceEquals(_mainWindow, value))
                {
                    _mainWindow = (AllarenAppWindowVM)value;
                    // A Target that is not a Form gives the form manager null.
                    AllarenAppFormManager.MainWindow = (value?.Target as Form);
                    // Clearing the cache makes the next title read rebuild, even when the ids are
                    // unchanged.
                    s_applicationTitle = null;
                }
            }
        }

        public static String ProductName => ApplicationInfo.ProductName;
        public static String ApplicationTitle => GetApplicationTitle(out var _);

        public static Color? AppMaskColor
        {
            get => _appMaskColor;
            set
            {
                if (_appMaskColor != value)
                {
                    _appMaskColor = value;
                    // The new value is not applied directly, because the refresh may replace it
                    // with a higher-priority colour.
                    RefreshDefaultAppMaskColor();
                }
            }
        }
        private static Color? AppMaskColorInternal
        {
            get => _appMaskColorInternal;
            set
            {
                if (_appMaskColorInternal != value)
                {
                    _appMaskColorInternal = value;
                    // Only the change check runs on the caller; the reflective update is passed to
                    // AllarenUIManager.Run.
                    AllarenUIManager.Run(() =>
                    {
                        // No colour becomes Color.Empty, so the skin mask is reset rather than
                        // left as it was.
                        if (!value.HasValue)
                            value = Color.Empty;

                        // The type is looked up by assembly-qualified name. When it cannot be
                        // loaded, type is null and the colour is silently not applied.
                        var type = Type.GetType("DevExpress.LookAndFeel.UserLookAndFeel,DevExpress.Utils.v19.2");
                        var instance = type != null ? ELMEVEX.Reflection.Property.GetValue(type, "Default", false) : null;
                        if (instance != null)
                            ELMEVEX.Reflection.Property.SetValue(instance, "SkinMaskColor", false, value.Value);
                    });
                }
            }
        }

        /// <summary>
        /// Converts by enum member name, so a UIMessageType name with no matching DataStateType
        /// member makes Enum.Parse throw ArgumentException.
        /// </summary>
        public static void ShowMessage(FenraNix.UI.UIMessageType type, String messge, String title = null)
            => ShowMessage((DataStateType)Enum.Parse(typeof(DataStateType), type.ToString()), messge, title);

        public static void ShowMessage(DataStateType type, String messge, String title = null)
        {
            // Information messages skip the status command and go straight to the dialog path.
            // Other types go to the status command when there is one, and the method returns once
            // it has shown them.
            if (type != DataStateType.Information)
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                var command = _mainWindow?.CommandProvider.GetCommands().FirstOrDefault(x => x.Command is IAllarenAppStatusCommand)?.Command;
                if (command is IAllarenAppStatusCommand statusCommand)
                {
                    statusCommand.ShowMessage(type, messge);
                    return;
                }
            }

            // None is never displayed, even when no status command was found.
            if (type != DataStateType.None)
                AllarenUIManager.ShowMessage(null, type, messge, title);
        }

        public static void CloseMainWindow()
        {
            MainWindowCloseRequested?.Invoke(null, EventArgs.Empty);
        }
        /// <summary>
        /// An unforced close first asks the main window to close, then finishes the session and
        /// exits with code 0. A forced close skips the window request and exits with 1.
        /// Environment.Exit means the method does not return.
        /// </summary>
        public static void CloseApp(Boolean forced = false, AllarenSessionEndReason endReason = AllarenSessionEndReason.Normal, String endReasonDetails = null)
        {
            if (!forced)
                CloseMainWindow();

            AllarenSessionManager.FinishSession(endReason, endReasonDetails);

            if (forced)
                Environment.Exit(1);
            else
                Environment.Exit(0);
        }

        internal static void RefreshApplicationTitle()
        {
            GetApplicationTitle(out _);
        }
        private static String GetApplicationTitle(out Boolean hasChanged)
        {
            lock (s_locker)
            {
                var ids = (companyId: AllarenAppContext.CompanyID, companyOfficeId: AllarenAppContext.CompanyOfficeID, realUserId: AllarenAppContext.RealUserID, userId: AllarenAppContext.UserID);

                // Rebuilds when the cache was cleared or any of the four ids changed; otherwise
                // the cached string is returned. The whole read-compare-write runs under s_locker,
                // so concurrent callers get one consistent title.
                hasChanged = s_applicationTitle == null || !Equals(ids, s_applicationTitleIds);
                if (hasChanged)
                {
                    var title = ProductName;
                    var mode = ApplicationInfo.AllarenAppMode;

                    if (mode == AllarenAppMode.Bot)
                        title += " " + Names.Bot;
                    else if (mode == AllarenAppMode.Reader)
                        title += " " + Names.Reader;

                    // For example, in Reader mode with product P, company C, office O and user U,
                    // the parts P plus Names.Reader, C, O and U are joined with " - ". The office
                    // id is resolved through the same company lookup.
                    var subtitle = AllarenDataHelper.JoinWithoutNullOrEmpty(" - ",
                        title,
                        SafeGetCompanyName(ids.companyId),
                        SafeGetCompanyName(ids.companyOfficeId),
                        mode != AllarenAppMode.Bot ? SafeGetUserFullName(ids.realUserId) : null
                    );

                    // When acting on behalf of another user, a formatted resource suffix is
                    // appended with that user's name, or "?" if it cannot be resolved. Bot mode
                    // shows neither user name.
                    if (mode != AllarenAppMode.Bot && ids.realUserId != ids.userId)
                        subtitle += String.Format(Zalledor.App.Core.Resources.Names.AllarenAppInfo_GetApplicationTitle_praca_w_imieniu__0__, SafeGetUserFullName(ids.userId) ?? "?");

                    s_applicationTitle = subtitle;
                    s_applicationTitleIds = ids;
                }

                return s_applicationTitle;
            }
        }
        /// <summary>
        /// A null id gives null without a lookup, and a missing record also yields null through
        /// ?.Name.
        /// </summary>
        private static String SafeGetCompanyName(Int32? companyId)
        {
            return companyId != null ? DatabaseRepository.GetCompany(companyId.Value)?.Name : null;
        }
        private static String SafeGetUserFullName(Int32? userId)
        {
            return userId != null ? UserManager.GetUser(userId.Value)?.FullName : null;
        }

        public static void RefreshWindowsCollections()
        {
            if (MainWindow == null)
                return;

            // Desktops that are not yet loaded are skipped, as are those whose WindowsProvider
            // lacks the refresh interface.
            foreach (var desktop in MainWindow.Desktops)
            {
                if (!desktop.IsLoaded)
                    continue;

                (desktop.WindowsProvider as Providers.IAllarenAppWindowProviderRefreshSupport)?.Refresh();
            }
        }

        /// <summary>
        /// Priority: service mode forces red. Otherwise, a database/app version mismatch outside a
        /// developer database and developer mode forces a fixed ARGB colour. Otherwise the active
        /// countdown's colour is used. Only when all of these are null is the user's AppMaskColor
        /// applied. For example, in service mode a user colour of Blue is stored but Red is
        /// applied.
        /// </summary>
        internal static void RefreshDefaultAppMaskColor()
        {
            var color = DbManager.IsServiceMode ? Color.Red :
                DbManager.IsAllarenDatabaseVersionDifferentThenAppVersion && !DbManager.IsDevelopersDatabase && !AllarenAppContext.DeveloperMode ? Color.FromArgb(255, 197, 0, 255) :
                AllarenAppCountdown.ActiveCountdown?.AppColor;
            color ??= AppMaskColor;
            AppMaskColorInternal = color;
        }
    }
}

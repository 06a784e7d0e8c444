/*
 * Backs the bot host window, a tabbed form. Its General tab shows host information, process-wide
 * statistics and the services that are running, and two more tabs hold child log models. Most
 * values are computed on every read from the BotManager passed to the constructor or from static
 * counters, so raising change notification is enough to show fresh data. The only state kept here
 * is the cached service list, the focused row with its looked-up arguments, and the two lazily
 * created children. Focusing a service row fills the arguments text from the manager's config, and
 * Refresh discards the cached list and arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

using Zalledor.App.Bot.Controllers;
using Zalledor.Data.DB;
using Zalledor.UI.ViewModels;

using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Bot.ViewModels
{
    /// <summary>
    /// The window refreshes itself every 1000 ms.
    /// </summary>
    [UIController(typeof(BotController))]
    [UIAutoRefresh(Interval = 1000, OnRefresh = nameof(OnRefresh))]
    [UIDisplay(typeof(Resources.Models))]
    [UIWindow(UIWindowType.WindowWithControlBox)]
    [UIWindowLayout(MinWidth = 650, MinHeight = 580)]
    internal class BotViewModel : AllarenViewModelWithSettings
    {
        /// <summary>
        /// Null means the list must be rebuilt on the next read; the getter clears it while the
        /// host is stopped, and Refresh clears it as well.
        /// </summary>
        private IList<FenraNix.UI.NamedValue<string>>? _activeServicesNames;
        /// <summary>
        /// Compared in the setter so the config lookup runs only when focus really moves.
        /// </summary>
        private FenraNix.UI.NamedValue<string>? _activeServicesNamesFocusedRow;
        /// <summary>
        /// Changed through the private setter on focus change, but cleared directly by Refresh
        /// before it notifies every property.
        /// </summary>
        private string? _activeServiceArguments;
        /// <summary>
        /// Both children stay null until their tab property is first read, so Dispose has to cope
        /// with a logs child that was never created.
        /// </summary>
        private BotLogsViewModel? _logs;
        private BotDatabaseLogsViewModel? _databaseLogs;

        /// <summary>
        /// Never null after construction; nearly every getter dereferences it without a check.
        /// </summary>
        public BotManager Manager { get; }

        /// <summary>
        /// Settings version for the saved window settings.
        /// </summary>
        protected override int Version => 0;

        /// <summary>
        /// The group-title properties return localized captions. UIGroup nests them: Tabs holds
        /// General, Logs and Database logs, and General holds three boxes, with Active services
        /// spanning two rows.
        /// </summary>
        [UIGroup("Tabs", true)]
        [UILayout(0)]
        public string GeneralGroup => Zalledor.ResourcesClasses.Names.General;
        [UIGroup("GeneralGroup", true)]
        [UILayout(0, 0)]
        public string InformationGroup => Zalledor.ResourcesClasses.Names.Informations;
        [UIGroup("GeneralGroup", true)]
        [UILayout(1, 0)]
        public string StateGroup => Zalledor.ResourcesClasses.Names.State;
        [UIGroup("GeneralGroup", true)]
        [UILayout(0, 1, RowSpan = 2)]
        public string ActiveServicesGroup => Zalledor.ResourcesClasses.Names.ActiveServices;
        [UIGroup("Tabs", true)]
        [UILayout(1)]
        public string LogsGroup => Resources.Names.BotViewModel_LogsGroup;
        [UIGroup("Tabs", true)]
        [UILayout(2)]
        public string DatabaseLogsGroup => Resources.Names.BotViewModel_DatabaseLogsGroup;

        [UIGroup(nameof(InformationGroup))]
        [UILayout(0)]
        public string State => Manager.Enabled ? Zalledor.ResourcesClasses.Names.Active : Zalledor.ResourcesClasses.Names.Unactive;
        /// <summary>
        /// Null while the manager has no enable time, which leaves the field blank.
        /// </summary>
        [UIGroup(nameof(InformationGroup))]
        [UILayout(1)]
        public string? StartDateTime => Manager.EnabledDateTime?.ToAllarenDateTimeString();
        /// <summary>
        /// Recomputed from the current clock on each read, so the shown duration grows with every
        /// refresh. It is formatted by ToFriendllyString with an argument of 4.
        /// </summary>
        [UIGroup(nameof(InformationGroup))]
        [UILayout(2)]
        public string? WorkTime => Manager.EnabledDateTime == null ? null : (DateTime.Now - Manager.EnabledDateTime.Value).ToFriendllyString(4);
        [UIGroup(nameof(InformationGroup))]
        [UILayout(3)]
        public string Profile => $"{AllarenAppContext.UserProfileName}, {AllarenAppContext.UserLogin}";
        [UIGroup(nameof(InformationGroup))]
        [UILayout(4)]
        public string AllarenVersion
        {
            get
            {
                // Read once, so the zero test and the displayed text use the same value.
                var patch = ApplicationInfo.AllarenPatchVersion;
                // A patch of zero means no patch, so only the build version is shown.
                return patch == 0 ? ApplicationInfo.AllarenBuildVersionString : $"{ApplicationInfo.AllarenBuildVersionString}, patch: {patch}";
            }
        }
        [UIGroup(nameof(InformationGroup))]
        [UILayout(5)]
        public string Config
        {
            // Example: a host given a.cfg that now runs dir/b.cfg shows both values unchanged
            // through the localized format, current first. If the names match, or no initial name
            // was given, only "b.cfg" appears, with the directory stripped.
            get
            {
                // When the host runs with a config other than the one it was given, both names are
                // shown; otherwise only the file name of the current config.
                return Manager.InitialConfigFileName != Manager.ConfigFileName && !string.IsNullOrEmpty(Manager.InitialConfigFileName)
                    ? string.Format(Resources.Names.BotViewModel_Config__0__Przekazany__1__, Manager.ConfigFileName, Manager.InitialConfigFileName)
                    : Path.GetFileName(Manager.ConfigFileName);
            }
        }
        /// <summary>
        /// Hidden from the form; it yields the full config path, whereas Config may show only the
        /// file name.
        /// </summary>
        [Browsable(false)]
        public string? ConfigLink => Manager.ConfigFileName;

        /// <summary>
        /// Each statistics row reads a live process-wide counter on every get. Time rows pass tick
        /// counts to GetTimeString, and the average query time is a TimeSpan converted through its
        /// Ticks.
        /// </summary>
        [UIGroup(nameof(StateGroup))]
        [UILayout(3)]
        [UIString(HorizontalAlignment = UIStringAlignment.Near)]
        public string MemoryUsage => AllarenStatistics.GetMemoryString(AllarenStatistics.CurrentMemoryUsage);
        [UIGroup(nameof(StateGroup))]
        [UILayout(4)]
        [UIString(HorizontalAlignment = UIStringAlignment.Near)]
        public string TotalApiQueryCount => AllarenStatistics.TotalApiRemoteQueryCount.ToString();
        [UIGroup(nameof(StateGroup))]
        [UILayout(5)]
        [UIString(HorizontalAlignment = UIStringAlignment.Near)]
        public string TotalApiQueryTime => AllarenStatistics.GetTimeString(AllarenStatistics.TotalApiRemoteQueryTicks);
        [UIGroup(nameof(StateGroup))]
        [UILayout(6)]
        [UIString(HorizontalAlignment = UIStringAlignment.Near)]
        public string AverageApiQueryTime => AllarenStatistics.GetTimeString(AllarenStatistics.AverageApiRemoteQueryTime.Ticks);
        [UIGroup(nameof(StateGroup))]
        [UILayout(7)]
        [UIString(HorizontalAlignment = UIStringAlignment.Near)]
        public string TotalDatabaseQueryCount => AllarenStatistics.TotalDatabaseQueryCount.ToString();
        [UIGroup(nameof(StateGroup))]
        [UILayout(8)]
        [UIString(HorizontalAlignment = UIStringAlignment.Near)]
        public string TotalDatabaseQueriesTicks => AllarenStatistics.GetTimeString(AllarenStatistics.TotalDatabaseQueriesTicks);
        [UIGroup(nameof(StateGroup))]
        [UILayout(9)]
        [UIString(HorizontalAlignment = UIStringAlignment.Near)]
        public string ActiveDatabaseCursorsCount => DbManager.CursorManager.CursorCount.ToString();
        [UIGroup(nameof(StateGroup))]
        [UILayout(10)]
        [UIString(HorizontalAlignment = UIStringAlignment.Near)]
        public string DTObjectsCount => AllarenStatistics.DTObjectsCount.ToString();
        [UIGroup(nameof(StateGroup))]
        [UILayout(11)]
        [UIString(HorizontalAlignment = UIStringAlignment.Near)]
        public string DTRecordsCount => AllarenStatistics.DTRecordsCount.ToString();

        /// <summary>
        /// Each item pairs the raw service name with its display name. The focused item is later
        /// cast back to string to find its task in the config.
        /// </summary>
        [UIGroup(nameof(ActiveServicesGroup))]
        [UILayout(0, RowSizeMode = SizeMode.AutoSize, RowSize = 2)]
        [UIList(ReadOnly = true, Editable = false, ShowMenu = false, ShowFind = false, ShowColumns = false, FocusedRowProperty = nameof(ActiveServicesNamesFocusedRow))]
        public IList<FenraNix.UI.NamedValue<string>>? ActiveServicesNames
        {
            get
            {
                // While the host is stopped the cache is cleared so the list is rebuilt on the
                // next start.
                if (!Manager.Enabled)
                {
                    _activeServicesNames = null;
                    return null;
                }

                // Cached until Refresh, so the list keeps a stable order and focus between the
                // one-second refreshes; sorted by display name.
                return _activeServicesNames ?? (_activeServicesNames = Manager.GetActiveServices().Select(x => ELMEVEX.NamedValue.Create(x, x.GetDisplayNameFromName())).OrderBy(x => x.Name).ToList());
            }
        }
        [Browsable(false)]
        public FenraNix.UI.NamedValue<string>? ActiveServicesNamesFocusedRow
        {
            get => _activeServicesNamesFocusedRow;
            set
            {
                // Arguments are looked up only when the focus actually changes; a null row clears
                // them.
                if (_activeServicesNamesFocusedRow != value)
                {
                    _activeServicesNamesFocusedRow = value;
                    // A null row, a missing config or an unknown task name all end in null
                    // arguments, which turns ActiveServiceArgumentsCanRead false.
                    ActiveServiceArguments = value.WhenNotNull(x => Manager.Config?.GetTask((string)x)?.ToArgumentsString());
                }
            }
        }
        [UIGroup(nameof(ActiveServicesGroup))]
        [UILayout(1, RowSizeMode = SizeMode.AutoSize, RowSize = 1)]
        [UIString(UIStringType.MultiLine, 3, 10)]
        [UILabel(Show = false)]
        public string? ActiveServiceArguments
        {
            get => _activeServiceArguments;
            // Private, so the text changes only when focus moves or Refresh clears it.
            private set => SetValue(ref _activeServiceArguments, value);
        }
        /// <summary>
        /// Lets the arguments box be shown only when a task's arguments were found.
        /// </summary>
        public bool ActiveServiceArgumentsCanRead => ActiveServiceArguments != null;

        /// <summary>
        /// GetOrCreateChild fills the field on the first read and returns the same instance on
        /// every later read.
        /// </summary>
        [UIGroup(nameof(LogsGroup))]
        [UILayout(186, RowSizeMode = SizeMode.AutoSize)]
        [UILabel(Show = false)]
        public BotLogsViewModel Logs => GetOrCreateChild(ref _logs);

        /// <summary>
        /// Same lazy pattern for the database log tab; unlike Logs, its label is not hidden.
        /// </summary>
        [UIGroup(nameof(DatabaseLogsGroup))]
        [UILayout(191, RowSizeMode = SizeMode.AutoSize)]
        public BotDatabaseLogsViewModel DatabaseLogs => GetOrCreateChild(ref _databaseLogs);


        public BotViewModel(BotManager manager)
        {
            // Rejects a null manager at once rather than failing later inside a property getter.
            AllarenGuard.ArgumentNotNull(manager, nameof(manager));
            Manager = manager;
        }

        /// <summary>
        /// Drops cached services and arguments, then raises change notification for every property
        /// so all values are read again.
        /// </summary>
        public void Refresh()
        {
            // The cache and the arguments are cleared before notifying, so the reads that follow
            // rebuild the service list and show no arguments. The focused-row field is kept, so
            // arguments reappear only after focus changes to a different row.
            _activeServicesNames = null;
            _activeServiceArguments = null;
            CallAllPropertyChanged();
        }
        public void OnRefresh()
        {
        }

        /// <summary>
        /// Only the live logs child is disposed, since it is the one holding an event subscription
        /// on the manager.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, then the logs child unsubscribes; if the logs tab was
            // never read, _logs is null and nothing more happens.
            base.Dispose(disposing);
            _logs?.Dispose();
        }
        /// <summary>
        /// Returns the application title rather than the type name.
        /// </summary>
        public override string ToString() => AllarenAppInfo.ApplicationTitle;
    }
}

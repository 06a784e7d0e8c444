/*
 * Shows one chosen diagnostic readout as the text of a status-bar command and lets the user pick
 * which readout from a context menu. The constructor reads the chosen type from a server-owned
 * setting, and the menu writes it back whenever the choice changes. Refresh builds the caption
 * from current statistics, keeps the raw numbers in m_lastValue and, once a snapshot exists,
 * appends each value's difference from it. The menu also offers Snapshot and, in service mode for
 * the two query readouts, a Details view that lists queries through the nested view-model types.
 */
using Zalledor.App.Attributes;
using Zalledor.Data.DB;
using Zalledor.Settings;
using Zalledor.UI;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Commands.StatusBar
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Status)]
    class DiagnosticStatusCommand : AllarenAppCommand, IAllarenAppCommandWithAutoRefresh
    {
        /// <summary>
        /// Persisted choice of readout, keyed by this assembly and stored with a server owner, so
        /// the selection survives restarts.
        /// </summary>
        static readonly SettingLocation s_diagnosticTypeSetting = new SettingLocation(typeof(DiagnosticStatusCommand).Assembly, "DiagnosticTypeStatus", SettingOwnerType.Server);


        /// <summary>
        /// Each member's display name is both the menu text and, through OrderBy in Execute, its
        /// sort key, so the menu is alphabetical rather than in declaration order.
        /// </summary>
        enum DiagnosticType
        {
            [EnumDisplayName("App Startup Statistics")]
            AppStartupTime,
            [EnumDisplayName("Last Window Startup Time")]
            LastWindowStartupTime,
            [EnumDisplayName("App Resources (Memory, Managed Memory)")]
            Memory,
            [EnumDisplayName("App Resources (GDI, User Objects)")]
            GdiUserObjects,
            [EnumDisplayName("Database Notifications (Global, Transaction)")]
            DatabaseNotifyReceived,
            [EnumDisplayName("Database Connections (Stand. Con., Cursor Con., Cursor Count, Rep. Con., Rep. Cursor Count)")]
            DatabaseConnections,
            [EnumDisplayName("Database Statistics (Time, Queries, Rows) - Total")]
            DatabaseTimeQueriesRows,
            [EnumDisplayName("Database Statistics (Time, Queries, Rows) - Main Thread")]
            DatabaseTimeQueriesRowsForMainThread,
            [EnumDisplayName("Database Statistics (Time, Queries, Rows) - Background Threads")]
            DatabaseTimeQueriesRowsForBackgroundThreads,
            [EnumDisplayName("Database Current Executing Queries ([Count, Max Time] / [standby])")]
            DatabaseCurrentQueries,
            [EnumDisplayName("Database Longest Executing Query (Time)")]
            DatabaseLongestQueries,
            [EnumDisplayName("API (Total Time, Avg Time, Queries)")]
            Api,
            [EnumDisplayName("DT (DT Count, DT Record Count)")]
            DT,
            [EnumDisplayName("Notify Thread Status")]
            NotifyThread,
            [EnumDisplayName("Custom")]
            Custom,
        }

        DiagnosticType m_diagnosticType;
        /// <summary>
        /// Raw numbers behind the current caption. Each Refresh assigns a new array instead of
        /// changing the old one, so a snapshot that holds the previous reference keeps the old
        /// values.
        /// </summary>
        long[] m_lastValue;
        /// <summary>
        /// Baseline captured by the Snapshot item. While it is non-null and has the same length as
        /// m_lastValue, Refresh appends the differences.
        /// </summary>
        long[] m_snapValue;
        /// <summary>
        /// Last caption text that was built. It is compared in Refresh so that change notification
        /// happens only when the text differs.
        /// </summary>
        string m_caption;

        public override Guid GroupId => AllarenAppCommandGroupIds.Status;

        public override string Caption => m_caption;
        public override object Image => null;

        public override float Order => 3;

        public override IUICommandStatus Status => UICommandStatus.Available;

        /// <summary>
        /// Falls back to AppStartupTime when no setting is stored.
        /// </summary>
        public DiagnosticStatusCommand() => m_diagnosticType = SettingsManager.GetValue(s_diagnosticTypeSetting, DiagnosticType.AppStartupTime);

        public override void Execute()
        {
            var cms = new ContextMenuStrip();
            // Builds one menu item per enum value, sorted by display name. The tuple keeps the
            // enum value so the click handler knows which readout was picked.
            foreach (var item in Enum.GetValues(typeof(DiagnosticType)).Cast<DiagnosticType>().Select(x => (x, AllarenDisplayHelper.GetDisplayName(x))).OrderBy(x => x.Item2))
                cms.Items.Add(item.Item2, null, (s, e) =>
                {
                    m_diagnosticType = item.Item1;
                    // Clears the baseline because a snapshot taken for another readout would have
                    // a different meaning and possibly a different length.
                    m_snapValue = null;
                    SettingsManager.SetValue(s_diagnosticTypeSetting, m_diagnosticType);
                });

            cms.Items.Add(new ToolStripSeparator());
            // The copy is posted through the current synchronization context rather than done
            // inline, so it runs as a later queued callback. It copies only the array reference,
            // which is enough because Refresh never mutates that array.
            cms.Items.Add("Snapshot", null, (s, e) => SynchronizationContext.Current.Post(x => m_snapValue = m_lastValue, null));

            // Details only has query lists for these two readouts and is offered only when the app
            // runs in service mode.
            if (m_diagnosticType.In(DiagnosticType.DatabaseCurrentQueries, DiagnosticType.DatabaseLongestQueries) && AllarenAppContext.ServiceMode)
                cms.Items.Add("Details", null, (s, e) => ShowDetails());

            // Disposal is posted rather than done in the Closed handler itself, so the strip is
            // not disposed while its own event is still running.
            cms.Closed += (e, i) => AllarenUIManager.Post(cms.Dispose);
            cms.Show(Cursor.Position);
        }

        /// <summary>
        /// Recomputes the caption for the selected readout. Cases that set ticks get a
        /// single-element m_lastValue further down, and the shared delta logic then works for them
        /// like any other case.
        /// </summary>
        public void Refresh()
        {
            string text;
            long? ticks = null;

            // Formats
            var nfi = new NumberFormatInfo
            {
                NumberGroupSeparator = " ",
                NumberDecimalDigits = 0
            };

            // The NumberFormatInfo above uses a space as group separator and no decimals, so
            // 1234567 with "N0" prints as "1 234 567".
            switch (m_diagnosticType)
            {
                case DiagnosticType.AppStartupTime:
                    text = $"App.LT: {AllarenStatistics.GetTimeString(AllarenStatistics.AppLoadTicks)}, " +
                           $"DB.T({AllarenStatistics.GetTimeString(AllarenStatistics.AppLoadTotalDatabaseQueriesTicks)}, MT {AllarenStatistics.GetTimeString(AllarenStatistics.AppLoadTotalDatabaseMainThreadQueriesTicks)}, BT {AllarenStatistics.GetTimeString(AllarenStatistics.AppLoadTotalDatabaseBackgroundThreadsQueriesTicks)}), " +
                           $"DB.Q({AllarenStatistics.AppLoadTotalDatabaseQueryCount.ToString("N0", nfi)}, MT {AllarenStatistics.AppLoadTotalDatabaseMainThreadQueryCount.ToString("N0", nfi)}, BT {AllarenStatistics.AppLoadTotalDatabaseBackgroundThreadsQueryCount.ToString("N0", nfi)})";
                    break;

                case DiagnosticType.LastWindowStartupTime:
                    var elt = AllarenStatistics.LastWindowCreationTime;
                    // Milliseconds, not ticks, are stored here, so a snapshot delta for this
                    // readout is a count of milliseconds printed as a plain number.
                    ticks = (long)elt.TotalMilliseconds;
                    text = $"LWCT: {elt.TotalMilliseconds:0} ms";
                    break;

                case DiagnosticType.Memory:
                    m_lastValue = new[] { AllarenStatistics.CurrentMemoryUsage, AllarenStatistics.CurrentManagedMemoryUsage };
                    text = "M: " + AllarenStatistics.GetMemoryString(m_lastValue[0]) + ", M.M: " + AllarenStatistics.GetMemoryString(m_lastValue[1]);
                    break;

                case DiagnosticType.GdiUserObjects:
                    m_lastValue = new[] { AllarenStatistics.CurrentGdiCount, AllarenStatistics.CurrentUserObjectCount };
                    text = "GDI: " + m_lastValue[0].ToString("N0", nfi) + ", UO: " + m_lastValue[1].ToString("N0", nfi);
                    break;

                case DiagnosticType.DatabaseNotifyReceived:
                    m_lastValue = new[] { AllarenStatistics.TotalDatabaseGlobalNotifyReceived, AllarenStatistics.TotalDatabaseTransactionNotifyReceived };
                    text = "N.G: " + m_lastValue[0].ToString("N0", nfi) + ", N.T: " + m_lastValue[1].ToString("N0", nfi);
                    break;

                case DiagnosticType.DatabaseConnections:
                    // Replicated link and cursor managers may be absent, in which case their
                    // counts show as 0 and the array keeps its five slots.
                    m_lastValue = new long[]
                    {
                        DbManager.LinkProvider.ActiveConnectionsCount,
                        DbManager.LinkProviderForCursors.ActiveConnectionsCount,
                        DbManager.CursorManager.CursorCount,
                        DbManager.ReplicatedDbLinkProvider?.ActiveConnectionsCount ?? 0,
                        DbManager.ReplicatedDbCursorManager?.CursorCount ?? 0
                    };
                    text = $"DB.C: {m_lastValue[0]}, DB.CC: {m_lastValue[1]}, C: {m_lastValue[2]}, DB.RCC: {m_lastValue[3]}, C.R: {m_lastValue[4]}";
                    break;

                case DiagnosticType.DatabaseTimeQueriesRows:
                case DiagnosticType.DatabaseTimeQueriesRowsForMainThread:
                case DiagnosticType.DatabaseTimeQueriesRowsForBackgroundThreads:
                    // All three statistics readouts share one layout of time ticks, query count
                    // and row count, and differ only in which counters are read and in the
                    // caption's suffix.
                    m_lastValue = m_diagnosticType == DiagnosticType.DatabaseTimeQueriesRows
                        ? new[] { AllarenStatistics.TotalDatabaseQueriesTicks, AllarenStatistics.TotalDatabaseQueryCount, AllarenStatistics.TotalDatabaseQueriesRows }
                        : m_diagnosticType == DiagnosticType.DatabaseTimeQueriesRowsForMainThread
                            ? new[] { AllarenStatistics.TotalDatabaseMainThreadQueriesTicks, AllarenStatistics.TotalDatabaseMainThreadQueryCount, AllarenStatistics.TotalDatabaseMainThreadQueriesRows }
                            : new[] { AllarenStatistics.TotalDatabaseBackgroundThreadsQueriesTicks, AllarenStatistics.TotalDatabaseBackgroundThreadsQueryCount, AllarenStatistics.TotalDatabaseBackgroundThreadsQueriesRows };

                    // Suffix is empty for the total, ".MT" for the main thread and ".BT" for
                    // background threads, so the caption reads for example "DB.MT (T,Q,R): (...)".
                    var s = m_diagnosticType == DiagnosticType.DatabaseTimeQueriesRows
                        ? string.Empty
                        : m_diagnosticType == DiagnosticType.DatabaseTimeQueriesRowsForMainThread ? ".MT" : ".BT";
                    text = "DB" + s + " (T,Q,R): (" + AllarenStatistics.GetTimeString(m_lastValue[0]) + ", " + m_lastValue[1].ToString("N0", nfi) + ", " + m_lastValue[2].ToString("N0", nfi) + ")";
                    break;

                case DiagnosticType.DatabaseCurrentQueries:
                    var items = DbManager.CurrentExecutingQueries;
                    // Null here means no delta is ever appended for this readout, because the
                    // query list changes from one refresh to the next.
                    m_lastValue = null;

                    if (items.Length == 0)
                        text = "standby";
                    else
                    {
                        // The query with the earliest Start has run the longest. With a single
                        // item the sort is skipped. The caption is the count plus that query's
                        // age, such as three running queries with the oldest started 4 s ago.
                        var longestItem = items.Length == 1 ? items[0] : items.OrderBy(x => x.Start).First();
                        text = string.Format("{0}, {1}", items.Length, AllarenStatistics.GetTimeString((DateTime.Now - longestItem.Start).Ticks));
                    }

                    break;

                case DiagnosticType.DatabaseLongestQueries:
                    var longestQueryTime = DbManager.LongestExecutingQueryTime;
                    // Stores the raw tick count as the value a snapshot compares against.
                    ticks = longestQueryTime.Ticks;
                    text = AllarenStatistics.GetTimeString(longestQueryTime.Ticks);
                    break;

                case DiagnosticType.Api:
                    m_lastValue = new[] { AllarenStatistics.TotalApiRemoteQueryTicks, AllarenStatistics.TotalApiRemoteQueryCount };
                    // Average time is total ticks divided by the query count with a floor of 1, so
                    // zero queries gives total / 1 instead of a divide-by-zero error.
                    text = $"API.T: {AllarenStatistics.GetTimeString(m_lastValue[0])}, API.AT: {AllarenStatistics.GetTimeString(m_lastValue[0] / Math.Max(1, m_lastValue[1]))}, API.Q: {m_lastValue[1]}";
                    break;

                case DiagnosticType.Custom:
                    m_lastValue = new[] { AllarenStatistics.CustomCounter };
                    text = "Custom: " + m_lastValue[0];
                    break;

                case DiagnosticType.DT:
                    m_lastValue = new[] { AllarenStatistics.DTObjectsCount, AllarenStatistics.DTRecordsCount, AllarenStatistics.DTTotalObjectsCount };
                    text = "DT: " + m_lastValue[0].ToString("N0", nfi) + " (T: " + m_lastValue[2].ToString("N0", nfi) + "), DT.R: " + m_lastValue[1].ToString("N0", nfi);
                    break;

                case DiagnosticType.NotifyThread:
                    var notifyThreadSerialNo = AllarenStatistics.NotifyThreadSerialNo;
                    var status = AllarenStatistics.NotifyThreadIsConnected ? "connected" : "not connected";

                    if (notifyThreadSerialNo > 0)
                    {
                        var lastConnectDate = AllarenDataHelper.ToString(AllarenStatistics.NotifyThreadLastConnectDate);
                        text = $"NT: {notifyThreadSerialNo} ({lastConnectDate}) - {status}";
                    }
                    else
                        text = "NT: never";
                    break;

                // Reached only for a stored value outside the enum. The caption then stays as it
                // was and nothing is notified.
                default:
                    return;
            }

            if (ticks != null)
                m_lastValue = new[] { ticks.Value };

            // A delta is shown only when a baseline exists, both arrays have the same length and
            // at least one value differs. If nothing has changed, the plain caption is shown.
            if (m_snapValue != null && m_lastValue != null && m_snapValue.Length == m_lastValue.Length && !m_snapValue.SequenceEqual(m_lastValue))
            {
                text += " (";

                for (var i = 0; i < m_snapValue.Length; i++)
                {
                    if (i > 0)
                        text += ", ";

                    // For example, a memory snapshot of [100 MB, 50 MB] and current values of [130
                    // MB, 40 MB] give deltas of +30 MB and -10 MB.
                    var value = m_lastValue[i] - m_snapValue[i];
                    // Only positive deltas get an explicit "+". Zero and negative values get no
                    // added sign here.
                    text += value > 0 ? "+" : "";

                    // Memory deltas use the memory formatter. The first element of the three
                    // statistics readouts is a time in ticks, so it uses the time formatter. Every
                    // other delta is a grouped number.
                    if (m_diagnosticType == DiagnosticType.Memory)
                        text += AllarenStatistics.GetMemoryString(value);
                    else if (i == 0 && m_diagnosticType.In(DiagnosticType.DatabaseTimeQueriesRows, DiagnosticType.DatabaseTimeQueriesRowsForMainThread, DiagnosticType.DatabaseTimeQueriesRowsForBackgroundThreads))
                        text += AllarenStatistics.GetTimeString(value);
                    else
                        text += value.ToString("N0", nfi);
                }

                text += ")";
            }

            if (text != m_caption)
            {
                m_caption = text;
                OnCommandChanged();
            }
        }

        /// <summary>
        /// Builds a read-only list of queries, longest first, for the current readout and opens it
        /// as a view. An empty list opens nothing, and other readouts fall through without action.
        /// </summary>
        void ShowDetails()
        {
            switch (m_diagnosticType)
            {
                case DiagnosticType.DatabaseCurrentQueries:
                    // For running queries the duration is measured from each start up to now, and
                    // no stack trace is available.
                    var qLongestQueriesItems = DbManager.CurrentExecutingQueries.Select(x => new QueryDetails(DateTime.Now - x.Start, DbManager.GetUnsafeQueryString(x.Query), null)).OrderByDescending(x => x.Duration).ToList();
                    if (qLongestQueriesItems.Count == 0)
                        return;

                    AllarenUIManager.ShowView(new QueryListViewModel(qLongestQueriesItems));
                    break;

                case DiagnosticType.DatabaseLongestQueries:
                    // For recorded longest queries, the stored duration and stack trace are used
                    // as given.
                    var longestQueriesItems = DbManager.LongestExecutingQueries.Select(x => new QueryDetails(x.Duration, DbManager.GetUnsafeQueryString(x.Query), x.StackTrace)).OrderByDescending(x => x.Duration).ToList();
                    if (longestQueriesItems.Count == 0)
                        return;

                    AllarenUIManager.ShowView(new QueryListViewModel(longestQueriesItems));
                    break;
            }
        }

        #region Nested Types

        /// <summary>
        /// View model whose single list property is shown as a read-only details list without a
        /// menu.
        /// </summary>
        class QueryListViewModel
        {
            [UIList(UIListViewType.Details, ReadOnly = true, Editable = false, ShowMenu = false)]
            public System.Collections.Generic.IList<QueryDetails> Queries { get; }

            public QueryListViewModel(System.Collections.Generic.IList<QueryDetails> queries) => Queries = queries;
            public override string ToString() => "Queries";
        }

        class QueryDetails
        {
            [UILayout(343)]
            [UIStatic(TextProperty = nameof(DurationText), HorizontalAlignment = UIAlignment.End)]
            public TimeSpan Duration { get; }
            /// <summary>
            /// The UIStatic attribute on Duration takes its text from this property, so the
            /// duration is shown in the app's time format and aligned to the end.
            /// </summary>
            public string DurationText => AllarenStatistics.GetTimeString(Duration.Ticks);

            [UIListColumn(348)]
            [UILayout(349, RowSizeMode = SizeMode.AutoSize)]
            [UIString(UIStringType.MultiLine)]
            public string Query { get; }

            [UILayout(353, RowSizeMode = SizeMode.AutoSize)]
            [UIString(UIStringType.MultiLine)]
            public string StackTrace { get; }
            /// <summary>
            /// False for running-query rows, which are always built with a null stack trace.
            /// </summary>
            public bool StackTraceCanRead => !string.IsNullOrEmpty(StackTrace);

            public QueryDetails(TimeSpan duration, string query, string stackTrace)
            {
                Duration = duration;
                Query = query;
                StackTrace = stackTrace;
            }
        }

        #endregion
    }
}

/*
 * Holds one process-wide set of database services behind a lock: the reconnecting link provider, a
 * plain provider for cursors, a lazily built cursor manager and a lazily built notify manager.
 * Initialize replaces them all, and any member that needs the provider initializes from the
 * environment on first use. Each query run through the link wrapper is registered here while it
 * runs, then ranked among the ten longest by duration. Values about the database itself are read
 * and written as JSON rows of the settings table under a fixed owner type and context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using FenraNix.DB;
using FenraNix.DB.Postgres;
using Newtonsoft.Json;

namespace Zalledor.Data.DB
{
    /// <summary>
    /// The program's database: links, queries, cursors, LISTEN/NOTIFY, the version of the
    /// database against the program's and the reconnection after a dropped connection.
    /// Initialize connects to the database the connection string names (by default the PG*
    /// environment variables, see PgSqlLinkProvider.CreateConnectionString); the core's stores
    /// (settings, rights) use the same database from then on.
    /// </summary>
    public static class DbManager
    {
        /// <summary>
        /// Where the database's own values (version, patch, service mode, kind) are kept in the
        /// settings table.
        /// </summary>
        internal const string InfoOwnerType = "Global";
        /// <summary>
        /// Together with InfoOwnerType and an empty owner_id, this forms the key prefix of every
        /// database-information row.
        /// </summary>
        internal const string InfoContext = "Zalledor.Data.DB.DbManager";

        /// <summary>
        /// Size of the longest-queries list kept by OnQueryFinished.
        /// </summary>
        private const int LongestQueriesCount = 10;

        /// <summary>
        /// Guards initialization, the lazy managers and the Query event's handler list.
        /// </summary>
        private static readonly object s_sync = new object();
        /// <summary>
        /// Used as a set, with null values. Keys compare by reference, so each ExecutingQuery
        /// instance is its own entry.
        /// </summary>
        private static readonly Dictionary<ExecutingQuery, object> s_executing = new Dictionary<ExecutingQuery, object>();
        private static readonly List<ExecutedQuery> s_longest = new List<ExecutedQuery>();
        private static AllarenDbLinkProvider s_provider;
        /// <summary>
        /// A plain provider without the per-thread sharing or reconnect handling, used only by the
        /// cursor manager.
        /// </summary>
        private static PgSqlLinkProvider s_cursorsProvider;
        private static DbQueryCursorManager s_cursorManager;
        private static PgSqlNotifyManager s_notifyManager;
        private static EventHandler<DbLinkQueryExecutedEventArgs> s_query;

        public static string ConnectionString { get; private set; }
        /// <summary>
        /// This program's own id, e.g. for its command channel "lc_commands_&lt;id&gt;".
        /// </summary>
        public static string ProgramInstanceId { get; } = Guid.NewGuid().ToString("N");

        #region Initialization

        public static void Initialize() => Initialize(PgSqlLinkProvider.CreateConnectionString());
        /// <summary>
        /// The notify and cursor managers are dropped so they are built again against the new
        /// connection string. Query subscribers stay, since they hang on s_query rather than on the
        /// provider.
        /// </summary>
        public static void Initialize(string connectionString)
        {
            lock (s_sync)
            {
                s_notifyManager?.Dispose();
                s_notifyManager = null;
                s_cursorManager = null;

                ConnectionString = connectionString;
                s_provider = new AllarenDbLinkProvider(connectionString);
                s_provider.QueryExecuted += OnQueryExecuted;
                s_cursorsProvider = new PgSqlLinkProvider(connectionString);
                // Points the core's stores at the same provider.
                CoreDb.Provider = s_provider;
            }
        }

        private static AllarenDbLinkProvider Provider
        {
            get
            {
                // First use without an explicit Initialize connects from the environment's
                // connection string.
                if (s_provider == null)
                    Initialize();
                return s_provider;
            }
        }

        #endregion
        #region Links and queries

        public static IDbLinkProvider LinkProvider => Provider;
        public static IDbLinkProvider LinkProviderForCursors
        {
            get
            {
                // Touching Provider makes sure initialization has run, so s_cursorsProvider is
                // set.
                _ = Provider;
                return s_cursorsProvider;
            }
        }
        public static IDbCursorManager CursorManager
        {
            get
            {
                // Built at most once per initialization, under the lock.
                lock (s_sync)
                    return s_cursorManager ?? (s_cursorManager = new DbQueryCursorManager(LinkProviderForCursors));
            }
        }
        /// <summary>
        /// No replica is configured: null.
        /// </summary>
        public static IDbLinkProvider ReplicatedDbLinkProvider => null;
        public static IDbCursorManager ReplicatedDbCursorManager => null;

        /// <summary>
        /// On a thread that already holds a link, the new one shares that thread's connection.
        /// </summary>
        public static IDbLink CreateLink() => Provider.CreateLink();

        public static QueryResult Execute(object query)
        {
            // Disposing the link releases this thread's connection when it held the last
            // reference.
            using (var link = CreateLink())
                return link.Execute(query);
        }
        public static QueryResult Execute(string query, params object[] args)
        {
            using (var link = CreateLink())
                return link.Execute(query, args);
        }
        /// <summary>
        /// One object per row (see QueryResult.ToObjects).
        /// </summary>
        public static IList<T> Execute<T>(object query) => Execute(query).ToObjects<T>();
        public static IList<T> Execute<T>(string query, params object[] args) => Execute(query, args).ToObjects<T>();

        public static int ExecuteNonQuery(string query, params object[] args)
        {
            using (var link = CreateLink())
                return link.ExecuteNonQuery(query, args);
        }
        public static T ExecuteScalar<T>(string query, params object[] args)
        {
            using (var link = CreateLink())
                return link.ExecuteScalar<T>(query, args);
        }

        /// <summary>
        /// Raised after each query of the program's links (the sender is the connection context).
        /// </summary>
        public static event EventHandler<DbLinkQueryExecutedEventArgs> Query
        {
            add { lock (s_sync) s_query += value; }
            remove { lock (s_sync) s_query -= value; }
        }

        /// <summary>
        /// The query's text with its values written in, for logs and diagnostics only.
        /// </summary>
        public static string GetUnsafeQueryString(object query)
        {
            if (query == null)
                return null;
            var resolver = Provider.QueryResolver;
            return resolver.GetQuery(query).GetUnsafeEscapeString(resolver);
        }

        public static IPAddress ClientIp
        {
            get
            {
                // inet_client_addr is null over a Unix-domain socket, so such a connection reports
                // loopback, as does an unparsable address.
                var address = ExecuteScalar<string>("SELECT host(inet_client_addr())");
                return address != null && IPAddress.TryParse(address, out var ip) ? ip : IPAddress.Loopback;
            }
        }

        private static void OnQueryExecuted(object sender, DbLinkQueryExecutedEventArgs e)
        {
            AllarenStatistics.TotalDatabaseQueryCount++;
            AllarenStatistics.TotalDatabaseQueriesTicks += e.Duration.Ticks;
            // A query reporting no row count adds 0.
            AllarenStatistics.TotalDatabaseQueriesRows += e.RowCount ?? 0;
            // Queries on the main thread also count in the separate main-thread totals.
            if (ApplicationInfo.MainThread == Thread.CurrentThread)
            {
                AllarenStatistics.TotalDatabaseMainThreadQueryCount++;
                AllarenStatistics.TotalDatabaseMainThreadQueriesTicks += e.Duration.Ticks;
                AllarenStatistics.TotalDatabaseMainThreadQueriesRows += e.RowCount ?? 0;
            }

            // Forwarded after the statistics are updated, with the provider's sender left
            // unchanged.
            s_query?.Invoke(sender, e);
        }

        #endregion
        #region Executing queries

        /// <summary>
        /// The queries running now.
        /// </summary>
        public static ExecutingQuery[] CurrentExecutingQueries
        {
            // A copy, so callers can enumerate it while queries start and finish.
            get { lock (s_executing) return s_executing.Keys.ToArray(); }
        }
        /// <summary>
        /// The longest queries run so far, with where they were run from.
        /// </summary>
        public static ExecutedQuery[] LongestExecutingQueries
        {
            get { lock (s_longest) return s_longest.ToArray(); }
        }
        public static TimeSpan LongestExecutingQueryTime
        {
            get { lock (s_longest) return s_longest.Count == 0 ? TimeSpan.Zero : s_longest.Max(x => x.Duration); }
        }

        internal static ExecutingQuery OnQueryStarting(object query)
        {
            // Local time, used only to work out the duration in OnQueryFinished.
            var entry = new ExecutingQuery(DateTime.Now, query);
            lock (s_executing)
                s_executing[entry] = null;
            return entry;
        }
        internal static void OnQueryFinished(ExecutingQuery entry)
        {
            lock (s_executing)
                s_executing.Remove(entry);

            var duration = DateTime.Now - entry.Start;
            lock (s_longest)
            {
                // A query no longer than the shortest kept one is skipped once the list is full.
                // Example: with ten kept and the shortest at 2 s, a 2 s query is skipped, while a
                // 3 s query is added and the 2 s one is removed.
                if (s_longest.Count >= LongestQueriesCount && s_longest.Min(x => x.Duration) >= duration)
                    return;

                // Skips this method's frame and its caller's, without file and line information.
                s_longest.Add(new ExecutedQuery(duration, entry.Query, new StackTrace(2, false).ToString()));
                if (s_longest.Count > LongestQueriesCount)
                    s_longest.Remove(s_longest.OrderBy(x => x.Duration).First());
            }
        }

        #endregion
        #region Notifications

        /// <summary>
        /// LISTEN/NOTIFY over its own connection.
        /// </summary>
        public static PgSqlNotifyManager NotifyManager
        {
            get
            {
                _ = Provider;
                lock (s_sync)
                {
                    if (s_notifyManager == null)
                    {
                        // Uses its own connection from the connection string, separate from the
                        // shared links. It is built once per initialization, and each notification
                        // it receives bumps a counter.
                        s_notifyManager = new PgSqlNotifyManager(ConnectionString);
                        s_notifyManager.Notification += (s, e) => AllarenStatistics.TotalDatabaseGlobalNotifyReceived++;
                    }
                    return s_notifyManager;
                }
            }
        }

        #endregion
        #region Reconnection

        /// <summary>
        /// Raised before each attempt to connect again after the connection was lost.
        /// </summary>
        public static event EventHandler<DbLinkReconnectEventArgs> Reconnecting;
        /// <summary>
        /// Raised once the connection is back.
        /// </summary>
        public static event EventHandler Reconnected;

        /// <summary>
        /// 1 s before the first attempt, then 1 s more for each, at most 10 s.
        /// </summary>
        internal static TimeSpan GetReconnectDelay(int attempt) => TimeSpan.FromSeconds(Math.Min(attempt + 1, 10));

        /// <summary>
        /// The sender is null because the events are static.
        /// </summary>
        internal static void OnReconnecting(DbLinkReconnectEventArgs e) => Reconnecting?.Invoke(null, e);
        internal static void OnReconnected() => Reconnected?.Invoke(null, EventArgs.Empty);

        #endregion
        #region Database information

        /// <summary>
        /// The program version the database's structure was last created or upgraded for.
        /// </summary>
        public static DateTime AllarenDatabaseVersion => GetInfo("AllarenDatabaseVersion", DateTime.MinValue);
        public static int AllarenDatabasePatch => GetInfo("AllarenDatabasePatch", 0);
        /// <summary>
        /// True when either the version or the patch differs. A database with no stamp reads
        /// DateTime.MinValue and so counts as different.
        /// </summary>
        public static bool IsAllarenDatabaseVersionDifferentThenAppVersion => AllarenDatabaseVersion != ApplicationInfo.AllarenBuildVersion || AllarenDatabasePatch != ApplicationInfo.AllarenPatchVersion;

        /// <summary>
        /// The database is held by a service operation (upgrade, cleanup).
        /// </summary>
        public static bool IsServiceMode => GetInfo("ServiceMode", false);
        /// <summary>
        /// Each of these three properties runs its own query. With no stored kind, the database
        /// counts as Normal.
        /// </summary>
        public static bool IsDevelopersDatabase => GetInfo("DatabaseKind", DatabaseKind.Normal) == DatabaseKind.Developers;
        public static bool IsTestingDatabase => GetInfo("DatabaseKind", DatabaseKind.Normal) == DatabaseKind.Testing;
        public static bool IsManufacturerDatabase => GetInfo("DatabaseKind", DatabaseKind.Normal) == DatabaseKind.Manufacturer;

        internal static T GetInfo<T>(string name, T defaultValue)
        {
            // Exactly one row per name is matched. A missing row yields the default, and a present
            // row is deserialized from JSON into T.
            var json = ExecuteScalar<string>("SELECT value FROM settings WHERE owner_type = {0} AND owner_id = '' AND context = {1} AND name = {2}", InfoOwnerType, InfoContext, name);
            return json == null ? defaultValue : JsonConvert.DeserializeObject<T>(json);
        }
        internal static void SetInfo(IDbLink link, string name, object value)
        {
            // Upserts on the four-column key, which needs a matching unique constraint for ON
            // CONFLICT. It runs on the caller's link, so it joins that link's transaction, and an
            // update also refreshes modified.
            link.ExecuteNonQuery("INSERT INTO settings (owner_type, owner_id, context, name, value) VALUES ({0}, '', {1}, {2}, {3}) " +
                "ON CONFLICT (owner_type, owner_id, context, name) DO UPDATE SET value = EXCLUDED.value, modified = now()",
                InfoOwnerType, InfoContext, name, JsonConvert.SerializeObject(value));
        }

        #endregion
    }

    /// <summary>
    /// What a database is kept for.
    /// </summary>
    public enum DatabaseKind
    {
        /// <summary>
        /// The kind assumed when the database stores none.
        /// </summary>
        Normal,
        Developers,
        Testing,
        Manufacturer
    }

    /// <summary>
    /// Has no equality override, so it is matched by reference as a key in the running-query set.
    /// </summary>
    public sealed class ExecutingQuery
    {
        public DateTime Start { get; }
        public object Query { get; }

        internal ExecutingQuery(DateTime start, object query)
        {
            Start = start;
            Query = query;
        }
    }

    /// <summary>
    /// An entry in the longest-queries list, with the stack from which the query was run.
    /// </summary>
    public sealed class ExecutedQuery
    {
        public TimeSpan Duration { get; }
        public object Query { get; }
        public string StackTrace { get; }

        internal ExecutedQuery(TimeSpan duration, object query, string stackTrace)
        {
            Duration = duration;
            Query = query;
            StackTrace = stackTrace;
        }
    }

    public class DbLinkReconnectEventArgs : EventArgs
    {
        /// <summary>
        /// 0 for the first attempt.
        /// </summary>
        public int ReconnectAttempt { get; }
        /// <summary>
        /// The wait that the reconnect loop sleeps right after raising Reconnecting.
        /// </summary>
        public TimeSpan TimeToNextReconnect { get; }

        public DbLinkReconnectEventArgs(int reconnectAttempt, TimeSpan timeToNextReconnect)
        {
            ReconnectAttempt = reconnectAttempt;
            TimeToNextReconnect = timeToNextReconnect;
        }
    }
}

using System;
using System.Diagnostics;
using System.Threading;
using Zalledor.Data.DB;

namespace Zalledor.Services.Net
{
    /// <summary>
    /// Measures the database's round trip: while running, it sends a trivial query every
    /// <see cref="Interval"/> and gathers the times in <see cref="Info"/>.
    /// </summary>
    public class DbPingService : ELMEVEX.Threading.Service
    {
        private Timer _timer;

        public TimeSpan Interval { get; }
        public DbPingInfo Info { get; private set; } = new DbPingInfo();

        public DbPingService() : this(TimeSpan.FromSeconds(5))
        {
        }
        public DbPingService(TimeSpan interval)
        {
            Interval = interval;
        }

        /// <summary>
        /// Starts the statistics again.
        /// </summary>
        public void ResetInfo() => Info = new DbPingInfo();

        /// <summary>
        /// One round trip, added to the statistics; a failed one counts as a failure.
        /// </summary>
        public void Ping()
        {
            var info = Info;
            var stopwatch = Stopwatch.StartNew();
            try
            {
                DbManager.ExecuteScalar<int>("SELECT 1");
                info.Add(stopwatch.Elapsed);
            }
            catch (Exception)
            {
                info.AddFailure();
            }
        }

        protected override void OnStart() => _timer = new Timer(_ => Ping(), null, TimeSpan.Zero, Interval);
        protected override void OnStop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>
    /// Round-trip statistics of <see cref="DbPingService"/>.
    /// </summary>
    public class DbPingInfo
    {
        private readonly object _sync = new object();

        public int Count { get; private set; }
        public int Failures { get; private set; }
        public TimeSpan Last { get; private set; }
        public TimeSpan Max { get; private set; }
        public TimeSpan Total { get; private set; }
        public TimeSpan Average => Count == 0 ? TimeSpan.Zero : TimeSpan.FromTicks(Total.Ticks / Count);

        /// <summary>
        /// e.g. "Ping: 3 ms (avg 4 ms, max 12 ms)", with the failures when there were any; null
        /// before the first ping.
        /// </summary>
        public string Summary
        {
            get
            {
                lock (_sync)
                {
                    if (Count == 0 && Failures == 0)
                        return null;
                    var text = $"Ping: {Last.TotalMilliseconds:0} ms (avg {Average.TotalMilliseconds:0} ms, max {Max.TotalMilliseconds:0} ms)";
                    return Failures > 0 ? text + $", errors: {Failures}" : text;
                }
            }
        }

        internal void Add(TimeSpan time)
        {
            lock (_sync)
            {
                Count++;
                Last = time;
                Total += time;
                if (time > Max)
                    Max = time;
            }
        }
        internal void AddFailure()
        {
            lock (_sync)
                Failures++;
        }
    }
}

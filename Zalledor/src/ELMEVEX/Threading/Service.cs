using System.Collections.Generic;

namespace ELMEVEX.Threading
{
    /// <summary>
    /// A background service of the program. A started service is listed in
    /// <see cref="Services"/> until it is stopped.
    /// </summary>
    public abstract class Service
    {
        private static readonly object s_sync = new object();
        private static readonly List<Service> s_services = new List<Service>();

        /// <summary>
        /// The running services (a copy).
        /// </summary>
        public static IList<Service> Services
        {
            get
            {
                lock (s_sync)
                    return s_services.ToArray();
            }
        }

        public bool IsRunning { get; private set; }

        public void Start()
        {
            lock (s_sync)
            {
                if (IsRunning)
                    return;
                OnStart();
                IsRunning = true;
                s_services.Add(this);
            }
        }
        public void Stop()
        {
            lock (s_sync)
            {
                if (!IsRunning)
                    return;
                s_services.Remove(this);
                IsRunning = false;
            }
            OnStop();
        }

        protected abstract void OnStart();
        protected abstract void OnStop();
    }
}

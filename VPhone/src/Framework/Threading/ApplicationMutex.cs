using System;
using System.Reflection;
using System.Threading;

namespace VPhone.Framework.Threading
{
    /// <summary>
    /// A named mutex keeping one instance of the program per context: Local per session, Global
    /// per machine. HasHandle tells whether this instance holds it.
    /// </summary>
    public sealed class ApplicationMutex : IDisposable
    {
        private readonly Mutex m_mutex;

        public bool HasHandle { get; }

        public ApplicationMutex(Assembly assembly, string context, ApplicationMutexInstanceLevel level)
        {
            AllarenGuard.ArgumentNotNull(assembly, nameof(assembly));

            var name = $"{(level == ApplicationMutexInstanceLevel.Global ? "Global" : "Local")}\\{assembly.GetName().Name}_{context}";
            m_mutex = new Mutex(false, name);
            try
            {
                HasHandle = m_mutex.WaitOne(0, false);
            }
            catch (AbandonedMutexException)
            {
                HasHandle = true;
            }
        }

        public void Dispose()
        {
            if (HasHandle)
                m_mutex.ReleaseMutex();
            m_mutex.Dispose();
        }
    }
}

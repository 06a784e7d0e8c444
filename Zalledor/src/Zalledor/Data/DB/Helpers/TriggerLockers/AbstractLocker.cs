/*
 * Wraps a native CCommonLocker pointer and forwards the lock state query and the lock request to
 * native calls. Lock refuses to lock twice. Both disposal paths end in DisposeIt(true).
 */
using System;

namespace Zalledor.Data.DB.Helpers.TriggerLockers
{
    using Internal.Exceptions;
    using System.Runtime.ExceptionServices;
    public abstract unsafe partial class AbstractLocker: ILocker
    {
        private CCommonLocker* m_locker;

        public AbstractLocker( CCommonLocker* locker )
        {
            this.m_locker = locker;
        }
        public virtual bool IsLocked
        {
          get
          {
              // Queries the native state on every access; no lock state is cached on the managed
              // side.
              bool result =Module1.__clrHandle2_CommonLocker_isLocked (m_locker);
              GC.KeepAlive(this);
              return result;          
          }
        }

        public virtual void Lock()
        {
            // Checked first, so a second Lock without an intervening unlock throws before the
            // native lock call runs.
            if (Module1.__clrHandle2_CommonLocker_isLocked (m_locker))
                throw new InvalidOperationException("Operacja blokowania zostala juz wykonana!");
            // A false result from the native call is reported as an exception rather than
            // returned.
            if (!Module1.__clrHandle2_CommonLocker_lock (m_locker))
                throw new InvalidOperationException("Operacja blokowania nie zostala wykonana z nieznanych powodow!");
            GC.KeepAlive(this);

        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches reach DisposeIt(true), through __nc__Dispose or through
            // ReleaseResources, so DisposeIt always receives true whichever way disposal was
            // triggered.
            if (disposing)
            {
                __nc__Dispose();
            }
            else
            {
                ReleaseResources();
            }
        }

        private void __nc__Dispose()
        {
            DisposeIt(true);
        }

        private void ReleaseResources()
        {
            DisposeIt(true);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

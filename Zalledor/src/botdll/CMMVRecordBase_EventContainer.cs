/*
 * Holds one econtainer_t, created and initialised in the constructor and torn down through
 * UninstallHandler, whether disposal comes from Dispose or from the finalizer.
 */
using System;
using System.Runtime.ExceptionServices;

namespace botdll
{
    #region CMM record container

    /// <summary>
    /// Managed holder of an econtainer_t
    /// </summary>
    class CMMVRecordBase_EventContainer : IDisposable
    {
        #region _ctor_

        /// <summary>
        /// Default object constructor
        /// </summary>
        public unsafe CMMVRecordBase_EventContainer()
        {
            this.m_event = new econtainer_t();
            // The container is initialised right after creation, so deinit in UninstallHandler
            // always pairs with this call.
            this.m_event.init(false);
            GC.KeepAlive(this);
        }

        #endregion

        #region IDispose service

        ~CMMVRecordBase_EventContainer()
        {
            this.Dispose(false);
        }
        public void Dispose()
        {
            this.Dispose(true);
            // Cleanup has already run here, so the finalizer is suppressed and does not repeat it.
            GC.SuppressFinalize(this);
        }
        private void _dtor()
        { 
            this.UninstallHandler();
        }
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool manual) 
        { 
            this.UninstallHandler();
        }
        #endregion
        #region Referenced container deinstall
        private void UninstallHandler()
        {
            var unmevent = this.m_event;
            if (unmevent != null) 
            {
                {   //unmevent: deinit
                    // Teardown runs deinit first and only then releases the container.
                    unmevent.deinit();

                    //unmevent: release
                    unmevent.Dispose(); 
                } 
                // Clearing the field makes later calls skip the block, so Dispose followed by
                // finalization releases the container once.
                this.m_event = null;
            }
            // Keeps this object reachable until cleanup finishes, so its finalizer cannot start
            // while the block above is still running.
            GC.KeepAlive(this);
        }
        #endregion

        public unsafe econtainer_t m_event;
    }

    #endregion
}

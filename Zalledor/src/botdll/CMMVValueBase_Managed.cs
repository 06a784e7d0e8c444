/*
 * Tracks whether one value item has changed by combining a flag with the item's own
 * IsValueChanged. The flag is set by a handler that receives the owner's ValueItemChanged events.
 * That handler keeps only events naming the tracked item and also signals an optional group mask.
 * Disposal, manual or by finalizer, goes through UninstallHandler: it disposes the mask and
 * detaches any stored handler from the item's owner, clearing each field so a repeated call does
 * nothing.
 */
using Zalledor.Data.DT.MultiValues;
using Zalledor.Logic.Modules.Unmanaged;
using System;
using System.Runtime.ExceptionServices;

namespace botdll
{
    #region CMM value base

    /// <summary>
    /// Managed tracker of value item changes
    /// </summary>
    unsafe class CMMVValueBase_Managed : IDisposable
    {
        #region _ctor_

        /// <summary>
        /// Default object constructor
        /// </summary>
        public CMMVValueBase_Managed()
        {
            this.m_onChanged = null;
            this.m_isChanged = false;
        }

        #endregion

        #region IDispose service

        ~CMMVValueBase_Managed()
        {
            this.Dispose(false);
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void _dtor()
        {
            this.UninstallHandler();
        }
        private void _end()
        {
            this.UninstallHandler();
        }
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool manual)
        {
            // Manual and finalizer disposal run the same cleanup; the manual flag does not change
            // the steps.
            this.UninstallHandler();
        }
        #endregion

        public IDTMVValueItem m_item;

        #region Value reading

        public bool IsChanged()
        {
            // True when the handler has seen a change event for this item, or when the item itself
            // reports a change. m_item must be set before calling.
            return (this.m_isChanged || this.m_item.IsValueChanged);
        }

        #endregion
        #region Referenced control block deinstall

        private void UninstallHandler()
        {
            var mask = this.m_onChanged;
            if (mask != null)
            {
                mask.Dispose();
                this.m_onChanged = null;
            }

            // The field is cleared before unsubscribing, so a second call skips this block even if
            // the unsubscribe throws.
            if (this.m_handler != null)
            {
                var handler = this.m_handler;               //EventHandler<ValueItemChangedEventArgs>
                this.m_handler = null;

                // The handler is removed through m_item.Owner, so m_item must still be set when
                // cleanup runs.
                this.m_item.Owner.ValueItemChanged -= handler;
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region Event handler

        private void OnValueItemChanged(object sender, ValueItemChangedEventArgs e)
        {
            // The owner raises one event for all of its items, so only events naming the tracked
            // item count.
            if (e.IsItemChanged(this.m_item))
            {
                this.m_isChanged = true;
                var mask = this.m_onChanged;
                if (mask != null)
                {
                    // Signals the mask so waiters on the group learn of the change alongside the
                    // flag.
                    mask.Set();
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region Private members
        /// <summary>
        /// Optional group mask signalled on each change and disposed during cleanup; null means no
        /// signal is sent.
        /// </summary>
        private CM_GroupMask m_onChanged;
        private bool m_isChanged;
        private EventHandler<ValueItemChangedEventArgs> m_handler;
        #endregion
    }

    #endregion
}

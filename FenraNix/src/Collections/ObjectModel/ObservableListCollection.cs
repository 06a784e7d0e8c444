/*
 * Turns each change reported by the base list into a CollectionChanged event. While notifications
 * are suspended, a change only sets a flag, and the outermost resume turns that flag into one
 * Reset. Suspension is counted, so nested Suspend and Resume pairs work, and
 * SuspendCollectionChangedScope pairs them through a using block.
 */
using System;
using System.Collections.Specialized;

namespace FenraNix.Collections.ObjectModel
{
    /// <summary>
    /// ListCollection that raises CollectionChanged. While suspended, changes are only noted;
    /// the last resume raises one Reset for them unless told to skip it.
    /// </summary>
    public class ObservableListCollection<T> : ListCollection<T>, INotifyCollectionChanged
    {
        private int _suspendCount;
        /// <summary>
        /// Set by any change made while suspended, and cleared by the resume that brings the count
        /// back to zero.
        /// </summary>
        private bool _pendingChange;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool IsCollectionChangedSuspended => _suspendCount > 0;

        public void SuspendCollectionChanged()
        {
            _suspendCount++;
        }
        public void ResumeCollectionChanged(bool skipNotification = false)
        {
            if (_suspendCount == 0)
                throw new InvalidOperationException("Collection changed notifications are not suspended.");

            // Inner resumes only lower the count. After two suspends, the first resume returns
            // here and the second may raise the event.
            if (--_suspendCount > 0)
                return;

            var pending = _pendingChange;
            // The flag is cleared whether or not the Reset is raised, so changes skipped with
            // skipNotification are never reported later.
            _pendingChange = false;

            if (pending && !skipNotification)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        public IDisposable SuspendCollectionChangedScope()
        {
            SuspendCollectionChanged();
            return new ResumeScope(this);
        }

        /// <summary>
        /// Raises a Reset (noted only while suspended), so views re-read the items.
        /// </summary>
        public void CallReset() => OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        /// <summary>
        /// The parameterless hook runs before the event, so subclass code in it has run before any
        /// handler sees the change.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged();
            CollectionChanged?.Invoke(this, e);
        }
        private protected override void OnChanged(NotifyCollectionChangedEventArgs e)
        {
            if (IsCollectionChangedSuspended)
                _pendingChange = true;
            else
                OnCollectionChanged(e);
        }

        private sealed class ResumeScope : IDisposable
        {
            private ObservableListCollection<T> _collection;

            public ResumeScope(ObservableListCollection<T> collection)
            {
                _collection = collection;
            }

            public void Dispose()
            {
                _collection?.ResumeCollectionChanged();
                // Clearing the reference makes a second Dispose do nothing instead of resuming
                // twice.
                _collection = null;
            }
        }
    }
}

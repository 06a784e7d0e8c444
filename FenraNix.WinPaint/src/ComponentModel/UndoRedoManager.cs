/*
 * Keeps undo and redo stacks of operations for the objects a manager watches. A static registry of
 * managers lets RegisterAction route each operation to whichever manager watches its owner object.
 * Undo and Redo pop an operation, create its opposite, push that onto the other stack, execute it
 * and shift a position counter. Commit stores that counter so Committed and TryRollback can
 * compare against it; -1 in the stored position marks the committed point as lost. Registering a
 * new operation clears the redo stack, and Dispose leaves the registry and clears both stacks.
 */
using System;
using System.Collections.Generic;
using FenraNix.Collections;
using FenraNix.Utils;

namespace FenraNix.ComponentModel
{
    internal sealed class UndoRedoManager : IDisposable
    {
        /// <summary>
        /// RegisterAction, RemoveWatch and ResetAllManagers search this set; a manager joins on its
        /// first TryAddWatch and leaves on Dispose.
        /// </summary>
        private static readonly HashSet<UndoRedoManager> s_managers = new HashSet<UndoRedoManager>();

        private readonly LimitedStack<UndoRedoOperation> m_undo;
        private readonly LimitedStack<UndoRedoOperation> m_redo;
        private readonly HashSet<Object> m_supportedObjects = new HashSet<Object>();
        /// <summary>
        /// Decides whether Clear disposes stored operations that implement IDisposable; the
        /// constructor overwrites this initializer.
        /// </summary>
        private readonly bool m_disposeActions = true;
        /// <summary>
        /// Rises by one for each registered action or redo and falls by one for each undo.
        /// </summary>
        private int m_currentHistoryPosition;
        /// <summary>
        /// The position saved by the last commit; -1 means that point can no longer be reached.
        /// </summary>
        private int m_orginalHistoryPosition;

        #region Events

        public event UndoRedoManagerStateChangeEventHandler StateChanged;

        #endregion

        #region Properites

        /// <summary>
        /// Static, so turning it off makes RegisterAction ignore operations for every manager; the
        /// static constructor sets it to true.
        /// </summary>
        public static bool Enabled { get; set; }

        public bool CanUndo
        {
            get { return m_undo.Count > 0; }
        }
        public bool CanRedo
        {
            get { return m_redo.Count > 0; }
        }

        public bool Committed
        {
            get { return m_currentHistoryPosition == m_orginalHistoryPosition; }
            set
            {
                // Setting the current value again raises no StateChanged event.
                if (value == Committed) return;

                if (value)
                {
                    m_orginalHistoryPosition = m_currentHistoryPosition;
                    CallStateChange(UndoRedoManagerStateChangeReason.Commit);
                }
                else
                {
                    // Marking the committed point lost makes TryRollback undo the entire history.
                    m_orginalHistoryPosition = -1;
                    CallStateChange(UndoRedoManagerStateChangeReason.SetUncommitted);
                }
            }
        }

        public int MaxHistorySize
        {
            get { return m_undo.Limit; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException();

                if (MaxHistorySize != value)
                    m_undo.Limit = value;
            }
        }
        public IEnumerable<UndoRedoOperation> UndoCollection
        {
            get { return new ReadOnlyProxyEnumerable<UndoRedoOperation>(m_undo); }
        }
        public IEnumerable<UndoRedoOperation> RedoCollection
        {
            get { return new ReadOnlyProxyEnumerable<UndoRedoOperation>(m_redo); }
        }

        #endregion

        #region Constructors

        static UndoRedoManager()
        {
            Enabled = true;
        }

        public UndoRedoManager() : this(100, true)
        {
        }
        public UndoRedoManager(int maxHistoryCount) : this(maxHistoryCount, true)
        {

        }
        public UndoRedoManager(int maxHistoryCount, bool disposeActions)
        {
            // Both stacks report dropped operations to HistoryLimitExceeded, which disposes them.
            m_undo = new LimitedStack<UndoRedoOperation>(maxHistoryCount);
            m_undo.LimitExceeded += HistoryLimitExceeded;
            m_redo = new LimitedStack<UndoRedoOperation>(0);
            m_redo.LimitExceeded += HistoryLimitExceeded;
            m_disposeActions = disposeActions;
            // On a new instance every counter is zero and every collection is empty, so Reset
            // returns early and raises no event.
            Reset();
        }
        ~UndoRedoManager()
        {
            Dispose(false);
        }

        #endregion

        #region Clear

        public void Reset()
        {
            // Already in the initial state: skip the clearing and the Reset event.
            if (m_undo.Count == 0 && m_redo.Count == 0 && m_orginalHistoryPosition == 0 && m_currentHistoryPosition == 0 && m_supportedObjects.Count == 0)
                return;

            Clear();
            m_orginalHistoryPosition = 0;
            m_currentHistoryPosition = 0;
            CallStateChange(UndoRedoManagerStateChangeReason.Reset);
        }
        private void Clear()
        {
            Clear(true, true);
        }
        private void Clear(bool undo, bool redo)
        {
            if (undo)
            {
                // Exceptions from Dispose are swallowed so one failing operation does not stop the
                // clearing.
                if (m_disposeActions)
                    foreach (var action in m_undo)
                        if (action is IDisposable)
                            try { ((IDisposable)action).Dispose(); }
                            catch { }
                m_undo.Clear();
            }
            if (redo)
            {
                if (m_disposeActions)
                    foreach (var action in m_redo)
                        if (action is IDisposable)
                            try { ((IDisposable)action).Dispose(); }
                            catch { }
                m_redo.Clear();
            }
        }

        public static void ResetAllManagers()
        {
            foreach (var m in s_managers)
                m.Reset();
        }

        #endregion

        #region Commited

        public void Commit()
        {
            Committed = true;
        }
        public bool TryRollback()
        {
            // Nothing to roll back; already at the committed position.
            if (Committed) return true;

            // Entire history
            if (m_orginalHistoryPosition == -1)
            {
                // Captured before the loop so the Rollback event fires only if something was
                // undone.
                var run = CanUndo;

                // Undo
                while (CanUndo)
                    UndoRed(true, false);

                if (run)
                    CallStateChange(UndoRedoManagerStateChangeReason.Rollback);

                // Returns false because the lost committed point could not be restored exactly.
                return false;
            }

            // Fetch changes
            while (m_orginalHistoryPosition < m_currentHistoryPosition)
                UndoRed(true, false);

            // Return changes
            while (m_orginalHistoryPosition > m_currentHistoryPosition)
                if (!UndoRed(false, false)) break;

            CallStateChange(UndoRedoManagerStateChangeReason.Rollback);
            return true;
        }

        #endregion

        #region Undo - Redo

        public bool Undo()
        {
            return UndoRed(true, true);
        }
        public bool Redo()
        {
            return UndoRed(false, true);
        }
        private bool UndoRed(bool undo, bool callStateChange)
        {
            var history = undo ? m_undo : m_redo;
            var inverseHistory = !undo ? m_undo : m_redo;

            if (history.Count == 0) return false;

            // Undo first
            var action = history.Pop().CallCreateOposite();

            // Redo then
            inverseHistory.Push(action);
            action.CallExceute();

            // Update position
            m_currentHistoryPosition += undo ? -1 : +1;

            if (callStateChange)
                CallStateChange(undo ? UndoRedoManagerStateChangeReason.AfterUndo : UndoRedoManagerStateChangeReason.AfterRedo);

            return true;
        }

        #endregion

        #region Watch for

        public bool TryAddWatch(object obj)
        {
            // A manager enters the registry on its first watch.
            if (!s_managers.Contains(this))
                s_managers.Add(this);

            // An object may be watched by one manager only, so adding it again, even to this same
            // manager, throws.
            foreach (var manager in s_managers)
                if (manager.m_supportedObjects.Contains(obj))
                    throw new Exception(WinPaint.Resources.Exceptions.ObjectAlreadyRegisterException);

            m_supportedObjects.Add(obj);
            return true;
        }
        public bool RemoveWatch(Object obj)
        {
            return RemoveWatch(obj, true);
        }
        /// <summary>
        /// Searches every registered manager, not only this one, and stops at the first one that
        /// held the object.
        /// </summary>
        public bool RemoveWatch(Object obj, bool ignoreObjectActions)
        {
            foreach (var manager in s_managers)
                if (manager.m_supportedObjects.Remove(obj))
                {
                    if (ignoreObjectActions)
                        manager.IgnoreActionsFor(obj);
                    return true;
                }
            return false;
        }

        public int IgnoreActionsFor(Object obj)
        {
            // Returns the number of operations owned by obj that were removed from both stacks.
            var i = m_undo.Remove(x => x.OwnerObject == obj) +
                    m_redo.Remove(x => x.OwnerObject == obj);

            if (i > 0)
                m_orginalHistoryPosition = -1;

            return i;
        }

        #endregion

        #region Add action

        private void RegisterActionInner(UndoRedoOperation action)
        {
            // Canceling of the changes made ​​after the last commit position
            if (m_currentHistoryPosition != -1)
            {
                // At the stack limit the position counter is left unchanged and the committed
                // point is marked lost; below it, the position advances.
                if (m_undo.Count == m_undo.Limit)
                {
                    // Limit exceeded
                    m_orginalHistoryPosition = -1;
                }
                else
                {
                    m_currentHistoryPosition++;
                }
            }

            // A new operation discards the redo branch, disposing its operations if
            // m_disposeActions is set.
            Clear(false, true);
            m_undo.Push(action);
            CallStateChange(UndoRedoManagerStateChangeReason.DataChanged);
        }

        /// <summary>
        /// Returns false when disabled or when no manager watches the owner; otherwise the first
        /// manager that watches the owner takes the operation.
        /// </summary>
        public static bool RegisterAction(UndoRedoOperation action)
        {
            if (action == null)
                throw new Exception();

            if (!Enabled)
                return false;

            // Check if somebody watching
            foreach (var manager in s_managers)
                if (manager.m_supportedObjects.Contains(action.OwnerObject))
                {
                    manager.RegisterActionInner(action);
                    return true;
                }

            return false;
        }

        #endregion

        private void HistoryLimitExceeded(object sender, EventArgs<UndoRedoOperation> e)
        {
            // Disposes operations dropped by either stack limit whether or not m_disposeActions is
            // set.
            if (e.Value is IDisposable)
                try { ((IDisposable)e.Value).Dispose(); }
                catch { }
        }

        private void CallStateChange(UndoRedoManagerStateChangeReason reason)
        {
            if (StateChanged != null)
                StateChanged(this, new UndoRedoManagerStateEventArgs(reason));
        }

        #region Remove

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            // Uses Clear rather than Reset, so disposal raises no StateChanged event.
            s_managers.Remove(this);
            Clear();
        }

        #endregion
    }
}

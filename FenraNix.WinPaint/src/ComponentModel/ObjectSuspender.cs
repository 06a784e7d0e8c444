/*
 * Counts nested suspensions per object in a static dictionary shared by every ObjectSuspender,
 * with all access done under a lock on that dictionary. Constructing a suspender raises its
 * object's count and disposing it lowers the count. While an object is suspended,
 * ExecuteWhenRelease queues actions for it; otherwise it runs them at once. When the last
 * suspender of an object is disposed, the object's entry is removed and the queued actions run in
 * the order they were added.
 */
using System;
using System.Collections.Generic;
using FenraNix.Utils;

namespace FenraNix.ComponentModel
{
    internal class ObjectSuspender : IDisposable
    {
        /// <summary>
        /// Per-object record; the action list stays null until the first deferred action arrives.
        /// </summary>
        private class Data
        {
            public List<Action> ActionsToExecuteAfterRelease { get; set; }
            public int SuspendedCount { get; set; }
        }

        /// <summary>
        /// An entry exists only while its object's count is above zero.
        /// </summary>
        private static readonly Dictionary<object, Data> s_data = new Dictionary<object, Data>();

        private Object m_object;

        #region Ctors

        public ObjectSuspender(Object obj)
        {
            Guard.ArgumentNotNull(obj, "obj");

            m_object = obj;
            lock (s_data)
            {
                // A null result means the object is not suspended yet, so a fresh record is
                // created and the count starts at 1.
                var d = s_data.TryGetValueDefault(obj);
                if (d == null)
                    s_data[obj] = d = new Data();
                d.SuspendedCount++;
            }
        }
        ~ObjectSuspender()
        {
            Dispose(false);
        }

        #endregion

        public static void ExecuteWhenRelease(Object obj, Action action)
        {
            Data data = null;
            lock (s_data)
            {
                data = s_data.TryGetValueDefault(obj);
                if (data != null)
                {
                    if (data.ActionsToExecuteAfterRelease == null)
                        data.ActionsToExecuteAfterRelease = new List<Action>();

                    // Delegate equality compares target and method, so the same delegate
                    // registered twice during one suspension runs once.
                    if (!data.ActionsToExecuteAfterRelease.Contains(action))
                        data.ActionsToExecuteAfterRelease.Add(action);
                    return;
                }
            }

            // Runs synchronously, outside the lock, when the object is not suspended.
            action();
        }

        #region Remove

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            lock (s_data)
            {
                // m_object is nulled by the first disposal, so later Dispose calls and the
                // finalizer do nothing.
                if (m_object == null) return;

                var obj = s_data[m_object];
                var data = obj;
                // Example: with two suspenders alive, the first disposal drops the count from 2 to
                // 1 and returns without running actions.
                if (--data.SuspendedCount > 0)
                {
                    // There is still a lock
                    m_object = null;
                    return;
                }

                // The entry is removed before the actions run, so an action calling
                // ExecuteWhenRelease for this object runs immediately instead of being queued.
                s_data.Remove(m_object);
                try
                {
                    if (obj.ActionsToExecuteAfterRelease != null)
                        foreach (var a in obj.ActionsToExecuteAfterRelease)
                            a();
                }
                finally
                {
                    // An action that throws stops the remaining actions, but m_object is still
                    // cleared.
                    m_object = null;
                }
            }
        }

        #endregion
    }
}

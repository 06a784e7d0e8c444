using System;
using System.Collections.Generic;
using System.Threading;

namespace FenraNix.Threading
{
    /// <summary>
    /// Synchronization context for a thread without a message loop: Post and Send queue the
    /// callbacks, and Wait runs them on the waiting thread for as long as its condition holds.
    /// </summary>
    public class BlockingSynchronizationContext : SynchronizationContext
    {
        private readonly Queue<Action> _queue = new Queue<Action>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
            {
                _queue.Enqueue(() => d(state));
                Monitor.PulseAll(_queue);
            }
        }
        /// <summary>
        /// Runs the callback at once when called from inside Wait; otherwise queues it and blocks
        /// until Wait has run it.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Current == this)
            {
                d(state);
                return;
            }

            Exception exception = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { exception = e; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }

            if (exception != null)
                throw new System.Reflection.TargetInvocationException(exception);
        }
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs queued callbacks on this thread while <paramref name="condition"/> is true. The
        /// condition is checked again after each callback and at least every 50 ms.
        /// </summary>
        public void Wait(Func<bool> condition)
        {
            if (condition == null)
                throw new ArgumentNullException(nameof(condition));

            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                while (condition())
                {
                    Action action = null;
                    lock (_queue)
                    {
                        if (_queue.Count > 0)
                            action = _queue.Dequeue();
                        else
                            Monitor.Wait(_queue, 50);
                    }

                    action?.Invoke();
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}

/*
 * Runs posted callbacks one at a time on whichever thread calls BeginMessageLoop. Post queues a
 * callback under a lock and signals an event. The loop takes one item per pass, runs it, and
 * blocks on the event while the queue is empty. EndMessageLoop is itself a queued callback, so the
 * loop stops only after everything posted before it has run.
 */
namespace ClearMem
{
    using System;
    using System.Threading;
    using System.Collections.Generic;
    
    internal class ExclusiveSynchronizationContext : SynchronizationContext
    {
        private bool done;
        public Exception InnerException { get; set; }
        /// <summary>
        /// Auto-reset event: a Set that arrives while the loop is not waiting stays signaled, so a
        /// post made between the empty check and WaitOne still wakes the loop.
        /// </summary>
        readonly AutoResetEvent workItemsWaiting = new AutoResetEvent(false);
        readonly Queue<Tuple<SendOrPostCallback, object>> items =
            new Queue<Tuple<SendOrPostCallback, object>>();

        public override void Send(SendOrPostCallback d, object state)
        {
            throw new NotSupportedException("We cannot send to our same thread");
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (items)
            {
                items.Enqueue(Tuple.Create(d, state));
            }
            workItemsWaiting.Set();
        }

        public void EndMessageLoop()
        {
            Post(_ => done = true, null);
        }

        public void BeginMessageLoop()
        {
            while (!done)
            {
                Tuple<SendOrPostCallback, object> task = null;
                lock (items)
                {
                    if (items.Count > 0)
                    {
                        task = items.Dequeue();
                    }
                }
                if (task != null)
                {
                    task.Item1(task.Item2);
                    // Checked after every item, so the loop stops at the first item that finishes
                    // with this property set.
                    if (InnerException != null) // the method threw an exeption
                    {
                        throw new AggregateException("AsyncHelpers.Run method threw an exception.", InnerException);
                    }
                }
                else
                {
                    workItemsWaiting.WaitOne();
                }
            }
        }

        /// <summary>
        /// Returns this same instance, so every copy feeds the one shared queue.
        /// </summary>
        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}

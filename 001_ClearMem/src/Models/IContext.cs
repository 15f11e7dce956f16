using System;

namespace ClearMem.Models
{
    /// <summary>
    /// The thread that owns the views; work that touches bound collections goes through it.
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// True when the caller already runs on that thread.
        /// </summary>
        bool IsSynchronized { get; }

        /// <summary>
        /// Runs the action on that thread and waits for it.
        /// </summary>
        void Invoke(Action action);

        /// <summary>
        /// Queues the action on that thread and returns at once.
        /// </summary>
        void BeginInvoke(Action action);
    }
}

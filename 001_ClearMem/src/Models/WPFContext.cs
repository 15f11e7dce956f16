/*
 * Captures the Dispatcher of the thread that constructs it, so callers can run actions on that
 * thread either blocking or queued.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace ClearMem.Models
{
    public class WPFContext : IContext
    {
        private readonly Dispatcher _dispatcher;

        public WPFContext() : this(Dispatcher.CurrentDispatcher)
        {
        }

        private WPFContext(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Lets callers run work inline when they are already on the dispatcher's thread.
        /// </summary>
        public bool IsSynchronized => _dispatcher.Thread == Thread.CurrentThread;

        public void Invoke(Action action)
        {
            _dispatcher.Invoke(action);
        }

        public void BeginInvoke(Action action)
        {
            // The returned DispatcherOperation is discarded, so completion is not awaited here.
            var _ = _dispatcher.BeginInvoke(action);
        }
    }
}

/*
 * A typed variant of the delegate command: the object parameter from the command interface is cast
 * to T before it reaches the stored predicate or action, so callers must pass a value of type T.
 */
namespace ClearMem.Models.Commands
{
    using System;

    /// <summary>
    /// Represents a command that can be invoked asynchronously.
    /// </summary>
    /// <typeparam name="T">The type of parameter.</typeparam>
    public partial class AsyncDelegateCommand<T> : AsyncCommandBase
    {
        private readonly Func<T, System.Threading.Tasks.Task> action;
        private readonly Func<T, bool> canExecute;

        protected AsyncDelegateCommand()
        {
        }

        public AsyncDelegateCommand(Func<System.Threading.Tasks.Task> action) :
            this(action, () => true)
        {
        }

        public AsyncDelegateCommand(Func<T, System.Threading.Tasks.Task> action, Func<T, bool> canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            // The cast throws InvalidCastException for a value that is not of type T, and
            // NullReferenceException for null when T is a value type.
            return canExecute((T)parameter);
        }

        /// <inheritdoc />
        public override System.Threading.Tasks.Task ExecuteAsync(object parameter)
        {
            // Uses the same cast as CanExecute; the action's Task is passed through unawaited.
            return action((T)parameter);
        }
    }
}

/*
 * Adapts delegates to the async command base. CanExecute forwards to a stored predicate, and
 * ExecuteAsync returns the stored action's Task, which the inherited Execute awaits. Constructors
 * that take only an action pair it with a predicate that always returns true.
 */
namespace ClearMem.Models.Commands
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Represents a command that can be invoked asynchronously.
    /// </summary>
    public partial class AsyncDelegateCommand : AsyncCommandBase
    {
        private readonly Func<object, Task> action;
        private readonly Func<object, bool> canExecute;

        protected AsyncDelegateCommand()
        {
        }

        public AsyncDelegateCommand(Func<Task> action) :
            this(action, () => true)
        {
        }

        public AsyncDelegateCommand(Func<object, Task> action) :
            this(action, () => true)
        {
        }

        public AsyncDelegateCommand(Func<object, Task> action, Func<object, bool> canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            // The parameter reaches the predicate unchanged, including null.
            return canExecute(parameter);
        }

        /// <inheritdoc />
        public override Task ExecuteAsync(object parameter)
        {
            // The Task is returned without being awaited, so exceptions surface to whoever awaits
            // it, such as the inherited Execute.
            return action(parameter);
        }
    }
}

namespace ClearMem.Models.Commands
{
    using System;

    /// <summary>
    /// Represents a command that can be invoked asynchronously.
    /// </summary>
    public abstract class AsyncCommandBase : CommandBase, IAsyncCommand
    {
        /// <summary>
        /// Invokes the command asynchronously with the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public abstract System.Threading.Tasks.Task ExecuteAsync(object parameter);

        /// <inheritdoc />
        public override async void Execute(object parameter)
        {
            // Execute returns at the first await. An exception from ExecuteAsync is rethrown on
            // the captured context, not to the caller.
            await ExecuteAsync(parameter);
        }
    }
}

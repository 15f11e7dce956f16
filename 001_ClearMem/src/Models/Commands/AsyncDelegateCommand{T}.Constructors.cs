namespace ClearMem.Models.Commands
{
    using System;

    /// <summary>
    /// The constructor that takes an action and a predicate without a parameter.
    /// </summary>
    /// <typeparam name="T">The type of parameter.</typeparam>
    public partial class AsyncDelegateCommand<T>
    {
        public AsyncDelegateCommand(Func<System.Threading.Tasks.Task> action, Func<bool> canExecute) :
            this(_ => action(), _ => canExecute())
        {
        }
    }
}

namespace ClearMem.Models.Commands
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// The constructors that take a predicate without a parameter.
    /// </summary>
    public partial class AsyncDelegateCommand
    {
        public AsyncDelegateCommand(Func<Task> action, Func<bool> canExecute) :
            this(_ => action(), _ => canExecute())
        {
        }

        public AsyncDelegateCommand(Func<object, Task> action, Func<bool> canExecute) :
            this(action, _ => canExecute())
        {
        }
    }
}

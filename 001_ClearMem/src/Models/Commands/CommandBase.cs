namespace ClearMem.Models.Commands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Represents a command.
    /// </summary>
    public abstract class CommandBase : ICommand, System.Windows.Input.ICommand
    {
        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers go to CommandManager.RequerySuggested, which holds them by weak reference.
            // A subscriber must keep its own reference to the delegate or it may stop being
            // called.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Invokes the command with the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public abstract void Execute(object parameter);

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  
        /// If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>
        ///   <c>true</c> if this command can be executed; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// Raises the CanExecuteChanged event.
        /// </summary>
        public void RaiseCanExecuteChangedEvent()
        {
            // Asks WPF to requery every command in the application, not only this one. The event
            // is raised later on the dispatcher, not during this call.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}

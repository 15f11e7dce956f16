namespace ClearMem.Models.Commands
{
    /// <summary>
    /// A command the code-behind can execute directly, with or without a parameter.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Invokes the command with the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter; null when none is given.</param>
        void Execute(object parameter = null);
    }
}

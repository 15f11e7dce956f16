namespace ClearMem.Models.Commands
{
    using System.Threading.Tasks;

    /// <summary>
    /// A command whose work can be awaited.
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
        /// <summary>
        /// Invokes the command with the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter; null when none is given.</param>
        /// <returns>The command's work.</returns>
        Task ExecuteAsync(object parameter = null);
    }
}

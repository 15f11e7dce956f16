/*
 * Holds an executable path and an argument string fixed at construction, and starts them as a new
 * process through Process.Start when Execute runs.
 */
using System.Diagnostics;

namespace ClearMem.Models.LaunchOptions
{
    public class ExecutableLaunchOptions : ILaunchOption
    {
        private readonly string _path;
        private readonly string _arguments;

        public ExecutableLaunchOptions(string path, string args)
        {
            _path = path;
            _arguments = args;
        }

        public string Path => _path;
        public string Arguments => _arguments;

        /// <summary>
        /// Each call starts another process.
        /// </summary>
        public void Execute() => Process.Start(Path, Arguments);
    }
}

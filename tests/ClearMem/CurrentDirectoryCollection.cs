using System;
using System.IO;
using Xunit;

namespace ClearMem.Tests
{
    /// <summary>
    /// Tests that work in the current directory, as ConfigService does; they run one at a time,
    /// each in a new temporary directory.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class CurrentDirectoryCollection
    {
        public const string Name = "Current directory";
    }

    public abstract class InTemporaryDirectory : IDisposable
    {
        private readonly string _previous = Directory.GetCurrentDirectory();

        protected InTemporaryDirectory()
        {
            Dir = Path.Combine(Path.GetTempPath(), "clearmem-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Directory.SetCurrentDirectory(Dir);
        }

        protected string Dir { get; }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previous);
            Directory.Delete(Dir, true);
        }
    }
}

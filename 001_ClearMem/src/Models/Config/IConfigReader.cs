using System.IO;

namespace ClearMem.Models.Config
{
    /// <summary>
    /// Reads one config file format.
    /// </summary>
    public interface IConfigReader
    {
        /// <summary>
        /// Reads a config from the start of <paramref name="stream"/>; throws when the stream is
        /// not in this reader's format.
        /// </summary>
        IConfig Read(Stream stream);
    }
}

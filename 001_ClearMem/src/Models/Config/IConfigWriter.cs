using System.IO;

namespace ClearMem.Models.Config
{
    /// <summary>
    /// Writes one config file format.
    /// </summary>
    public interface IConfigWriter
    {
        /// <summary>
        /// Writes <paramref name="config"/> to <paramref name="stream"/>, which stays open.
        /// </summary>
        void Write(IConfig config, Stream stream);
    }
}

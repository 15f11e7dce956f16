/*
 * Exports results to a file path and returns a boolean result asynchronously.
 */
using System.Threading.Tasks;

namespace ClearMem.Services
{
    public interface IResultsPrinter
    {
        Task<bool> Export(string path);
    }
}

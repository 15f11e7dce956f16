// Stand-in for the program's hidden string table, compiled into ClearMem. The strings are hidden
// from readers and are not decoded here: every id gives an empty string, so what rests on them
// fails the way its callers already handle.
namespace ClearMem
{
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return string.Empty;
        }
    }
}

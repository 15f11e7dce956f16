// Stand-in for the hidden string lookup that Features/Config/XmlConfigReaderWriter.cs calls,
// compiled into ClearMem. The strings are hidden from readers and are not decoded here: every id
// gives an empty string, so the old XML config format is not read and its reader's caller falls
// back to the defaults.
internal static class c1dd7bfe62922ae6e8a0a26e0cbd2c468
{
    internal static string c485708cfa98d8477737eb32e00b52e66(int id)
    {
        return string.Empty;
    }
}

/*
 * Reads and writes .url internet shortcuts through Shortcut, each test using files in its own
 * temporary folder that Dispose deletes with its contents.
 */
using System;
using System.IO;
using ClearMem.Models;
using Xunit;

namespace ClearMem.Tests
{
    public class ShortcutTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps the folders of different tests apart.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "clearmem-shortcuts-" + Guid.NewGuid().ToString("N"));

        public ShortcutTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void UrlFile_IsReadAsAnInternetShortcut()
        {
            string path = Path.Combine(_dir, "Game.url");
            // IconIndex appears twice, first with a non-number; the test expects 2, the value on
            // the later line.
            File.WriteAllText(path, "[InternetShortcut]\r\nURL=steam://rungameid/440?a=b\r\nIconIndex=x\r\nIconFile=C:\\Games\\game.ico\r\nIconIndex=2\r\n");

            var shortcut = new Shortcut(path);

            Assert.True(shortcut.IsInternetShortcut);
            Assert.Equal("steam://rungameid/440?a=b", shortcut.Target);
            Assert.Equal(@"C:\Games\game.ico", shortcut.Icon);
            Assert.Equal(2, shortcut.IconIndex);
        }

        [Fact]
        public void CreateUrl_WritesAFileThatReadsBack()
        {
            // The upper-case extension still yields an internet shortcut below.
            string path = Path.Combine(_dir, "Created.URL");

            Shortcut shortcut = Shortcut.CreateUrl(path, "steam://rungameid/570", @"C:\Games\dota.ico");

            Assert.Equal(path, shortcut.Path);
            Assert.True(shortcut.IsInternetShortcut);
            // No icon index was passed, so it reads back as 0.
            Assert.Equal(("steam://rungameid/570", @"C:\Games\dota.ico", 0), (shortcut.Target, shortcut.Icon, shortcut.IconIndex));
            Assert.StartsWith("[InternetShortcut]", File.ReadAllText(path));
        }
    }
}

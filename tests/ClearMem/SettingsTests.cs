/*
 * Checks one round trip of Settings on a file in the temporary working directory: values are read
 * at construction, changes raise events only when a value differs, and Save writes them so a new
 * instance reads them back.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ClearMem.Models;
using ClearMem.Services;
using Xunit;

namespace ClearMem.Tests
{
    /// <summary>
    /// Runs in the non-parallel collection because the relative name "settings" depends on the
    /// current directory the base class sets.
    /// </summary>
    [Collection(CurrentDirectoryCollection.Name)]
    public class SettingsTests : InTemporaryDirectory
    {
        [Fact]
        public async Task Settings_ReadsItsFileWhenBuilt_RaisesChanges_AndSavesBackToThatFile()
        {
            File.WriteAllText("settings", "positionX=49\r\n; a comment\r\n[Window]\r\nuseWindowedMode = true\r\n");

            var settings = new Settings("settings");

            Assert.Equal("49", settings["positionX"]);
            Assert.Equal("true", settings["Window", "useWindowedMode"]);
            Assert.Equal("fallback", settings.Get("Window", "missing", "fallback"));

            var changes = new List<SettingChangedEventArgs>();
            var properties = new List<string>();
            settings.SettingChanged += (sender, e) => changes.Add(e);
            settings.PropertyChanged += (sender, e) => properties.Add(e.PropertyName);
            settings["positionX"] = "120";
            settings.Set("showSplashByDefault", "false");
            // Assigning the same value again raises nothing, so both lists hold two entries rather
            // than three.
            settings["positionX"] = "120";

            // A key first created through Set reports null as its old value, and keys outside any
            // section use the empty string as Section.
            Assert.Collection(changes,
                e => Assert.Equal(("", "positionX", "49", "120"), (e.Section, e.Name, e.OldValue, e.NewValue)),
                e => Assert.Equal(("", "showSplashByDefault", null, "false"), (e.Section, e.Name, e.OldValue, e.NewValue)));
            Assert.Equal(new[] { "Item[]", "Item[]" }, properties);

            await settings.Save();
            var reread = new Settings("settings");

            Assert.Equal("120", reread["positionX"]);
            Assert.Equal("false", reread["showSplashByDefault"]);
            Assert.Equal("true", reread["Window", "useWindowedMode"]);
        }
    }
}

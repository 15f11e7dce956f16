/*
 * Checks that ConfigService saves its config and a fresh instance reads it back: runs, exclusions
 * and the file version survive, history returns newest first, runs whose icon file no longer
 * exists are dropped, and two runs of one path collapse into the newer. A missing, non-config or
 * old-format file yields the defaults. Files live in the base class's temporary directory Dir, and
 * the xUnit collection runs these tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using ClearMem.Models.Config;
using ClearMem.Services;
using Xunit;

namespace ClearMem.Tests
{
    [Collection(CurrentDirectoryCollection.Name)]
    public class ConfigServiceTests : InTemporaryDirectory
    {
        [Fact]
        public void Save_ThenLoad_GivesBackRunsAndExclusions_AndDropsRunsWhoseIconIsGone()
        {
            string icon = Touch("game.ico");
            string exe = Touch("game.exe");
            string goneIcon = Touch("gone.ico");
            var time = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);

            var service = new ConfigService();
            service.AddRun(new Run { Time = time, Path = exe, Icon = icon, Name = "Game", Before = 5000, After = 3000 });
            service.AddRun(new Run { Time = time.AddHours(1), Path = "steam://rungameid/440", Icon = icon, Name = "Steam game", Before = 7000, After = 6000 });
            service.AddRun(new Run { Time = time.AddHours(2), Path = Touch("other.exe"), Icon = goneIcon, Name = "Gone", Before = 1, After = 1 });
            service.Config.Exclusions.Add(new Exclusion(@"C:\Tools\keep.exe"));
            service.Save();
            // Deleted only after Save, so the saved file still lists this run and it is Load that
            // drops it for its missing icon.
            File.Delete(goneIcon);

            var loaded = new ConfigService();
            loaded.Load();

            Assert.Equal("1.1", loaded.Config.FileVersion);
            Assert.Equal(new[] { "Steam game", "Game" }, loaded.Config.History.Runs.Select(run => run.Name));
            Run game = loaded.Config.History.Runs[1];
            Assert.Equal((time, exe, icon, 5000L, 3000L), (game.Time, game.Path, game.Icon, game.Before, game.After));
            Assert.Equal(new[] { @"C:\Tools\keep.exe" }, loaded.Config.Exclusions.Select(exclusion => exclusion.ExecutablePath));
        }

        [Fact]
        public void AddRun_ThenSaveAndLoad_KeepsTheNewerFiguresOfAPathRunTwice()
        {
            string icon = Touch("game.ico");
            string exe = Touch("game.exe");
            var time = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);

            var service = new ConfigService();
            service.AddRun(new Run { Time = time, Path = exe, Icon = icon, Name = "Game", Before = 5000, After = 3000 });
            service.AddRun(new Run { Time = time.AddHours(1), Path = exe, Icon = icon, Name = "Game", Before = 8000, After = 4000 });
            service.Save();

            var loaded = new ConfigService();
            loaded.Load();

            // Two runs of one path leave a single entry carrying the second run's time and its
            // 8000 and 4000 figures.
            Run game = Assert.Single(loaded.Config.History.Runs);
            Assert.Equal((time.AddHours(1), 8000L, 4000L), (game.Time, game.Before, game.After));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("not a config file")]
        [InlineData("<Config Version=\"1.0.0.24\"><Runs /></Config>")]
        public void Load_GivesTheDefaults_ForAMissingUnreadableOrOldFormatFile(string contents)
        {
            if (contents != null)
            {
                File.WriteAllText("ClearMem.config", contents);
            }

            var service = new ConfigService();
            // This stale exclusion must vanish, showing Load replaces the in-memory config rather
            // than merging into it.
            service.Config.Exclusions.Add(new Exclusion(@"C:\Tools\stale.exe"));
            service.Load();

            // A null FileVersion marks the defaults, where a saved file gives 1.1.
            Assert.Null(service.Config.FileVersion);
            Assert.Empty(service.Config.History.Runs);
            Assert.Empty(service.Config.Exclusions);
        }

        private string Touch(string name)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path, string.Empty);
            return path;
        }
    }
}

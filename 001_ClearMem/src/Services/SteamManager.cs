/*
 * Wraps the Steamworks API for start-up, ownership checks, achievement unlocking and shutdown.
 * Initialize must succeed and HasLicense must return true before AddAchievement does anything,
 * because they set the two flags it checks. Close shuts the API down.
 */
using ClearMem.Models.Steam;
using System.Threading;
using Steamworks;

namespace ClearMem.Services
{
    public class SteamManager : ISteamManager
    {
        public int AppID
        {
            get { return 842680; }
        }

        /// <summary>
        /// Set only by a successful Initialize and read by AddAchievement.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Returns true if Steam API initialized successfully.
        /// </summary>
        public bool Initialize()
        {
            // When Steamworks reports that the app should be relaunched through the Steam client,
            // this reports failure so the caller can stop.
            if (SteamAPI.RestartAppIfNecessary(new AppId_t((uint)AppID)))
            {
                return false;
            }

            if (!SteamAPI.Init())
            {
                return false;
            }

            _initialized = true;
            return _initialized;
        }

        private bool _hasLicense;

        /// <summary>
        /// Returns true if the player has ClearMem license on Steam.
        /// </summary>
        public bool HasLicense()
        {
            // Reset on every call, so a later failed check also disables achievements. Each failed
            // check sleeps 200 ms, so five misses block the calling thread for about one second
            // before returning false.
            _hasLicense = false;
            
            // Loop several times to allow some time for Steamworks to initialize.
            for (int i = 0; i < 5; i++)
            {
                if (SteamApps.BIsSubscribedApp(new AppId_t((uint)AppID)))
                {
                    _hasLicense = true;
                    break;
                }

                Thread.Sleep(200);
            }
            
            return _hasLicense;
        }

        /// <summary>
        /// Unlocks Steam achievement.
        /// </summary>
        public void AddAchievement(Achievement achievement)
        {
            if (!_initialized || !_hasLicense)
            {
                return;
            }

            if (!SteamAPI.IsSteamRunning())
            {
                return;
            }

            // An achievement without an AchievementIDAttribute is skipped.
            var attr = achievement.GetAttributeOfType<AchievementIDAttribute>();
            if (attr == null) return;

            try
            {
                // SetAchievement runs only when the current state was read and is still locked.
                // StoreStats then sends stats to Steam, and any exception is swallowed so
                // achievement problems never reach the caller.
                bool success = SteamUserStats.GetAchievement(attr.ID, out bool unlocked);

                if (success && !unlocked)
                {
                    SteamUserStats.SetAchievement(attr.ID);
                }

                SteamUserStats.StoreStats();
            }
            catch
            {
            }
        }

        public void Close()
        {
            SteamAPI.Shutdown();
        }
    }
}

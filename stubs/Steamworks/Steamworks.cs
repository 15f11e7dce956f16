// Stand-in for Steamworks.NET (not served by NuGet). Steam is a sign-in and licence service and
// is not rebuilt: the client is taken to be started, but no app is ever owned, so the licence
// check always refuses and nothing can change that. Achievements are never read or stored.
namespace Steamworks
{
    public struct AppId_t
    {
        public readonly uint Value;

        public AppId_t(uint value)
        {
            Value = value;
        }
    }

    public static class SteamAPI
    {
        /// <summary>No restart through the client is needed.</summary>
        public static bool RestartAppIfNecessary(AppId_t appId)
        {
            return false;
        }

        /// <summary>The client is taken to have started.</summary>
        public static bool Init()
        {
            return true;
        }

        public static bool IsSteamRunning()
        {
            return true;
        }

        public static void Shutdown()
        {
        }
    }

    public static class SteamApps
    {
        /// <summary>Always no: the licence check stays in force.</summary>
        public static bool BIsSubscribedApp(AppId_t appId)
        {
            return false;
        }
    }

    public static class SteamUserStats
    {
        /// <summary>Fails: there are no stats to read.</summary>
        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = false;
            return false;
        }

        public static bool SetAchievement(string name)
        {
            return false;
        }

        public static bool StoreStats()
        {
            return false;
        }
    }
}

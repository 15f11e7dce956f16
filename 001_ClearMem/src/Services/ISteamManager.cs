/*
 * Controls the Steam session for this app: startup, licence check, achievement unlocks and
 * shutdown.
 */
using ClearMem.Models.Steam;
using Steamworks;

namespace ClearMem.Services
{
	public interface ISteamManager
	{
		int AppID { get; }

		bool Initialize();
		bool HasLicense();
		void AddAchievement(Achievement achievement);
		void Close();
	}
}

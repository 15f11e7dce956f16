/*
 * Names the Steam achievements, from first use up to clearing 8GB; each member's AchievementID
 * attribute carries the string identifier tied to that achievement.
 */
using Steamworks;

namespace ClearMem.Models.Steam
{
	/// <summary>
	/// Members take implicit values 0 to 12 in declaration order, so inserting one renumbers every
	/// member after it.
	/// </summary>
	public enum Achievement
	{
		[AchievementID("NEW_ACHIEVEMENT_1_0")]
		NewUser,
		[AchievementID("NEW_ACHIEVEMENT_1_1")]
		Cleared50MB,
		[AchievementID("NEW_ACHIEVEMENT_1_2")]
		Cleared100MB,
		[AchievementID("NEW_ACHIEVEMENT_1_3")]
		Cleared250MB,
		[AchievementID("NEW_ACHIEVEMENT_1_4")]
		Cleared500MB,
		[AchievementID("NEW_ACHIEVEMENT_1_5")]
		Cleared1GB,
		[AchievementID("NEW_ACHIEVEMENT_1_6")]
		Cleared2GB,
		[AchievementID("NEW_ACHIEVEMENT_1_7")]
		Cleared3GB,
		[AchievementID("NEW_ACHIEVEMENT_1_8")]
		Cleared4GB,
		[AchievementID("NEW_ACHIEVEMENT_1_9")]
		Cleared5GB,
		[AchievementID("NEW_ACHIEVEMENT_1_10")]
		Cleared6GB,
		[AchievementID("NEW_ACHIEVEMENT_1_11")]
		Cleared7GB,
		[AchievementID("NEW_ACHIEVEMENT_1_12")]
		Cleared8GB,
	}
}

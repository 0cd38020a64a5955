/*
 * Grants achievements by name. UnlockAchievement logs the enum name and passes it as a string to
 * the CloudOnce helper. CheckStatsUnlocks compares the headshot and kill totals in Stats against
 * thresholds of 100, 1000 and 10000. Each threshold is tested on its own, so one call can unlock
 * several tiers, and every call asks again for achievements already earned.
 */
using CloudOnce;
using Steamworks;
using UnityEngine;

public static class UnlockHandler
{
    // has to equal steamworks
    public enum SteamNames
    {
        /// <summary>
        /// The ToString of each member is sent as the achievement ID, so renaming a member changes
        /// the ID that is sent.
        /// </summary>
        FINISH_LEVEL_2,
        FINISH_LEVEL_4,
        FINISH_LEVEL_6,
        FINISH_LEVEL_8,
        FINISH_LEVEL_10,
        HEADSHOTS_100,
        HEADSHOTS_1000,
        HEADSHOTS_10000,
        KILLS_100,
        KILLS_1000,
        KILLS_10000,
        FIRST_POWER_USED,
        FIRST_POWER_BOUGHT,
        ALL_POWERS_BOUGHT,
        ALL_POWERS_BOUGHT_MAX_LEVEL,
        FIRST_ARTIFACT_FOUND,
        FARSPEER_FOUND,
        I_SEE_THE_LICHT_FOUND,
        SUPER_BRILLEN_FOUND,
        GAME_END_NORMAL,
        GAME_END_NORMAL_PLUS,
        GAME_END_RQ,
        GAME_END_RQ_PLUS,
        NORMAL_ALL_GOLD,
        RQ_ALL_GOLD
    }

	public static void UnlockAchievement(SteamNames unlockedSteamName)
	{
        Debug.Log("Unlocked achievement: " + unlockedSteamName);

        UnlockMobileAchievement(unlockedSteamName);
	}

    static void UnlockMobileAchievement(SteamNames unlockedMobileName)
    {
        Debug.Log("unlock at mobile: " + unlockedMobileName);
        CloudOnce.Internal.Providers.CloudHelper.CloudUnlockAchievement(unlockedMobileName.ToString());
    }

    static void UnlockSteamAchievement(SteamNames unlockedSteamName)
    {
        Debug.Log("unlock at steam:" + unlockedSteamName);
        // If the Steam manager is not initialized, the unlock is only logged.
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement(unlockedSteamName.ToString());
        }
    }

    public static void CheckStatsUnlocks()
    {
        // Example: 1500 headshots passes the first two checks and unlocks HEADSHOTS_100 and
        // HEADSHOTS_1000, but not HEADSHOTS_10000.
        if (Stats.headshots >= 100)
        {
            UnlockAchievement(SteamNames.HEADSHOTS_100);
        }

        if (Stats.headshots >= 1000)
        {
            UnlockAchievement(SteamNames.HEADSHOTS_1000);
        }

        if (Stats.headshots >= 10000)
        {
            UnlockAchievement(SteamNames.HEADSHOTS_10000);
        }

        if (Stats.kills >= 100)
        {
            UnlockAchievement(SteamNames.KILLS_100);
        }

        if (Stats.kills >= 1000)
        {
            UnlockAchievement(SteamNames.KILLS_1000);
        }

        if (Stats.kills >= 10000)
        {
            UnlockAchievement(SteamNames.KILLS_10000);
        }
    }
}

/*
 * Holds play statistics in static counters that the increment methods raise. LoadAfterCloud copies
 * the CloudOnce cloud variables into these counters. SaveBeforeCloud copies the counters back out.
 * Loading therefore overwrites local progress, and saving overwrites the cloud values.
 */
using CloudOnce;
using UnityEngine;

public static class Stats
{
    public static int lsd;
    public static int headshots;
    public static int deaths;
    public static int kills;
    public static int levelsConquered;
    public static float hoursPlayed;

    /// <summary>
    /// Amounts are added without a check, so a negative amount lowers the count, and int overflow
    /// wraps around.
    /// </summary>
    public static void IncrementLSD(int amount)
    {
        lsd += amount;
    }

    public static void IncrementKills(int amount)
    {
        kills += amount;
    }

    public static void IncrementHeadshots(int amount)
    {
        headshots += amount;
    }

    public static void IncrementDeaths(int amount)
    {
        deaths += amount;
    }

    public static void IncrementLevelsConquered(int amount)
    {
        levelsConquered += amount;
    }

    public static void IncrementHoursPlayed(float amount)
    {
        hoursPlayed += amount;
    }

    public static void LoadAfterCloud()
    {
        // Replaces every local counter, which discards increments made since the last save.
        lsd = CloudVariables.lsd;
        headshots = CloudVariables.headshots;
        deaths = CloudVariables.deaths;
        kills = CloudVariables.kills;
        levelsConquered = CloudVariables.levelsConquered;
        hoursPlayed = CloudVariables.hoursPlayed;
    }
    
    public static void SaveBeforeCloud()
    {
        // Writes all six stats together so the cloud values match one local snapshot.
        CloudVariables.lsd = lsd;
        CloudVariables.headshots = headshots;
        CloudVariables.deaths = deaths;
        CloudVariables.kills = kills;
        CloudVariables.levelsConquered = levelsConquered;
        CloudVariables.hoursPlayed = hoursPlayed;
    }
}

// Stand-in for Steamworks.NET (no Steam client runs here): Steam is never initialized and its calls do nothing.
namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>Without a running Steam client the call fails, as Steamworks answers then.</summary>
        public static bool SetAchievement(string pchName) => false;
    }
}

/// <summary>Steamworks.NET's SteamManager: Initialized is false, no Steam client runs.</summary>
public static class SteamManager
{
    public static bool Initialized => false;
}

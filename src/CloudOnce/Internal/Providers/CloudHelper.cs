using UnityEngine;

namespace CloudOnce.Internal.Providers
{
    public static class CloudHelper
    { 
        public static void CloudDataSave()
        {
            // you can just call the overloaded Save method as it will forward the SaveRequested event:
		    Cloud.Storage.Save();
        }
        public static void CloudUnlockAchievement(string achievementPlatformID)
        {
            // Null is passed as the completion callback, so no unlock result comes back here.
            Cloud.Achievements.UnlockAchievement(achievementPlatformID, null);
        }
    }
}

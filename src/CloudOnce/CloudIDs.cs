// This is a generated file. DO NOT CHANGE THIS FILE! Go to Tools->CloudOnce->Edit Settings.. instead.
namespace CloudOnce {
    /// <summary>
    /// Exposes the raw ID strings for each achievement without creating any UnifiedAchievement
    /// objects. An ID can therefore be read without initializing the Achievements class.
    /// </summary>
    public static class CloudIDs {
        /// <summary>
        /// Groups the 25 achievement IDs. Each property has the same name as the matching
        /// Achievements property and returns the same string that class passes as its second
        /// constructor argument, so the two must change together.
        /// </summary>
        public static class AchievementIDs {
            /// <summary>
            /// Each getter returns a string literal, so repeated reads yield the same interned
            /// string and allocate nothing.
            /// </summary>
            public static string FINISH_LEVEL_2 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_01"; }
            }
            public static string FINISH_LEVEL_4 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_02"; }
            }
            public static string FINISH_LEVEL_6 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_03"; }
            }
            public static string FINISH_LEVEL_8 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_04"; }
            }
            public static string FINISH_LEVEL_10 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_05"; }
            }
            public static string HEADSHOTS_100 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_06"; }
            }
            public static string HEADSHOTS_1000 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_07"; }
            }
            public static string HEADSHOTS_10000 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_08"; }
            }
            public static string KILLS_100 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_09"; }
            }
            public static string KILLS_1000 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_10"; }
            }
            public static string KILLS_10000 {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_11"; }
            }
            public static string FIRST_POWER_USED {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_12"; }
            }
            public static string FIRST_POWER_BOUGHT {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_13"; }
            }
            /// <summary>
            /// Entries follow the same order as Achievements.All, so the Nth property here matches
            /// the Nth element there.
            /// </summary>
            public static string ALL_POWERS_BOUGHT {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_14"; }
            }
            public static string ALL_POWERS_BOUGHT_MAX_LEVEL {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_15"; }
            }
            public static string FIRST_ARTIFACT_FOUND {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_16"; }
            }
            public static string FARSPEER_FOUND {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_17"; }
            }
            public static string I_SEE_THE_LICHT_FOUND {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_18"; }
            }
            public static string SUPER_BRILLEN_FOUND {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_19"; }
            }
            public static string GAME_END_NORMAL {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_20"; }
            }
            public static string GAME_END_NORMAL_PLUS {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_21"; }
            }
            public static string GAME_END_RQ {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_22"; }
            }
            public static string GAME_END_RQ_PLUS {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_23"; }
            }
            public static string NORMAL_ALL_GOLD {
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_24"; }
            }
            public static string RQ_ALL_GOLD {
                // RQ_ALL_GOLD is the last entry both here and in Achievements.All. A new
                // achievement needs a property added here as well as a field, a property and an
                // array entry in Achievements.
                get { return "ACHIEVEMENT_ID_PLACEHOLDER_25"; }
            }
        }
    }
}

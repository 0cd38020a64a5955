// This is a generated file. DO NOT CHANGE THIS FILE! Go to Tools->CloudOnce->Edit Settings.. instead.
using CloudOnce.Internal;

namespace CloudOnce {
    /// <summary>
    /// Holds one shared UnifiedAchievement per achievement and exposes each through a read-only
    /// static property and through the All array. Every instance is created once, when the class is
    /// first initialized, so every caller that reads a property or iterates All works with the same
    /// object.
    /// </summary>
    public static class Achievements {
        /// <summary>
        /// Each field pairs an internal achievement name, which matches the property that exposes
        /// it, with an ID string. That ID is the same literal CloudIDs.AchievementIDs returns for
        /// the same name, so a change to one must be made in both files.
        /// </summary>
        private static readonly UnifiedAchievement s_fINISH_LEVEL_2 = new UnifiedAchievement("FINISH_LEVEL_2", "ACHIEVEMENT_ID_PLACEHOLDER_01");

        /// <summary>
        /// Returns the cached instance instead of constructing a new one. Any state the
        /// UnifiedAchievement keeps is therefore shared with its entry in All.
        /// </summary>
        public static UnifiedAchievement FINISH_LEVEL_2 {
            get { return s_fINISH_LEVEL_2; }
        }

        private static readonly UnifiedAchievement s_fINISH_LEVEL_4 = new UnifiedAchievement("FINISH_LEVEL_4", "ACHIEVEMENT_ID_PLACEHOLDER_02");

        public static UnifiedAchievement FINISH_LEVEL_4 {
            get { return s_fINISH_LEVEL_4; }
        }

        private static readonly UnifiedAchievement s_fINISH_LEVEL_6 = new UnifiedAchievement("FINISH_LEVEL_6", "ACHIEVEMENT_ID_PLACEHOLDER_03");

        public static UnifiedAchievement FINISH_LEVEL_6 {
            get { return s_fINISH_LEVEL_6; }
        }

        private static readonly UnifiedAchievement s_fINISH_LEVEL_8 = new UnifiedAchievement("FINISH_LEVEL_8", "ACHIEVEMENT_ID_PLACEHOLDER_04");

        public static UnifiedAchievement FINISH_LEVEL_8 {
            get { return s_fINISH_LEVEL_8; }
        }

        /// <summary>
        /// The level series ends here, so it has five entries: levels 2, 4, 6, 8 and 10.
        /// </summary>
        private static readonly UnifiedAchievement s_fINISH_LEVEL_10 = new UnifiedAchievement("FINISH_LEVEL_10", "ACHIEVEMENT_ID_PLACEHOLDER_05");

        public static UnifiedAchievement FINISH_LEVEL_10 {
            get { return s_fINISH_LEVEL_10; }
        }

        /// <summary>
        /// The headshot and kill series each hold three thresholds rising by a factor of ten (100,
        /// 1000, 10000), with one UnifiedAchievement per threshold.
        /// </summary>
        private static readonly UnifiedAchievement s_hEADSHOTS_100 = new UnifiedAchievement("HEADSHOTS_100", "ACHIEVEMENT_ID_PLACEHOLDER_06");

        public static UnifiedAchievement HEADSHOTS_100 {
            get { return s_hEADSHOTS_100; }
        }

        private static readonly UnifiedAchievement s_hEADSHOTS_1000 = new UnifiedAchievement("HEADSHOTS_1000", "ACHIEVEMENT_ID_PLACEHOLDER_07");

        public static UnifiedAchievement HEADSHOTS_1000 {
            get { return s_hEADSHOTS_1000; }
        }

        private static readonly UnifiedAchievement s_hEADSHOTS_10000 = new UnifiedAchievement("HEADSHOTS_10000", "ACHIEVEMENT_ID_PLACEHOLDER_08");

        public static UnifiedAchievement HEADSHOTS_10000 {
            get { return s_hEADSHOTS_10000; }
        }

        private static readonly UnifiedAchievement s_kILLS_100 = new UnifiedAchievement("KILLS_100", "ACHIEVEMENT_ID_PLACEHOLDER_09");

        public static UnifiedAchievement KILLS_100 {
            get { return s_kILLS_100; }
        }

        private static readonly UnifiedAchievement s_kILLS_1000 = new UnifiedAchievement("KILLS_1000", "ACHIEVEMENT_ID_PLACEHOLDER_10");

        public static UnifiedAchievement KILLS_1000 {
            get { return s_kILLS_1000; }
        }

        private static readonly UnifiedAchievement s_kILLS_10000 = new UnifiedAchievement("KILLS_10000", "ACHIEVEMENT_ID_PLACEHOLDER_11");

        public static UnifiedAchievement KILLS_10000 {
            get { return s_kILLS_10000; }
        }

        /// <summary>
        /// The power, artifact and game-end entries sit in the same flat list as the rest. The
        /// class provides no grouping, so callers can only tell them apart by property name or by
        /// position in All.
        /// </summary>
        private static readonly UnifiedAchievement s_fIRST_POWER_USED = new UnifiedAchievement("FIRST_POWER_USED", "ACHIEVEMENT_ID_PLACEHOLDER_12");

        public static UnifiedAchievement FIRST_POWER_USED {
            get { return s_fIRST_POWER_USED; }
        }

        private static readonly UnifiedAchievement s_fIRST_POWER_BOUGHT = new UnifiedAchievement("FIRST_POWER_BOUGHT", "ACHIEVEMENT_ID_PLACEHOLDER_13");

        public static UnifiedAchievement FIRST_POWER_BOUGHT {
            get { return s_fIRST_POWER_BOUGHT; }
        }

        private static readonly UnifiedAchievement s_aLL_POWERS_BOUGHT = new UnifiedAchievement("ALL_POWERS_BOUGHT", "ACHIEVEMENT_ID_PLACEHOLDER_14");

        public static UnifiedAchievement ALL_POWERS_BOUGHT {
            get { return s_aLL_POWERS_BOUGHT; }
        }

        private static readonly UnifiedAchievement s_aLL_POWERS_BOUGHT_MAX_LEVEL = new UnifiedAchievement("ALL_POWERS_BOUGHT_MAX_LEVEL", "ACHIEVEMENT_ID_PLACEHOLDER_15");

        public static UnifiedAchievement ALL_POWERS_BOUGHT_MAX_LEVEL {
            get { return s_aLL_POWERS_BOUGHT_MAX_LEVEL; }
        }

        private static readonly UnifiedAchievement s_fIRST_ARTIFACT_FOUND = new UnifiedAchievement("FIRST_ARTIFACT_FOUND", "ACHIEVEMENT_ID_PLACEHOLDER_16");

        public static UnifiedAchievement FIRST_ARTIFACT_FOUND {
            get { return s_fIRST_ARTIFACT_FOUND; }
        }

        private static readonly UnifiedAchievement s_fARSPEER_FOUND = new UnifiedAchievement("FARSPEER_FOUND", "ACHIEVEMENT_ID_PLACEHOLDER_17");

        public static UnifiedAchievement FARSPEER_FOUND {
            get { return s_fARSPEER_FOUND; }
        }

        /// <summary>
        /// The first constructor argument repeats the property name exactly, spelling included, for
        /// every entry in the class. Renaming a property without also changing this string would
        /// break that one-to-one match.
        /// </summary>
        private static readonly UnifiedAchievement s_i_SEE_THE_LICHT_FOUND = new UnifiedAchievement("I_SEE_THE_LICHT_FOUND", "ACHIEVEMENT_ID_PLACEHOLDER_18");

        public static UnifiedAchievement I_SEE_THE_LICHT_FOUND {
            get { return s_i_SEE_THE_LICHT_FOUND; }
        }

        private static readonly UnifiedAchievement s_sUPER_BRILLEN_FOUND = new UnifiedAchievement("SUPER_BRILLEN_FOUND", "ACHIEVEMENT_ID_PLACEHOLDER_19");

        public static UnifiedAchievement SUPER_BRILLEN_FOUND {
            get { return s_sUPER_BRILLEN_FOUND; }
        }

        private static readonly UnifiedAchievement s_gAME_END_NORMAL = new UnifiedAchievement("GAME_END_NORMAL", "ACHIEVEMENT_ID_PLACEHOLDER_20");

        public static UnifiedAchievement GAME_END_NORMAL {
            get { return s_gAME_END_NORMAL; }
        }

        private static readonly UnifiedAchievement s_gAME_END_NORMAL_PLUS = new UnifiedAchievement("GAME_END_NORMAL_PLUS", "ACHIEVEMENT_ID_PLACEHOLDER_21");

        public static UnifiedAchievement GAME_END_NORMAL_PLUS {
            get { return s_gAME_END_NORMAL_PLUS; }
        }

        private static readonly UnifiedAchievement s_gAME_END_RQ = new UnifiedAchievement("GAME_END_RQ", "ACHIEVEMENT_ID_PLACEHOLDER_22");

        public static UnifiedAchievement GAME_END_RQ {
            get { return s_gAME_END_RQ; }
        }

        private static readonly UnifiedAchievement s_gAME_END_RQ_PLUS = new UnifiedAchievement("GAME_END_RQ_PLUS", "ACHIEVEMENT_ID_PLACEHOLDER_23");

        public static UnifiedAchievement GAME_END_RQ_PLUS {
            get { return s_gAME_END_RQ_PLUS; }
        }

        /// <summary>
        /// A new achievement needs three things here: a field, a property returning it, and an
        /// entry in All. A field left out of All is still reachable through its property but is
        /// skipped by any code that iterates the array.
        /// </summary>
        private static readonly UnifiedAchievement s_nORMAL_ALL_GOLD = new UnifiedAchievement("NORMAL_ALL_GOLD", "ACHIEVEMENT_ID_PLACEHOLDER_24");

        public static UnifiedAchievement NORMAL_ALL_GOLD {
            get { return s_nORMAL_ALL_GOLD; }
        }

        private static readonly UnifiedAchievement s_rQ_ALL_GOLD = new UnifiedAchievement("RQ_ALL_GOLD", "ACHIEVEMENT_ID_PLACEHOLDER_25");

        public static UnifiedAchievement RQ_ALL_GOLD {
            get { return s_rQ_ALL_GOLD; }
        }

        /// <summary>
        /// All lists all 25 instances in declaration order. It must stay below every field, because
        /// C# runs static field initializers in textual order. Moving this array above a field
        /// would leave that field's slot null.
        /// </summary>
        public static readonly UnifiedAchievement[] All = new UnifiedAchievement[] {
            s_fINISH_LEVEL_2, 
            s_fINISH_LEVEL_4, 
            s_fINISH_LEVEL_6, 
            s_fINISH_LEVEL_8, 
            s_fINISH_LEVEL_10, 
            s_hEADSHOTS_100, 
            s_hEADSHOTS_1000, 
            s_hEADSHOTS_10000, 
            s_kILLS_100, 
            s_kILLS_1000, 
            s_kILLS_10000, 
            s_fIRST_POWER_USED, 
            s_fIRST_POWER_BOUGHT, 
            s_aLL_POWERS_BOUGHT, 
            s_aLL_POWERS_BOUGHT_MAX_LEVEL, 
            s_fIRST_ARTIFACT_FOUND, 
            s_fARSPEER_FOUND, 
            s_i_SEE_THE_LICHT_FOUND, 
            s_sUPER_BRILLEN_FOUND, 
            s_gAME_END_NORMAL, 
            s_gAME_END_NORMAL_PLUS, 
            s_gAME_END_RQ, 
            s_gAME_END_RQ_PLUS, 
            s_nORMAL_ALL_GOLD, 
            s_rQ_ALL_GOLD
        };
    }
}

/*
 * Keeps a counter for every member of the Type enum in one static dictionary. Gameplay code raises
 * counters through AddStats, replaces records through ReplaceStatsIfBetter or ReplaceStatsIfLess,
 * and each path may try Steam achievements, push Steam stats or upload leaderboard scores as it
 * goes. The counters are written out as a single string by Save and read back by Load. File_Save
 * and File_Load carry that string to and from the save file, and File_Save writes at most once per
 * 30 seconds of real time. Init or File_Load must run before any other call, because stats starts
 * out null.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

public static class GameState_Stats {

    /// <summary>
    /// Every member gets its own counter, and Save writes each one by its enum name. Renaming a
    /// member means Load no longer finds the old saved value, so that counter comes back as 0.
    /// </summary>
    public enum Type {
        PlayerUnitsKilled,

        UnitsKilled, UnitsLost, UnitsStunned, Deaths,

        ConvoyRaided, CastleRaided, VillageRaided, OutpostRaided, RoamerRaided,
        ConvoyDefended, CastleDefended, VillageDefended, OutpostDefended, RoamerDefended,

        PlayerKnightsKilled, KnightKilled, FriendlyKnightKilled, KnightDefeated,

        ComboKills, ComboUsedCount,
        Combo_Spike, Combo_Whirlwind, Combo_Healing, Combo_Refresh, Combo_Flurry, Combo_Bolt, Combo_Inspire, Combo_Shield, Combo_Earthshatter, Combo_SuperSelf, Combo_SuperSlash,

        RegionTaken, RegionLost,
        GrassBattle,        GrassBattleWon,     GrassBattleLost,
        DesertBattle,       DesertBattleWon,    DesertBattleLost,
        VolcanoBattle,      VolcanoBattleWon,   VolcanoBattleLost,
        BattleWon, BattleLost,

        BuiltOvermapBuilding, BuiltOvermapBuilding_Trebuchet, BuiltOvermapBuilding_Mine, BuiltOvermapBuilding_Safehouse,

        GoldGained, GoldSpent,

        TrebuchetBattleUnitDamage, TrebuchetBattleUnitKills, TrebuchetBattleBuildingDamage, TrebuchetBattleBuildingKills,

        TrebuchetOvermapKills,

        BestKillCountWithSingleCombo, MostGoldAtOnce,

        //BiggestBattle
        BiggestBattleFriendlies, BiggestBattleEnemies, BiggestBattleTotal,

        MostKillsInSingleBattle, MostCombosInSingleBattle, MostGoldInSingleBattle, MostExperienceInSingleBattle,
        MostKillsWithoutTakingDamage,

        B_UnitKilled, B_UnitStunned, B_BattlesPlayed,
        B_MostKillsSingleBattle, B_MostStunsSingleBattle, B_MostUnitTypesBattle,
        B_BattleStartColiseum, B_BattleStartWilderness, B_BattleStartCastle, B_BattleStartHotGates,
        B_AnimationsSaved, B_BattleStart2CustomUnits,

        N_NinjasRecruited, N_WorkersHired, N_MissionsCompleted, N_MissionsSuccess, N_MissionsFailed, N_RaidsSurvived, N_RaidersKilled, N_BuildingsConstructed,

        N_Gold, N_Wood, N_Stone, N_Iron, N_Diamond, N_Equip1Crafted, N_Equip2Crafted, N_Equip3Crafted,

        N_BestArcadeTimeSurvived, N_FastestTimeToFirstMaxNinja
    }

    private static Dictionary<Type, int> stats;
    /// <summary>
    /// Real-time moment before which File_Save will not write. It starts at 0, so the first save in
    /// a session always goes through.
    /// </summary>
    private static float saveTimeCooldown;

    public static int GetStats(Type type) {
        // Throws if neither Init nor Load has run yet. After either one has run, every enum member
        // has a key, so the lookup cannot miss.
        return stats[type];
    }

    public static void Init() {
        stats = new Dictionary<Type, int>();
        foreach(Type type in System.Enum.GetValues(typeof(Type))) {
            stats[type] = 0;
        }
        // Fastest-time stats count down toward a minimum, so this one starts high. That way the
        // first real time reported to ReplaceStatsIfLess, such as 1200, is lower and replaces it.
        stats[Type.N_FastestTimeToFirstMaxNinja] = 99999;
    }

    /// <summary>
    /// Each listed type is raised by one and then checked for its own follow-ups. A type listed
    /// twice is raised twice and checked twice. The file save happens once, after the whole list.
    /// </summary>
    public static void AddStats(params Type[] types) {
        foreach(Type type in types) {
            stats[type]++;



            switch (type) {
                case Type.N_NinjasRecruited:
                    Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.NinjasRecruited, 1);
                    Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.NinjasRecruitedTotal, 1);
                    break;
                case Type.N_RaidersKilled:
                    // The modulo limits how often the achievement is tried. With a threshold of
                    // 200 it is tried at 200, 250, 300 and so on, and a count such as 201 skips
                    // the call.
                    if(stats[type] >= 200 && stats[type]%50 == 0) {
                        Steamworks_Stats.TryAchievement("Kill50Raiders");
                    }
                    Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.RaidersKilled, 1);
                    break;
                case Type.N_Equip1Crafted:
                case Type.N_Equip2Crafted:
                case Type.N_Equip3Crafted:
                    // The three equipment counters share one total. For example, 10 + 12 + 8 = 30
                    // meets the threshold and 30 % 5 == 0, so the achievement is tried. Raising
                    // any of the three to a total of 31 skips it.
                    int count = stats[Type.N_Equip1Crafted] + stats[Type.N_Equip2Crafted] + stats[Type.N_Equip3Crafted];
                    if(count >= 30 && count%5 == 0) {
                        Steamworks_Stats.TryAchievement("Craft30PiecesOfEquipment");
                    }
                    Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.EquipmentCrafted, 1);
                    break;
                    
                case Type.N_BuildingsConstructed:
                    Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.BuildingsConstructed, 1);
                    break;
                case Type.B_UnitKilled:
                    // The three kill thresholds are checked one after another, so at 10000 kills a
                    // single increment tries all three achievements.
                    if(stats[type] >= 1000 && stats[type]%50 == 0) {
                        Steamworks_Stats.TryAchievement("kill5000Units");
                    }
                    if(stats[type] >= 5000 && stats[type]%50 == 0) {
                        Steamworks_Stats.TryAchievement("kill20000Units");
                    }
                    if(stats[type] >= 10000 && stats[type]%50 == 0) {
                        Steamworks_Stats.TryAchievement("kill50000Units");
                    }
                    Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.UnitKilled, 1);
                    // Every 156th kill (156, 312, 468…) uploads the running total to the
                    // leaderboard. Kills in between only reach the Steam stat.
                    if(stats[type]%156 == 0) {
                        Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.Name.totalKillCount, stats[Type.B_UnitKilled]);
                    }

                    break;
                case Type.B_UnitStunned:
                    if(stats[type] >= 500 && stats[type]%10 == 0) {
                        Steamworks_Stats.TryAchievement("stun100Units");
                    }
                    if(stats[type] >= 2000 && stats[type]%50 == 0) {
                        Steamworks_Stats.TryAchievement("stun1000Units");
                    }
                    Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.UnitStunned, 1);

                    break;
                case Type.B_BattlesPlayed:
                    // There is no modulo here, so once the count reaches 10 every later increment
                    // tries the achievement again.
                    if(stats[type] >= 10) {
                        Steamworks_Stats.TryAchievement("play10Battles");
                    }
                    if(stats[type] >= 50) {
                        Steamworks_Stats.TryAchievement("play100Battles");
                    }
                    Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.BattlePlayed, 1);

                    break;
                case Type.B_BattleStartColiseum:
                    if(stats[type] >= 5) {
                        Steamworks_Stats.TryAchievement("play25BattlesColiseum");
                    }
                    // All four battle-start cases repeat this same check, so whichever map's
                    // counter is raised last completes the set.
                    if(stats[Type.B_BattleStartColiseum] > 0 && stats[Type.B_BattleStartWilderness] > 0 && stats[Type.B_BattleStartCastle] > 0 && stats[Type.B_BattleStartHotGates] > 0) {
                        Steamworks_Stats.TryAchievement("play1BattleEveryMap");
                    }
                    break;
                case Type.B_BattleStartWilderness:
                    if(stats[type] >= 5) {
                        Steamworks_Stats.TryAchievement("play25Wilderness");
                    }
                    if(stats[Type.B_BattleStartColiseum] > 0 && stats[Type.B_BattleStartWilderness] > 0 && stats[Type.B_BattleStartCastle] > 0 && stats[Type.B_BattleStartHotGates] > 0) {
                        Steamworks_Stats.TryAchievement("play1BattleEveryMap");
                    }
                    break;
                case Type.B_BattleStartCastle:
                    if(stats[type] >= 5) {
                        Steamworks_Stats.TryAchievement("play25Castle");
                    }
                    if(stats[Type.B_BattleStartColiseum] > 0 && stats[Type.B_BattleStartWilderness] > 0 && stats[Type.B_BattleStartCastle] > 0 && stats[Type.B_BattleStartHotGates] > 0) {
                        Steamworks_Stats.TryAchievement("play1BattleEveryMap");
                    }
                    break;
                case Type.B_BattleStartHotGates:
                    if(stats[type] >= 5) {
                        Steamworks_Stats.TryAchievement("play25HotGates");
                    }
                    if(stats[Type.B_BattleStartColiseum] > 0 && stats[Type.B_BattleStartWilderness] > 0 && stats[Type.B_BattleStartCastle] > 0 && stats[Type.B_BattleStartHotGates] > 0) {
                        Steamworks_Stats.TryAchievement("play1BattleEveryMap");
                    }
                    break;
                case Type.B_AnimationsSaved:
                    if(stats[type] >= 10) {
                        Steamworks_Stats.TryAchievement("create10CustomAnims");
                    }
                    break;

                case Type.B_BattleStart2CustomUnits:
                    // Tried on every increment, including the first, with no threshold.
                    Steamworks_Stats.TryAchievement("play2CustomUnits");
                    if(stats[type] >= 5) {
                        Steamworks_Stats.TryAchievement("play5Battles2CustomUnits");
                    }
                    break;

                case Type.CastleRaided:
                    if(stats[type] >= 5) {
                        Steamworks_Stats.TryAchievement("take5castles");
                    }
                    break;
                case Type.VillageRaided:
                    if(stats[type] >= 10) {
                        Steamworks_Stats.TryAchievement("raid10villages");
                    }
                    break;
                case Type.KnightDefeated:
                    if(stats[type] >= 10) {
                        Steamworks_Stats.TryAchievement("defeat10knights");
                    }
                    break;
                case Type.ConvoyRaided:
                    if(stats[type] >= 10) {
                        Steamworks_Stats.TryAchievement("raid10Convoys");
                    }
                    break;
                case Type.RoamerRaided:
                    if(stats[type] >= 10) {
                        Steamworks_Stats.TryAchievement("defeat10Roamers");
                    }
                    break;
                case Type.ConvoyDefended:
                    Steamworks_Stats.TryAchievement("defendConvoy");
                    break;
                case Type.BuiltOvermapBuilding:
                    if(stats[type] >= 6) {
                        Steamworks_Stats.TryAchievement("build6OvermapBuildings");
                    }
                    break;
                case Type.UnitsStunned:
                    if(stats[type] >= 50) {
                        Steamworks_Stats.TryAchievement("stun50Units");
                    }
                    break;



                case Type.Combo_Spike:
                case Type.Combo_Whirlwind:
                case Type.Combo_Healing:
                case Type.Combo_Refresh:
                case Type.Combo_Flurry:
                case Type.Combo_Bolt:
                case Type.Combo_Inspire:
                case Type.Combo_Shield:
                case Type.Combo_Earthshatter:
                case Type.Combo_SuperSelf:
                case Type.Combo_SuperSlash:
                    // The array is rebuilt on each combo increment. The achievement is tried only
                    // when every combo counter is at least 1, and the loop stops at the first zero
                    // it finds.
                    GameState_Stats.Type[] comboStatsList = new GameState_Stats.Type[] {
                        Type.Combo_Spike,
                        Type.Combo_Whirlwind,
                        Type.Combo_Healing,
                        Type.Combo_Refresh,
                        Type.Combo_Flurry,
                        Type.Combo_Bolt,
                        Type.Combo_Inspire,
                        Type.Combo_Shield,
                        Type.Combo_Earthshatter,
                        Type.Combo_SuperSelf,
                        Type.Combo_SuperSlash
                    };

                    bool hasAllCombos = true;
                    foreach(GameState_Stats.Type comboStat in comboStatsList) {
                        if(stats[comboStat] <= 0) {
                            hasAllCombos = false;
                            break;
                        }
                    }
                    if(hasAllCombos) {
                        Steamworks_Stats.TryAchievement("useEveryComboOnce");
                    }

                    break;
                case Type.PlayerUnitsKilled:
                    // Player kills feed the same Steam stat as B_UnitKilled, but they are kept in
                    // a separate local counter.
                    Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.UnitKilled, 1);
                    break;

            }
        }
        File_Save();
    }
    /// <summary>
    /// This overload adds an arbitrary amount and does not call File_Save, so the change is written
    /// by the next save from any other path. The wood check needs the total to land exactly on a
    /// multiple of 50. For example, 980 + 20 = 1000 tries the achievement, while 990 + 20 = 1010
    /// does not.
    /// </summary>
    public static void AddStats(Type type, int amount) {
        stats[type] += amount;

        switch (type) {
            case Type.N_Wood:
                if(stats[type] >= 1000 && stats[type]%50 == 0) {
                    Steamworks_Stats.TryAchievement("Gather1000Wood");
                }
                break;
        }
    }
    //Check stats before resetting. Returns true if stats are updated
    public static bool ReplaceStatsIfBetter(Type type, int amount) {

        // These achievement checks run before the record comparison, so a qualifying amount tries
        // its achievement even when it does not beat the stored value.
        if(type == Type.MostKillsInSingleBattle && amount >= 100) {
            Steamworks_Stats.TryAchievement("kill100unitsSingleBattle");
        }
        if(type == Type.MostKillsWithoutTakingDamage && amount >= 50) {
            Steamworks_Stats.TryAchievement("kill50unitsNoDamage");
        }
        if(type == Type.BestKillCountWithSingleCombo && amount >= 15) {
            Steamworks_Stats.TryAchievement("kill15UnitsSingleCombo");
        }
        if(type == Type.MostGoldAtOnce && amount >= 5000) {
            Steamworks_Stats.TryAchievement("hold5000Gold");
        }

        // A strict greater-than: an amount equal to the stored record returns false, uploads
        // nothing and does not save.
        if(amount > stats[type]) {
            switch (type) {
                case Type.B_MostKillsSingleBattle:
                    Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.Name.mostKillsSingleBattle, amount);
                    break;
                case Type.B_MostStunsSingleBattle:
                    Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.Name.mostStunsSingleBattle, amount);
                    break;
                case Type.B_MostUnitTypesBattle:
                    Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.Name.mostUnitTypesBattle, amount);
                    break;
                case Type.N_BestArcadeTimeSurvived:
                    Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.Name.arcadeTimeSurvived, amount);
                    break;
            }


            stats[type] = amount;
            // Goes through the 30-second throttle, so a new record can stay unwritten until a
            // later save call gets past the cooldown.
            File_Save();
            return true;
        }
        return false;
    }
    //Check stats before resetting. Returns true if stats are updated
    public static bool ReplaceStatsIfLess(Type type, int amount) {
        // Mirror of ReplaceStatsIfBetter for stats where lower is better. It relies on the high
        // starting value set in Init and Load.
        if(amount < stats[type]) {
            switch (type) {
                case Type.N_FastestTimeToFirstMaxNinja:
                    Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.Name.timeToFirstMaxNinja, amount);
                    break;
            }

            stats[type] = amount;
            File_Save();
            return true;
        }
        return false;
    }

    public static void AddStatsEnvironment(OvermapNode.Environment environment, bool playerWin) {
        switch (environment) {
            case OvermapNode.Environment.Grass:
                // Both the per-environment battle count and its won or lost count are raised in
                // one AddStats call, so only one save is attempted. Environments not listed here
                // change nothing.
                AddStats(Type.GrassBattle, (playerWin ? Type.GrassBattleWon : Type.GrassBattleLost));
                break;
            case OvermapNode.Environment.Desert:
                AddStats(Type.DesertBattle, (playerWin ? Type.DesertBattleWon : Type.DesertBattleLost));
                break;
            case OvermapNode.Environment.Volcano:
                AddStats(Type.VolcanoBattle, (playerWin ? Type.VolcanoBattleWon : Type.VolcanoBattleLost));
                break;
        }
    }

    public static void BattleOver() {
    }

    public static string Save() {
        // The enum key is written through string concatenation, which gives its name. The value is
        // written as a decimal integer, with ":" between key and value and "#DIC#" between
        // entries.
        string[] saveString = new string[] {
            "" + global::MyUtils.Save_Dictionary(stats, t => "" + t, _i => "" + _i, ":", "#DIC#"),
        };
        return string.Join("#GAMESTATESTATS#", saveString);
    }

    public static void Load(string save) {
        // The split must use the same separator that Save joins with, and the dictionary sits in
        // element 0.
        string[] saveString = global::MyUtils.SplitString(save, "#GAMESTATESTATS#");

        stats = global::MyUtils.Load_Dictionary<Type, int>(saveString[0], global::MyUtils.GetEnumFromString<Type>, global::MyUtils.Parse_Int, ":", "#DIC#");
        // Keys absent from the saved data are logged and set to 0, so later lookups through
        // GetStats and AddStats still find every key.
        foreach(Type type in System.Enum.GetValues(typeof(Type))) {
            if(!stats.ContainsKey(type)) {
                Debug.Log("Stats dic doesn't contain key: " + type);
                stats[type] = 0;
            }
        }
        // A saved 0 counts as no time recorded and is reset to the starting value, so
        // ReplaceStatsIfLess can still accept a real time.
        if(stats[Type.N_FastestTimeToFirstMaxNinja]== 0) {
            stats[Type.N_FastestTimeToFirstMaxNinja] = 99999;
        }




        stats[Type.N_BestArcadeTimeSurvived] = 1;
        // The uploads run after a 3-second delay through FunctionTimer, not during Load. The
        // fastest time is uploaded only when it is above 500.
        FunctionTimer.Create(delegate {
            Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.Name.arcadeTimeSurvived, stats[Type.N_BestArcadeTimeSurvived]);
            if(stats[Type.N_FastestTimeToFirstMaxNinja]> 500) {
                Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.Name.timeToFirstMaxNinja, stats[Type.N_FastestTimeToFirstMaxNinja]);
            }
        }, 3f);
    }

    public static void File_Save_Forced() {
        // Clearing the cooldown makes the check in File_Save pass at once, because
        // realtimeSinceStartup is never negative.
        saveTimeCooldown = 0f;
        File_Save();
    }

    public static void File_Save() {
        // Calls made inside the 30-second window are dropped, not queued, so only the state at the
        // last save that got through is on disk.
        if(Time.realtimeSinceStartup >= saveTimeCooldown) {
            saveTimeCooldown = Time.realtimeSinceStartup + 30f;
            byte[] _garbage;
            SaveSystem.Save(GameHandler.FILE_GAMESTATESTATS, SaveSystem.FileData.FileType.GameState_Stats, Save(), out _garbage);
        }
    }

    public static void File_Load() {
        // When there is no save file, the dictionary is left as it was, so Init must already have
        // run.
        if(!System.IO.File.Exists(GameHandler.FILE_GAMESTATESTATS)) {
            return;
        }

        SaveSystem.FileData fileData;
        // Load only runs when SaveSystem.Load reports success. On failure the current stats are
        // kept.
        if(SaveSystem.Load(GameHandler.FILE_GAMESTATESTATS, out fileData)) {
            Load(fileData.save);
        }
    }
}

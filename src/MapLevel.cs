/*
 * Holds the current map level (three story levels plus Arcade) and the story flags that gate
 * progression. From these it derives speed multipliers, save rules and how many ninjas carry over.
 * LoadNextLevel raises OnBeforeLoadNextLevel, stores the ninjas to transfer, advances mapLevel and
 * reloads the game scene. Static events would keep their subscribers across scene loads, so
 * CleanUp clears them, and both Init and Init_Load rebuild the subscribe/unsubscribe wrapper
 * afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class NinjaTycoon {

    public static class MapLevel {

        /// <summary>
        /// Wraps adding and removing handlers on OnLevelGeneralSpeedMultiplierChanged; it is null
        /// after CleanUp until InitSubUnsub_Static runs again.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnLevelGeneralSpeedMultiplierChanged_SubUnsub = null;

        public enum Type {
            Level_1,
            Level_2,
            Level_3,
            Arcade,
        }

        public static event EventHandler OnLevelGeneralSpeedMultiplierChanged;
        public static event EventHandler OnMapLevelFinalMissionComplete;
        public static event EventHandler OnBeforeLoadNextLevel;

        /// <summary>
        /// CleanUp and Init leave this alone, so the value set by SetupNewGame or LoadNextLevel
        /// survives into the reloaded scene; Load overwrites it.
        /// </summary>
        public static Type mapLevel;

        private static List<Ninja> transferNinjaList = null; // get ninjas from a previous level before the NinjaTycoon State is initialized, which loads the ninjas from the save

        /// <summary>
        /// Story flags for the current level. Init clears them, and only AssassinateClanLeader is
        /// read here, by CanSecureNearbyRegions and CanMoveToNextLevel.
        /// </summary>
        public static bool mapLevel_MissionCompleted_ScoutClanLeaderBase;
        public static bool mapLevel_MissionCompleted_PlanClanLeaderAssassination;
        public static bool mapLevel_MissionCompleted_AssassinateClanLeader;


        public static void SetupNewGame() {
            mapLevel = Type.Level_1;
            transferNinjaList = null;
        }

        public static void SetupNewGameArcade() {
            mapLevel = Type.Arcade;
            transferNinjaList = null;
        }

        /// <summary>
        /// Only in Arcade does unlocking one of the four arcade speed researches announce a
        /// multiplier change; other research types are ignored.
        /// </summary>
        public static void FirstUpdate_New() {
            if (IsArcade()) {
                Research.OnResearchUnlocked += delegate (object sender, EventArgs e) {
                    Research.Type researchType = (Research.Type)sender;
                    switch (researchType) {
                        case Research.Type.ArcadeSpeed_1:
                        case Research.Type.ArcadeSpeed_2:
                        case Research.Type.ArcadeSpeed_3:
                        case Research.Type.ArcadeSpeed_4:
                            OnLevelGeneralSpeedMultiplierChanged?.Invoke(null, EventArgs.Empty);
                            break;
                    }
                };
            }
        }

        public static bool IsArcade() {
            return mapLevel == Type.Arcade;
        }

        /// <summary>
        /// Checks from the highest tier down, so the best unlocked tier wins; for example, tiers 1
        /// and 3 unlocked gives 3.5.
        /// </summary>
        public static float GetArcadeSpeedMultiplier() {
            if (Research.IsUnlocked(Research.Type.ArcadeSpeed_4)) return GetArcadeSpeedMultiplier(4);
            if (Research.IsUnlocked(Research.Type.ArcadeSpeed_3)) return GetArcadeSpeedMultiplier(3);
            if (Research.IsUnlocked(Research.Type.ArcadeSpeed_2)) return GetArcadeSpeedMultiplier(2);
            if (Research.IsUnlocked(Research.Type.ArcadeSpeed_1)) return GetArcadeSpeedMultiplier(1);
            return GetArcadeSpeedMultiplier(0);
        }

        /// <summary>
        /// An unknown level falls to the default label and behaves like 0, giving 1.7.
        /// </summary>
        public static float GetArcadeSpeedMultiplier(int arcadeLevel) {
            switch (arcadeLevel) {
                default:
                case 0: return 1.7f;
                case 1: return 2.4f;
                case 2: return 3f;
                case 3: return 3.5f;
                case 4: return 4f;
            }
        }

        /// <summary>
        /// The arcade score is the elapsed tick time.
        /// </summary>
        public static int GetArcadeScore() {
            return TimeTickSystem.GetTime();
        }


        private static void InitSubUnsub_Static() {
            OnLevelGeneralSpeedMultiplierChanged_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                (EventHandler h) => { OnLevelGeneralSpeedMultiplierChanged += h; },
                (EventHandler h) => { OnLevelGeneralSpeedMultiplierChanged -= h; }
            );
        }

        /// <summary>
        /// Clears the wrapper and all three events but leaves mapLevel and the mission flags
        /// unchanged.
        /// </summary>
        public static void CleanUp() {
            OnLevelGeneralSpeedMultiplierChanged_SubUnsub = null;
            OnLevelGeneralSpeedMultiplierChanged = null;
            OnMapLevelFinalMissionComplete = null;
            OnBeforeLoadNextLevel = null;
        }

        /// <summary>
        /// Keeps the same order as Init, so the wrapper exists before any loaded state is used.
        /// </summary>
        public static void Init_Load(string save) {
            CleanUp();
            InitSubUnsub_Static();
            Load(save);
        }

        public static void Init() {
            CleanUp();
            InitSubUnsub_Static();

            mapLevel_MissionCompleted_ScoutClanLeaderBase = false;
            mapLevel_MissionCompleted_PlanClanLeaderAssassination = false;
            mapLevel_MissionCompleted_AssassinateClanLeader = false;
        }

        /// <summary>
        /// Stores the level as its enum name and each flag as "1" or "0", in the order Load reads
        /// them back.
        /// </summary>
        public static string Save() {
            string[] saveArr = new string[] {
                "" + mapLevel,
                mapLevel_MissionCompleted_ScoutClanLeaderBase ? "1" : "0",
                mapLevel_MissionCompleted_PlanClanLeaderAssassination ? "1" : "0",
                mapLevel_MissionCompleted_AssassinateClanLeader ? "1" : "0",
            };
            return MyUtils.SaveStringWithEndpoints(saveArr, "MAPLEVEL");
        }


        /// <summary>
        /// Any entry other than "1" loads as false.
        /// </summary>
        public static void Load(string save) {
            string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "MAPLEVEL");
            mapLevel = MyUtils.GetEnumFromString<Type>(saveArr[0]);
            mapLevel_MissionCompleted_ScoutClanLeaderBase = saveArr[1] == "1";
            mapLevel_MissionCompleted_PlanClanLeaderAssassination = saveArr[2] == "1";
            mapLevel_MissionCompleted_AssassinateClanLeader = saveArr[3] == "1";
        }

        /// <summary>
        /// Arcade runs are never saved.
        /// </summary>
        public static bool CanSave() {
            return !IsArcade();
        }

        public static void SetTransferNinjaList(List<Ninja> ninjaList) {
            transferNinjaList = ninjaList;
        }

        public static List<Ninja> GetTransferNinjaList() {
            return transferNinjaList;
        }

        public static void CompletedFinalMission() {
            OnMapLevelFinalMissionComplete?.Invoke(null, EventArgs.Empty);
        }

        public static bool IsFinalLevel() {
            return mapLevel == Type.Level_3;
        }

        /// <summary>
        /// Requires a story level and the assassination mission finished on this level.
        /// </summary>
        public static bool CanSecureNearbyRegions() {
            return !IsArcade() && mapLevel_MissionCompleted_AssassinateClanLeader;
        }

        /// <summary>
        /// Level_3 can never advance; other levels also need the assassination done and the region
        /// fully secured.
        /// </summary>
        public static bool CanMoveToNextLevel() {
            return !IsFinalLevel() && mapLevel_MissionCompleted_AssassinateClanLeader && Regions.IsRegionFullySecured();
        }

        /// <summary>
        /// Example: Level_2 runs at 1.5; Arcade with no speed research runs at 1.7.
        /// </summary>
        public static float GetLevelGeneralSpeedMultiplier() {
            switch (mapLevel) {
            default:
            case Type.Level_1: return 1f;
            case Type.Level_2: return 1.5f;
            case Type.Level_3: return 3f;
            case Type.Arcade: return GetArcadeSpeedMultiplier();
            }
        }

        /// <summary>
        /// Arcade falls to the default label and returns 2.
        /// </summary>
        public static int GetNumberOfNinjasToTakeToNextLevel() {
            switch (mapLevel) {
            default:
            case Type.Level_1: return 2;
            case Type.Level_2: return 4;
            case Type.Level_3: return 4;
            }
        }

        public static void LoadNextLevel(List<Ninja> transferNinjaList) {
            // Raised while mapLevel still names the old level; GameStats records level time and
            // sets its carry-over flag here.
            OnBeforeLoadNextLevel?.Invoke(null, EventArgs.Empty);

            // The list is kept in a static field so it is still there after the scene reload,
            // before the ninja save is loaded.
            SetTransferNinjaList(transferNinjaList);

            // Only Level_1 and Level_2 advance and reload; for Level_3 or Arcade the event is
            // still raised and the list stored, but no scene loads.
            switch (mapLevel) {
            case Type.Level_1:
                mapLevel = Type.Level_2;
                V_GameHandler.Load(V_GameHandler.SceneType.NinjaTycoon);
                break;
            case Type.Level_2:
                mapLevel = Type.Level_3;
                V_GameHandler.Load(V_GameHandler.SceneType.NinjaTycoon);
                break;
            }
        }

    }
}

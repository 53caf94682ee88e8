/*
 * Tracks per-run statistics (recruits, hires, missions, raids, buildings, crafted equipment,
 * gathered resources and per-level time) as static counters, and mirrors most increments into
 * GameState_Stats. Init resets the counters through CleanUp and then defers attaching every
 * game-event handler until FirstUpdate_Late fires. Each handler bumps one counter. The
 * isLoadingNextLevel flag lets the counters survive a level transition, because CleanUp returns
 * early while it is set. Only ninjasRecruited and workersHired go through Save and Init_Load.
 * GetTotalMonths adds the stored level times to the current tick clock.
 */
using System;
using UnityEngine;

public static partial class NinjaTycoon {

    public static class GameStats {

        /// <summary>
        /// Run counters, each raised only by its handler in Init; every handler except the
        /// level-time one also calls GameState_Stats.AddStats with the matching type.
        /// </summary>
        public static int ninjasRecruited;
        public static int workersHired;
        public static int missionsCompleted;
        public static int missionsSuccess;
        public static int missionsFailed;
        public static int raidsSurvived;
        public static int raidersKilled;
        public static int buildingsConstructed;
        /// <summary>
        /// Tick time captured when Level_1 or Level_2 is left, so GetTotalMonths can add time from
        /// earlier levels to the current clock.
        /// </summary>
        public static int level1Time;
        public static int level2Time;

        /// <summary>
        /// Running sums of resource amounts, raised by args.amount rather than by one.
        /// </summary>
        public static int goldGathered;
        public static int woodGathered;
        public static int stoneGathered;
        public static int ironGathered;
        public static int diamondGathered;

        /// <summary>
        /// Counts of crafted equipment by tier 1, 2 and 3; other tiers are not counted.
        /// </summary>
        public static int equip1Crafted;
        public static int equip2Crafted;
        public static int equip3Crafted;

        /// <summary>
        /// Set by the OnBeforeLoadNextLevel handler and cleared at the end of Init, so the CleanUp
        /// that runs during the next scene's setup keeps the totals.
        /// </summary>
        private static bool isLoadingNextLevel;

        public static void CleanUp() {
            // While a level transition is in progress, returning here carries every counter and
            // both level times into the next level instead of zeroing them.
            if (isLoadingNextLevel) {
                // Ignore restart
                return;
            }
            ninjasRecruited = 0;
            workersHired = 0;
            missionsCompleted = 0;
            missionsSuccess = 0;
            missionsFailed = 0;
            raidsSurvived = 0;
            raidersKilled = 0;
            buildingsConstructed = 0;
            level1Time = 0;
            level2Time = 0;

            goldGathered = 0;
            woodGathered = 0;
            stoneGathered = 0;
            ironGathered = 0;
            diamondGathered = 0;

            equip1Crafted = 0;
            equip2Crafted = 0;
            equip3Crafted = 0;
        }

        /// <summary>
        /// Order matters: CleanUp must see the flag from the previous level before it is cleared,
        /// otherwise a level change would wipe the stats.
        /// </summary>
        public static void Init() {
            CleanUp();
            isLoadingNextLevel = false;

            // The handlers are attached only when FirstUpdate_Late is raised, not during Init
            // itself.
            FirstUpdate_Late += delegate {
                Ninja.OnRecruitNinja += delegate (object sender, EventArgs e) {
                    Ninja.OnRecruitNinjaEventArgs args = e as Ninja.OnRecruitNinjaEventArgs;
                    // A recruit whose ninjaHouse is null raises the event but is not counted.
                    if (args.ninjaHouse != null) {
                        ninjasRecruited++;
                        GameState_Stats.AddStats(GameState_Stats.Type.N_NinjasRecruited);
                    }
                };

                Worker.OnHiredWorker += delegate (object sender, EventArgs e) {
                    workersHired++;
                    GameState_Stats.AddStats(GameState_Stats.Type.N_WorkersHired);
                };

                // Every finished mission counts as completed, then falls into exactly one of
                // success or failure according to the outcome result.
                Mission.OnFinishedMission += delegate (object sender, EventArgs e) {
                    missionsCompleted++;
                    GameState_Stats.AddStats(GameState_Stats.Type.N_MissionsCompleted);
                    Mission.OnFinishedMissionEventArgs args = e as Mission.OnFinishedMissionEventArgs;

                    if (args.finishMissionResults.outcomeResult.IsSuccess()) {
                        missionsSuccess++;
                        GameState_Stats.AddStats(GameState_Stats.Type.N_MissionsSuccess);
                    } else {
                        missionsFailed++;
                        GameState_Stats.AddStats(GameState_Stats.Type.N_MissionsFailed);
                    }
                };
                Raid.OnRaiderKilled += delegate (object sender, EventArgs e) {
                    raidersKilled++;
                    GameState_Stats.AddStats(GameState_Stats.Type.N_RaidersKilled);
                };
                Raid.OnRaidEnd += delegate (object sender, EventArgs e) {
                    raidsSurvived++;
                    GameState_Stats.AddStats(GameState_Stats.Type.N_RaidsSurvived);
                };
                V_ObjectInfo_NinjaTycoon_Building.OnNewBuilding += delegate (object sender, EventArgs e) {
                    buildingsConstructed++;
                    GameState_Stats.AddStats(GameState_Stats.Type.N_BuildingsConstructed);
                };
                // LoadNextLevel raises this before it changes mapLevel, so the switch below still
                // sees the level being left.
                MapLevel.OnBeforeLoadNextLevel += delegate (object sender, EventArgs e) {
                    isLoadingNextLevel = true;
                    // Leaving Level_1 stores the current tick time in level1Time; leaving Level_3
                    // or Arcade records no time.
                    switch (MapLevel.mapLevel) {
                    case MapLevel.Type.Level_1: level1Time = TimeTickSystem.GetTime(); break;
                    case MapLevel.Type.Level_2: level2Time = TimeTickSystem.GetTime(); break;
                    }
                };

                Equip.OnEquipCrafted += delegate (object sender, EventArgs e) {
                    Equip equip = sender as Equip;
                    // Equipment is told apart by the tier of the sender cast to Equip.
                    switch (equip.GetTier()) {
                    case 1: equip1Crafted++; GameState_Stats.AddStats(GameState_Stats.Type.N_Equip1Crafted); break;
                    case 2: equip2Crafted++; GameState_Stats.AddStats(GameState_Stats.Type.N_Equip2Crafted); break;
                    case 3: equip3Crafted++; GameState_Stats.AddStats(GameState_Stats.Type.N_Equip3Crafted); break;
                    }
                };

                // All five resource types are matched, so each added amount lands in exactly one
                // sum.
                OnResourceAdded += delegate (object sender, EventArgs e) {
                    OnResourceAddedEventArgs args = e as OnResourceAddedEventArgs;
                    switch (args.type) {
                    case Resource.Type.Gold: goldGathered += args.amount; GameState_Stats.AddStats(GameState_Stats.Type.N_Gold, args.amount); break;
                    case Resource.Type.Wood: woodGathered += args.amount; GameState_Stats.AddStats(GameState_Stats.Type.N_Wood, args.amount); break;
                    case Resource.Type.Stone: stoneGathered += args.amount; GameState_Stats.AddStats(GameState_Stats.Type.N_Stone, args.amount); break;
                    case Resource.Type.Iron: ironGathered += args.amount; GameState_Stats.AddStats(GameState_Stats.Type.N_Iron, args.amount); break;
                    case Resource.Type.Diamond: diamondGathered += args.amount; GameState_Stats.AddStats(GameState_Stats.Type.N_Diamond, args.amount); break;
                    }
                };
            };
        }

        /// <summary>
        /// Init runs first, so the handlers are set up even when there is nothing to load.
        /// </summary>
        public static void Init_Load(string save) {
            Init();
            // An empty save leaves the counters as CleanUp left them, which is zero unless a level
            // transition is in progress.
            if (save == string.Empty) return;
            string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "GAMESTATS");
            ninjasRecruited = int.Parse(saveArr[0]);
            workersHired = int.Parse(saveArr[1]);
        }


        /// <summary>
        /// Writes the two counters in the order Init_Load reads them, index 0 then index 1, inside
        /// GAMESTATS endpoints.
        /// </summary>
        public static string Save() {
            string[] saveArr = new string[] {
                "" + ninjasRecruited,
                "" + workersHired,
            };
            return MyUtils.SaveStringWithEndpoints(saveArr, "GAMESTATS");
        }


        /// <summary>
        /// Example: 1800 current ticks plus level1Time 900 and level2Time 900 gives 3600, divided
        /// by 900 is 4.0.
        /// </summary>
        public static float GetTotalMonths() {
            float tickTime = TimeTickSystem.GetTime();
            tickTime += level1Time;
            tickTime += level2Time;
            return tickTime / 900f;
        }

    }

    public class OnNewMonthEventArgs : EventArgs {
        public int lastMonth;
        public int lastYear;
    }

    public class OnResourceAddedEventArgs : EventArgs {
        public Resource.Type type;
        public int amount;
    }

}

/*
 * Holds the game-wide state of one tycoon session: the save waiting to be loaded, calendar fields,
 * resource amounts and population caps. It also wires the subsystems together through events.
 * StartNewGame, StartNewGameArcade and LoadGame set or clear loadSave, reset everything through
 * SetupNewGame and CleanUp, and then ask V_GameHandler to load the scene. After that, InitOrLoad
 * either builds fresh state with Init or rebuilds it from the save with Load; both paths finish by
 * calling CalcPopCap. The handlers in InitSubscribeEvents react to workers, ninjas, buildings,
 * missions and research. They assign housing and jobs, advance the clan-leader quest chain and
 * report Steamworks achievements and stats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static MyUtils;

public static partial class NinjaTycoon {

    public const float BUILD_QUADRANT_SIZE = 5f;

    // Load
    private static string loadSave;
    /// <summary>
    /// Parsed form of the save, stored by Init_Load. The raw text in loadSave decides the path in
    /// InitOrLoad: any non-null value means a save is pending.
    /// </summary>
    private static FileSystem.SaveFile loadSaveFile;

    /// <summary>
    /// Cleared at the start of Init_Load, before any subsystem is restored, so delegates from an
    /// earlier load do not carry over into this one.
    /// </summary>
    public static Action LoadLinkReferences;
    /// <summary>
    /// Reset to null in CleanUp along with the other static events.
    /// </summary>
    public static Action FirstUpdate_Late;

    // Status
    private static int maxNinjaAmountRecruited;
    /// <summary>
    /// Calendar counters, set to 0 by Init.
    /// </summary>
    private static int day;
    private static int month;
    private static int year;
    private static TimeState timeState;
    private static bool timeStateLocked;

    /// <summary>
    /// Calendar constants: 900 ticks make a month and 12 months make a year.
    /// </summary>
    private const int TICKS_PER_MONTH = 900;
    private const int MONTHS_PER_YEAR = 12;
    /// <summary>
    /// Base years for the three levels, 10 apart: 1500, 1510 and 1520. The OnNewMonth handler
    /// compares GetYear() with YEAR_BASE_LEVEL1 + 1, which is 1501.
    /// </summary>
    private const int YEAR_BASE_LEVEL1 = 1500;
    private const int YEAR_BASE_LEVEL2 = 1510;
    private const int YEAR_BASE_LEVEL3 = 1520;

    /// <summary>
    /// One Resource per type, looked up by its type. Init rebuilds this dictionary with each of the
    /// five types at amount 0.
    /// </summary>
    private static Dictionary<Resource.Type, Resource> resourceDic;

    /// <summary>
    /// Sub/unsub handlers that CleanUp nulls together with the matching OnPopCapCalculated and
    /// OnTimeStateChanged events.
    /// </summary>
    public static EventHandlerClass.SubUnsubHandler OnPopCapCalculated_SubUnsub;
    public static EventHandlerClass.SubUnsubHandler OnTimeStateChanged_SubUnsub;

    // Pop Cap
    private static int popCapWorker;
    private static int popCapNinja;
    /// <summary>
    /// Per-house population increments: each house adds 3 worker slots and 1 ninja slot.
    /// </summary>
    public const int POP_CAP_WORKER_INCREASE_PER_HOUSE = 3;
    public const int POP_CAP_NINJA_INCREASE_PER_HOUSE = 1;

    /// <summary>
    /// Clears loadSave so that InitOrLoad later takes the fresh Init path. The reset runs before
    /// the scene load is requested.
    /// </summary>
    public static void StartNewGame() {
        loadSave = null;
        SetupNewGame();

        V_GameHandler.Load(V_GameHandler.SceneType.NinjaTycoon);
    }

    /// <summary>
    /// LoadGame also uses this method, so new and loaded games go through the same CleanUp and
    /// MapLevel setup.
    /// </summary>
    public static void SetupNewGame() {
        CleanUp();
        NinjaTycoon.MapLevel.SetupNewGame();
    }

    /// <summary>
    /// Arcade twin of StartNewGame; it differs only in the MapLevel setup it calls.
    /// </summary>
    public static void StartNewGameArcade() {
        loadSave = null;
        SetupNewGameArcade();

        V_GameHandler.Load(V_GameHandler.SceneType.NinjaTycoon);
    }

    public static void SetupNewGameArcade() {
        CleanUp();
        NinjaTycoon.MapLevel.SetupNewGameArcade();
    }

    /// <summary>
    /// The file contents are stored in loadSave first; after the scene loads, InitOrLoad sees the
    /// non-null value and calls Load.
    /// </summary>
    public static void LoadGame(string fileName) {
        loadSave = FileSystem.File_Load(fileName);
        SetupNewGame();
        V_GameHandler.Load(V_GameHandler.SceneType.NinjaTycoon);
    }

    static bool IsLoading() {
        return loadSave != null;
    }

    /// <summary>
    /// Parses the save text into a SaveFile and restores every subsystem from it through Init_Load.
    /// </summary>
    public static void Load(string save) {
        Init_Load(FileSystem.SaveFile.Load(save));
    }

    /// <summary>
    /// A null loadSave means a new game, so Init runs; any other value is treated as save text and
    /// handed to Load.
    /// </summary>
    public static void InitOrLoad() {
        if (loadSave == null) {
            Init();
        } else {
            NinjaTycoon.Load(loadSave);
        }
    }

    /// <summary>
    /// Nulls every static event and sub/unsub handler so that handlers from the previous session
    /// stop firing and are not called twice once they are subscribed again. Each subsystem then
    /// clears its own state.
    /// </summary>
    public static void CleanUp() {
        Debug.Log("NinjaTycoon.CleanUp");

        OnPopCapCalculated_SubUnsub = null;
        OnTimeStateChanged_SubUnsub = null;

        OnPopCapCalculated = null;
        OnTimeStateChanged = null;

        OnNewMonth = null;
        OnMaxNinjaAmountRecruitedChanged = null;
        OnResourceAdded = null;
        OnResourceRemoved = null;

        FirstUpdate_Late = null;

        FileSystem.CleanUp();
        TimeTickSystem.CleanUp();
        MapLevel.CleanUp();
        SideMessages.CleanUp();
        Ninja.CleanUp();
        Worker.CleanUp();
        MissionInfo.CleanUp();
        Mission.CleanUp();
        Research.CleanUp();
        Equip.CleanUp();
        Raid.CleanUp();
        Regions.CleanUp();
        GoalSystem.CleanUp();
        SkillTraining.CleanUp();
        V_ObjectInfo_NinjaTycoon_Building.CleanUp();
        Reinforcements.CleanUp();
        GameStats.CleanUp();
    }

    /// <summary>
    /// Follows the same subsystem order as Init. Systems with saved data (time, map, side messages,
    /// mission info, research, raid, game stats) get their section of saveFile; the rest start
    /// fresh. GlobalSave is restored after all of them, and CalcPopCap runs last, once map and
    /// subsystems are rebuilt.
    /// </summary>
    private static void Init_Load(FileSystem.SaveFile saveFile) {
        Debug.Log("NinjaTycoon.Init_Load");
        InitSubUnsub_Static();

        NinjaTycoon.loadSaveFile = saveFile;
        LoadLinkReferences = null;

        FileSystem.Init();
        TimeTickSystem.Init_Load(saveFile.timeTickSystem);
        MapLevel.Init_Load(saveFile.mapLevel);
        SideMessages.Init_Load(saveFile.sideMessages);
        Ninja.Init();
        Worker.Init();
        MissionInfo.Init_Load(saveFile.missionInfo);
        Mission.Init();
        Research.Init_Load(saveFile.research);
        Equip.Init();
        Raid.Init_Load(saveFile.raid);
        Regions.Init();
        GoalSystem.Init();
        SkillTraining.Init();
        V_ObjectInfo_NinjaTycoon_Building.Init();
        Reinforcements.Init();
        GameStats.Init_Load(saveFile.gameStats);

        GlobalSave.Load(saveFile.globalSave);

        CalcPopCap();
    }

    /// <summary>
    /// Sets up every subsystem in a fixed order, then zeroes the counters, calendar and resources,
    /// and finally computes the population caps.
    /// </summary>
    public static void Init() {
        Debug.Log("NinjaTycoon.Init");
        InitSubUnsub_Static();

        FileSystem.Init();
        TimeTickSystem.Init();
        MapLevel.Init();
        SideMessages.Init();
        Ninja.Init();
        Worker.Init();
        MissionInfo.Init();
        Mission.Init();
        Research.Init();
        Equip.Init();
        Raid.Init();
        Regions.Init();
        GoalSystem.Init();
        SkillTraining.Init();
        V_ObjectInfo_NinjaTycoon_Building.Init();
        Reinforcements.Init();
        GameStats.Init();

        // Resetting the record makes OnMaxNinjaAmountRecruitedChanged fire again starting from the
        // first recruit.
        maxNinjaAmountRecruited = 0;

        day = 0;
        month = 0;
        year = 0;

        // A new dictionary, so no amounts from a previous session survive; all five resource types
        // start at 0.
        resourceDic = new Dictionary<Resource.Type, Resource>();
        resourceDic[Resource.Type.Gold] = new Resource { type = Resource.Type.Gold, amount = 0 };
        resourceDic[Resource.Type.Wood] = new Resource { type = Resource.Type.Wood, amount = 0 };
        resourceDic[Resource.Type.Stone] = new Resource { type = Resource.Type.Stone, amount = 0 };
        resourceDic[Resource.Type.Iron] = new Resource { type = Resource.Type.Iron, amount = 0 };
        resourceDic[Resource.Type.Diamond] = new Resource { type = Resource.Type.Diamond, amount = 0 };

        CalcPopCap();
    }

    /// <summary>
    /// Several events get more than one handler here; for example, OnNewBuilding gets three and
    /// OnRecruitNinja two. They are added in order, so the gameplay handlers come before the
    /// achievement handlers on the same event.
    /// </summary>
    private static void InitSubscribeEvents() {
        Worker.OnHiredWorker += delegate (object sender, EventArgs e) {
            // Assign free worker to first idle/null building
            Worker worker = sender as Worker;
            // The house is found before auto-assignment, so a newly hired worker is housed even if
            // no job is available.
            if (worker.house == null) {
                V_ObjectInfo_NinjaTycoon_Building house = V_ObjectInfo_NinjaTycoon_Building.FindHouseForWorker(worker);
                worker.house = house;
            }
            TryAutoAssignWorker(worker);
        };
        Worker.OnAnyChangeActivity += delegate (object sender, EventArgs e) {
            // Worker is becoming idle
            Worker worker = sender as Worker;
            // Only workers that have just become idle are offered a new job; busy workers are left
            // alone.
            if (worker.IsIdle()) {
                TryAutoAssignWorker(worker);
            }
        };
        Worker.OnFiredWorker += delegate (object sender, EventArgs e) {
            // Worker got fired, remove from house
            Worker worker = sender as Worker;
            // Frees the fired worker's slot in its house, so it counts toward capacity again.
            V_ObjectInfo_NinjaTycoon_Building.RemoveWorkerFromHouse(worker);
        };
        V_ObjectInfo_NinjaTycoon_Building.OnAnyBuildingDemolished += delegate (object sender, EventArgs e) {
            V_ObjectInfo_NinjaTycoon_Building building = sender as V_ObjectInfo_NinjaTycoon_Building;
            if (building != null) {
            }
        };
        V_ObjectInfo_NinjaTycoon_Building.OnNewBuilding += delegate (object sender, EventArgs e) {
            V_ObjectInfo_NinjaTycoon_Building building = sender as V_ObjectInfo_NinjaTycoon_Building;
            // Iron is shown once either building type that works with iron is placed.
            if (building.buildingType == BuildingType.Blacksmith || building.buildingType == BuildingType.HarvestIron) {
                V_Window_NinjaTycoon_Info.SetResourceIronVisible();
            }
        };
        Ninja.OnRecruitNinja += delegate (object sender, EventArgs e) {
            Ninja ninja = sender as Ninja;
            // New recruit, find free house
            if (ninja.house == null) {
                V_ObjectInfo_NinjaTycoon_Building foundNinjaHouse = V_ObjectInfo_NinjaTycoon_Building.FindHouseForNinja(ninja);
                ninja.house = foundNinjaHouse;
            }

            // The quest chain depends on the ninja count. Scouting needs 4 ninjas. Planning needs
            // 7 plus the scouting mission done; the assassination needs 10 plus planning done.
            // With 7 ninjas and scouting done, every further recruit calls the planning spawn
            // again.
            if (GetAmountNinja() >= 4) {
                MissionInfo.TrySpawnQuestMissionInfo_ScoutClanLeaderBase();
            }
            if (GetAmountNinja() >= 7) {
                if (MapLevel.mapLevel_MissionCompleted_ScoutClanLeaderBase) {
                    MissionInfo.TrySpawnQuestMissionInfo_PlanClanLeaderAssassination();
                }
            }
            if (GetAmountNinja() >= 10) {
                if (MapLevel.mapLevel_MissionCompleted_PlanClanLeaderAssassination) {
                    MissionInfo.TrySpawnQuestMissionInfo_AssassinateClanLeader();
                }
            }
            if (GetAmountNinja() >= 7) {
                V_Window_NinjaTycoon_Info.SetResourceDiamondVisible();
            }
            // The record only ever rises, and its event fires only on a new high. Going from 5 to
            // 4 ninjas and back to 5 fires nothing.
            if (GetAmountNinja() > maxNinjaAmountRecruited) {
                maxNinjaAmountRecruited = GetAmountNinja();
                if (OnMaxNinjaAmountRecruitedChanged != null) OnMaxNinjaAmountRecruitedChanged(null, EventArgs.Empty);
            }
        };
        Ninja.OnAnyNinjaDead += delegate (object sender, EventArgs e) {
            Ninja ninja = sender as Ninja;
            // Death, firing, region duty and reinforcement duty all free the ninja's house slot,
            // through these four handlers.
            V_ObjectInfo_NinjaTycoon_Building.RemoveNinjaFromHouse(ninja);
        };
        Ninja.OnAnyNinjaFired += delegate (object sender, EventArgs e) {
            Ninja ninja = sender as Ninja;
            V_ObjectInfo_NinjaTycoon_Building.RemoveNinjaFromHouse(ninja);
        };
        Ninja.OnAnyNinjaSentToRegion += delegate (object sender, EventArgs e) {
            Ninja ninja = sender as Ninja;
            V_ObjectInfo_NinjaTycoon_Building.RemoveNinjaFromHouse(ninja);
        };
        Ninja.OnAnyNinjaSentToReinforcements += delegate (object sender, EventArgs e) {
            Ninja ninja = sender as Ninja;
            V_ObjectInfo_NinjaTycoon_Building.RemoveNinjaFromHouse(ninja);
        };
        V_ObjectInfo_NinjaTycoon_Building.OnNewBuilding += delegate (object sender, EventArgs e) {
            V_ObjectInfo_NinjaTycoon_Building building = sender as V_ObjectInfo_NinjaTycoon_Building;
            // Takes the first idle worker each pass and re-reads the idle list every time. The
            // loop stops when the building needs no more workers or no idle worker is left.
            while (building.NeedsWorker() && Worker.GetIdleWorkerList().Count > 0) {
                Worker worker = Worker.GetIdleWorkerList()[0];
                // Add worker to wait at new building
                building.AddWorker(worker);
                worker.iWorker.SetActivityBuilding(building);
            }
        };
        Mission.OnFinishedMission += delegate (object sender, EventArgs e) {
            Mission.OnFinishedMissionEventArgs args = e as Mission.OnFinishedMissionEventArgs;
            Mission mission = sender as Mission;
            // Covers the other order of the quest chain. If the ninja count was already reached
            // before a step succeeded, the next step spawns here instead of on the next recruit.
            if (mission != null) {
                if (args.finishMissionResults.outcomeResult.IsSuccess()) {
                    // Mission success
                    if (args.missionInfo.type == MissionInfo.Type.Quest_ScoutClanLeaderBase) {
                        MapLevel.mapLevel_MissionCompleted_ScoutClanLeaderBase = true;
                        if (GetAmountNinja() >= 7) {
                            MissionInfo.TrySpawnQuestMissionInfo_PlanClanLeaderAssassination();
                        }
                    }
                    if (args.missionInfo.type == MissionInfo.Type.Quest_PlanClanLeaderAssassination) {
                        MapLevel.mapLevel_MissionCompleted_PlanClanLeaderAssassination = true;
                        if (GetAmountNinja() >= 10) {
                            MissionInfo.TrySpawnQuestMissionInfo_AssassinateClanLeader();
                        }
                    }
                    if (args.missionInfo.type == MissionInfo.Type.Quest_AssassinateClanLeader) {
                        MapLevel.mapLevel_MissionCompleted_AssassinateClanLeader = true;
                        // The final quest sets its flag and opens the level-end window.
                        // MapLevel.CompletedFinalMission runs only from that window's callback.
                        V_Window_NinjaTycoon_LevelEnd.Show(delegate {
                            MapLevel.CompletedFinalMission();
                        });
                    }
                }
            }
        };

        Research.OnResearchUnlocked += delegate (object sender, EventArgs e) {
            Research.Type type = (Research.Type)sender;
            switch (type) {
                case Research.Type.BuildArea_1:
                    // Widens the buildable area to the rectangle between the LL and UR marker
                    // transforms, and switches the wall objects to the next set.
                    BuildQuadrantSystem.SetValidArea(GetMapInfo().Find("BuildArea_1_LL").localPosition, GetMapInfo().Find("BuildArea_1_UR").localPosition, true);
                    V_GameHandler.GetMapSpecials().Find("Walls_0").gameObject.SetActive(false);
                    V_GameHandler.GetMapSpecials().Find("Walls_1").gameObject.SetActive(true);

                    // The wall swap changes where units can walk, so the pathfinding data is
                    // scanned again.
                    V_GameHandler.RescanPathfinding();
                    break;
                case Research.Type.BuildArea_2:
                    BuildQuadrantSystem.SetValidArea(GetMapInfo().Find("BuildArea_2_LL").localPosition, GetMapInfo().Find("BuildArea_2_UR").localPosition, true);
                    V_GameHandler.GetMapSpecials().Find("Walls_0").gameObject.SetActive(false);
                    V_GameHandler.GetMapSpecials().Find("Walls_1").gameObject.SetActive(false);
                    V_GameHandler.GetMapSpecials().Find("Walls_2").gameObject.SetActive(true);

                    V_GameHandler.RescanPathfinding();
                    break;
            }
        };

        // --Steam Achievement Events--//
        Ninja.OnRecruitNinja += delegate (object sender, EventArgs e) {
            // Tried on every recruit; the 10-ninja check uses the count after this recruit.
            Steamworks_Stats.TryAchievement("RecruitANinja");
            if (GetAmountNinja() >= 10) {
                Steamworks_Stats.TryAchievement("Recruit10Ninjas");
            }
        };
        Worker.OnHiredWorker += delegate (object sender, EventArgs e) {
            if (GetAmountWorker() >= 30) {
                Steamworks_Stats.TryAchievement("Hire30Workers");
            }
        };
        Reinforcements.OnLevelChanged += delegate (object sender, EventArgs e) {
            if (Reinforcements.GetLevel() >= 290) {
                Steamworks_Stats.TryAchievement("ReinforcementsBarAlmostFull");
            }
        };
        OnResourceAdded += delegate (object sender, EventArgs e) {
            // Both conditions must hold at the moment of the addition: 5000 or 5050 gold passes,
            // 5010 does not.
            if (GetResource_Gold() >= 5000 && GetResource_Gold() % 50 == 0) {
                Steamworks_Stats.TryAchievement("Hold5000Gold");
            }
            if (GetResource_Diamond() >= 1) {
                Steamworks_Stats.TryAchievement("GatherADiamond");
            }
        };
        // No outcome check here, so every finished mission counts toward MissionsCompleted and
        // these achievements, even one that failed.
        Mission.OnFinishedMission += delegate (object sender, EventArgs e) {
            //complete a mission
            Steamworks_Stats.TryAchievement("CompleteAMission");
            Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.MissionsCompleted, 1);

            Mission mission = sender as Mission;
            MissionInfo mInfo = mission.GetMissionInfo();
            //complete a mission that is difficulty level 3 or higher
            if (mInfo.difficulty >= 3) {
                Steamworks_Stats.TryAchievement("CompleteMission4");
            }
            //complete a mission that is difficulty level 6 or higher
            if (mInfo.difficulty >= 6) {
                Steamworks_Stats.TryAchievement("CompleteMission7");
            }
            //complete a mission that is difficulty level 9 or higher
            if (mInfo.difficulty >= 9) {
                Steamworks_Stats.TryAchievement("CompleteMission10");
            }
            //complete a mission with 5 or more ninjas
            if (mission.GetNinjaList().Count >= 5) {
                Steamworks_Stats.TryAchievement("CompleteAMissionWith5Ninjas");
            }
            //complete a mission with a level 100 ninja
            if (mInfo.difficulty >= 0 && mission.GetNinjaList().Count == 1) {
                // Also requires that exactly one ninja went on the mission; difficulty >= 0
                // accepts any non-negative difficulty.
                if (mission.GetNinjaList()[0].GetLevelNumber100() >= 100) {
                    Steamworks_Stats.TryAchievement("CompleteMissionDiff1Lvl100Ninja");
                }
            }

            // Reported whenever this quest finishes, without the success check used by the handler
            // above.
            if (mInfo.type == MissionInfo.Type.Quest_AssassinateClanLeader) {
                Steamworks_Stats.TryAchievement("AssassinateTheClanLeader");
            }
        };
        Ninja.OnAnyNinjaSentToRegion += delegate (object sender, EventArgs e) {
            Steamworks_Stats.TryAchievement("SendNinjaSecureRegion");
        };
        Ninja.OnAnyNinjaSentToReinforcements += delegate (object sender, EventArgs e) {
            Steamworks_Stats.TryAchievement("SendNinjaReinforceOutpost");
        };
        Ninja.OnAnyNinjaLevelChanged += delegate (object sender, EventArgs e) {
            Ninja ninja = sender as Ninja;
            // ninja is specialized
            if (ninja.IsSpecialized()) {
                Steamworks_Stats.TryAchievement("SpecializeANinja");
            }
            //ninja fully maxed
            if (ninja.GetLevelNumber100() >= 100) {
                // A ninja whose level stays at or above 100 triggers this block, and adds to both
                // max-ninja stats, each time this event fires for it.
                Steamworks_Stats.TryAchievement("FullyMaxANinja");
                Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.MaxNinjas, 1);
                Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.MaxNinjasTotal, 1);

                // Fastest-time records are kept only for the campaign levels and Arcade maps.
                if (MapLevel.mapLevel <= MapLevel.Type.Level_3 || MapLevel.mapLevel == MapLevel.Type.Arcade) {
                    // Passes the current tick time; the name ReplaceStatsIfLess suggests the
                    // stored record is kept only if it is lower.
                    GameState_Stats.ReplaceStatsIfLess(GameState_Stats.Type.N_FastestTimeToFirstMaxNinja, TimeTickSystem.GetTime());
                }
            }
        };

        Research.OnResearchUnlocked += delegate (object sender, EventArgs e) {
            Research.Type type = (Research.Type)sender;
            // BuildArea_2, TrainingField_3 and Tower_2 each have their own achievement; other
            // research types fall through to the global check.
            switch (type) {
                //unlock second build area
                case Research.Type.BuildArea_2:
                    Steamworks_Stats.TryAchievement("ResearchBuildArea2");
                    break;
                //reach training field level 3
                case Research.Type.TrainingField_3:
                    Steamworks_Stats.TryAchievement("ResearchTrainingField3");
                    break;
                //unlock tower level 2
                case Research.Type.Tower_2:
                    Steamworks_Stats.TryAchievement("ResearchTower2");
                    break;
            }
            //unlock all research
            if (Research.IsEverythingUnlocked()) {
                Steamworks_Stats.TryAchievement("UnlockAllResearch");
            }
        };
        Equip.OnEquipCrafted += delegate (object sender, EventArgs e) {
            //craft a tier 1 equipment
            Equip equip = sender as Equip;
            // The tiers add up: crafting tier 3 tries the tier 1, 2 and 3 achievements in one
            // call.
            if (equip.GetTier() >= 1) {
                Steamworks_Stats.TryAchievement("CraftTier1Equip");
            }
            //craft a tier 2 equipment
            if (equip.GetTier() >= 2) {
                Steamworks_Stats.TryAchievement("CraftTier2Equip");
            }
            //craft a tier 3 equipment
            if (equip.GetTier() >= 3) {
                Steamworks_Stats.TryAchievement("CraftTier3Equip");
            }
        };
        // OnAnyNinjaListChanged
        Regions.OnAnyNinjaListChanged += delegate (object sender, EventArgs e) {
            //secure a region
            if (Regions.IsRegionFullySecured()) {
                // Checked on every ninja-list change in any region, not only when ninjas are
                // added.
                Steamworks_Stats.TryAchievement("TakeOverARegion");
            }
            //secure final region
            if (Regions.IsRegionFullySecured() && (MapLevel.mapLevel == MapLevel.Type.Level_3)) {
                // Same check as above, limited to Level_3.
                Steamworks_Stats.TryAchievement("TakeOverFinalRegion");
            }
        };
        Raid.OnRaidEnd += delegate (object sender, EventArgs e) {
            //survive a raid
            Steamworks_Stats.TryAchievement("SurviveARaid");
        };
        Raid.OnRaiderKilled += delegate (object sender, EventArgs e) {
            // --RaidersKilled-- //
            GameState_Stats.AddStats(GameState_Stats.Type.N_RaidersKilled);
        };
        V_ObjectInfo_NinjaTycoon_Building.OnNewBuilding += delegate (object sender, EventArgs e) {
            V_ObjectInfo_NinjaTycoon_Building building = sender as V_ObjectInfo_NinjaTycoon_Building;

            // Each new building also rechecks the training-field count and the total building
            // count from instanceList; demolished buildings are not counted.
            if (building.buildingType == BuildingType.Hospital) {
                Steamworks_Stats.TryAchievement("BuildHospital");
            }
            List<V_ObjectInfo_NinjaTycoon_Building> trainingFieldList = V_ObjectInfo_NinjaTycoon_Building.GetBuildingList(BuildingType.TrainingField);
            if (trainingFieldList.Count >= 4) {
                Steamworks_Stats.TryAchievement("Build4TrainingFields");
            }
            if (V_ObjectInfo_NinjaTycoon_Building.instanceList.Count >= 20) {
                Steamworks_Stats.TryAchievement("Construct20Buildings");
            }
        };

        OnNewMonth += delegate (object sender, EventArgs e) {
            //--StatsUpdated--//
            Steamworks_Stats.SendAllStats();

            if (MapLevel.IsArcade()) {
                // Only arcade maps are checked, and the year must be at least 1501.
                if (GetYear() >= YEAR_BASE_LEVEL1 + 1) {
                    Steamworks_Stats.TryAchievement("SurviveArcadeMode");
                }
            }
        };

    }

    /// <summary>
    /// Puts the ninja into its region-securing state first, then adds it to the region's list.
    /// </summary>
    public static void SendNinjaToRegion(Ninja ninja, Regions.Single region) {
        ninja.iNinja.SecureRegion(region);
        region.AddNinja(ninja);
    }

    /// <summary>
    /// Same order as for regions: the ninja's state changes first, then Reinforcements records the
    /// ninja.
    /// </summary>
    public static void SendNinjaToReinforcements(Ninja ninja) {
        ninja.iNinja.SendToReinforcements();
        Reinforcements.SendNinja(ninja);
    }

    public static Transform GetMapPrefab() {
        return V_GameHandler.GetMapPrefab();
    }

    /// <summary>
    /// The map prefab's child named "Info" holds the marker transforms read by the build-area
    /// research handler.
    /// </summary>
    public static Transform GetMapInfo() {
        return GetMapPrefab().Find("Info");
    }

    /// <summary>
    /// Adds 9999 of each of the five resources through AddResource.
    /// </summary>
    private static void DEBUG_Resources() {
        AddResource(Resource.Type.Gold, 9999);
        AddResource(Resource.Type.Wood, 9999);
        AddResource(Resource.Type.Stone, 9999);
        AddResource(Resource.Type.Iron, 9999);
        AddResource(Resource.Type.Diamond, 9999);
    }

    private static void DEBUG_UnlockAllResearch() {
        // Unlocks every value of Research.Type, one after another.
        foreach (Research.Type type in Enum.GetValues(typeof(Research.Type))) {
            Research.UnlockResearch(type);
        }
    }

    private static void DEBUG_CraftEquipment() {
        foreach (Equip.Type type in Enum.GetValues(typeof(Equip.Type))) {
            // Crafts 10 items of every Equip type.
            for (int i = 0; i < 10; i++) {
                Equip.CraftEquip(type);
            }
        }
    }

    /// <summary>
    /// Creates the tick system with a 0.2f argument and unlocks the Normal time state.
    /// </summary>
    public static void Start() {
        TimeTickSystem.Create(0.2f);
        NinjaTycoon.UnlockTimeState(TimeState.Normal);

    }
    
}

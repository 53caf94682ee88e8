/*
 * Builds the game world the first time the scene updates, either by restoring every subsystem from
 * a save or by setting up a fresh map level, and runs the in-game clock and speed controls
 * afterwards. FirstUpdate picks the environment, runs the load or new-game branch, sets the
 * level's scenery, shows the main windows and subscribes events. Only then does it fire
 * FirstUpdate_Late, which the new-game branch fills with deferred work such as hiring workers and
 * recruiting transferred ninjas. OnTimeTick later turns ticks into day, month and year and pays
 * wages once per month. SetTimeState scales the Main, Unit and TimeTickSystem update types for
 * pause, fast and raid speeds.
 */
using System;
using CodeMonkey.Utils;
using Steamworks;
using UnityEngine;

public static partial class NinjaTycoon {

	public static void FirstUpdate() {
		// Subscribed first so the clock keeps day, month and year current and triggers monthly
		// wages for the rest of the game.
		TimeTickSystem.OnTimeTick += OnTimeTick;
		Debug.Log("MapLevel: " + MapLevel.mapLevel);
		// The default label shares the Level_1 case, so Arcade and any other map level get the
		// Grass environment.
		switch (MapLevel.mapLevel) {
		default:
		case MapLevel.Type.Level_1:
			V_GameHandler.SetEnvironment(OvermapNode.Environment.Grass);
			break;
		case MapLevel.Type.Level_2:
			V_GameHandler.SetEnvironment(OvermapNode.Environment.Desert);
			break;
		case MapLevel.Type.Level_3:
			V_GameHandler.SetEnvironment(OvermapNode.Environment.Volcano);
			break;
		}
		// Exactly one branch runs. Both branches finish before the windows are shown and before
		// FirstUpdate_Late fires below.
		if (IsLoading()) {
			FirstUpdate_Load();
		} else {
			FirstUpdate_New();
		}

		OvermapNode.Environment overmapEnvironment;
		// The same level-to-environment mapping as above, kept in a local for the background and
		// scenery calls.
		switch (MapLevel.mapLevel) {
		default:
		case MapLevel.Type.Level_1: overmapEnvironment = OvermapNode.Environment.Grass; break;
		case MapLevel.Type.Level_2: overmapEnvironment = OvermapNode.Environment.Desert; break;
		case MapLevel.Type.Level_3: overmapEnvironment = OvermapNode.Environment.Volcano; break;
		}
		V_GameHandler.SetupBackgroundIsometricSprites(-750f, -490f, 1800f, 1400f, overmapEnvironment);
		Transform mapSpecials = V_GameHandler.GetMapSpecials();
		// Each wall group has three tree variants and only the one matching the environment stays
		// active. For Arcade that is the Grass set, through the default case.
		mapSpecials.Find("Walls_0").Find("Trees").gameObject.SetActive(overmapEnvironment == OvermapNode.Environment.Grass);
		mapSpecials.Find("Walls_0").Find("Trees_Desert").gameObject.SetActive(overmapEnvironment == OvermapNode.Environment.Desert);
		mapSpecials.Find("Walls_0").Find("Trees_Volcano").gameObject.SetActive(overmapEnvironment == OvermapNode.Environment.Volcano);
		mapSpecials.Find("Walls_1").Find("Trees").gameObject.SetActive(overmapEnvironment == OvermapNode.Environment.Grass);
		mapSpecials.Find("Walls_1").Find("Trees_Desert").gameObject.SetActive(overmapEnvironment == OvermapNode.Environment.Desert);
		mapSpecials.Find("Walls_1").Find("Trees_Volcano").gameObject.SetActive(overmapEnvironment == OvermapNode.Environment.Volcano);
		mapSpecials.Find("Walls_2").Find("Trees").gameObject.SetActive(overmapEnvironment == OvermapNode.Environment.Grass);
		mapSpecials.Find("Walls_2").Find("Trees_Desert").gameObject.SetActive(overmapEnvironment == OvermapNode.Environment.Desert);
		mapSpecials.Find("Walls_2").Find("Trees_Volcano").gameObject.SetActive(overmapEnvironment == OvermapNode.Environment.Volcano);

		
		// Shown after the load or new branch, so resources, buildings and units are already in
		// place when these windows appear.
		V_Window_NinjaTycoon_NinjaList.Show();
		V_Window_NinjaTycoon_MissionList.Show();
		V_Window_NinjaTycoon_GoalSystem.Show();
		V_Window_NinjaTycoon_TimeControls.Show();

		InitSubscribeEvents();

		SideMessages.Init_Late();

		// Deferred setup runs here, after the windows, event subscriptions and side messages
		// exist. The null-conditional covers a load, where FirstUpdate_New added nothing.
		FirstUpdate_Late?.Invoke();

		loadSave = null;
	}

	/// <summary>
	/// Each subsystem is restored from its own section of loadSaveFile. Build area and walls are
	/// then rebuilt from research flags, followed by equipment, assistant and goals.
	/// LoadLinkReferences fires last, so its handlers run after every object above has been
	/// restored.
	/// </summary>
	private static void FirstUpdate_Load() {
		Reinforcements.FirstUpdate_Load(loadSaveFile.reinforcements);
		Regions.FirstUpdate_Load(loadSaveFile.regions);
		Mission.FirstUpdate_Load(loadSaveFile.mission);
		Worker.FirstUpdate_Load(loadSaveFile.worker);
		Ninja.FirstUpdate_Load(loadSaveFile.ninja);
		V_ObjectInfo_NinjaTycoon_Building.FirstUpdate_Load(loadSaveFile.buildings);
		CreateMissionInfoGenerator();
		V_Window_NinjaTycoon_AvailableMissionList.Show();

		// With neither build-area research unlocked, the starting area 0 applies. Both later
		// checks can pass, and then the area-2 block runs second and its area and walls are the
		// ones left.
		if (!Research.IsUnlocked(Research.Type.BuildArea_1) && !Research.IsUnlocked(Research.Type.BuildArea_2)) {
			BuildQuadrantSystem.SetValidArea(GetMapInfo().Find("BuildArea_0_LL").localPosition, GetMapInfo().Find("BuildArea_0_UR").localPosition, true);
		}
		if (Research.IsUnlocked(Research.Type.BuildArea_1)) {
			BuildQuadrantSystem.SetValidArea(GetMapInfo().Find("BuildArea_1_LL").localPosition, GetMapInfo().Find("BuildArea_1_UR").localPosition, true);
			// Opening a wall changes walkable space, so pathfinding is rescanned right after the
			// swap.
			V_GameHandler.GetMapSpecials().Find("Walls_0").gameObject.SetActive(false);
			V_GameHandler.GetMapSpecials().Find("Walls_1").gameObject.SetActive(true);
			V_GameHandler.RescanPathfinding();
		}
		if (Research.IsUnlocked(Research.Type.BuildArea_2)) {
			BuildQuadrantSystem.SetValidArea(GetMapInfo().Find("BuildArea_2_LL").localPosition, GetMapInfo().Find("BuildArea_2_UR").localPosition, true);
			V_GameHandler.GetMapSpecials().Find("Walls_0").gameObject.SetActive(false);
			V_GameHandler.GetMapSpecials().Find("Walls_1").gameObject.SetActive(false);
			V_GameHandler.GetMapSpecials().Find("Walls_2").gameObject.SetActive(true);
			V_GameHandler.RescanPathfinding();
		}

		// Only Level_2 and Level_3 saves reopen the reinforcements window. Level_1 and Arcade
		// saves leave it closed.
		switch (MapLevel.mapLevel) {
		case MapLevel.Type.Level_2: V_Window_NinjaTycoon_Reinforcements.Show(); break;
		case MapLevel.Type.Level_3: V_Window_NinjaTycoon_Reinforcements.Show(); break;
		}

		Equip.FirstUpdate_Load(loadSaveFile.equip);
		V_Window_NinjaTycoon_Assistant.Load(loadSaveFile.assistant);
		GoalSystem.FirstUpdate_Load(loadSaveFile.goalSystem);

		LoadLinkReferences?.Invoke();
	}

	/// <summary>
	/// Sets each level's starting resources, build area, buildings, research and equipment
	/// directly. Work that needs the full scene, such as hiring workers, is queued on
	/// FirstUpdate_Late.
	/// </summary>
	private static void FirstUpdate_New() {
		Regions.SetupMapLevel(MapLevel.mapLevel);
		Reinforcements.SetupMapLevel(MapLevel.mapLevel);
		switch (MapLevel.mapLevel) {
		case MapLevel.Type.Level_1:
			Options.UnlockArcadeMode();
			resourceDic[Resource.Type.Gold].amount = 200;
			resourceDic[Resource.Type.Wood].amount = 300;
			resourceDic[Resource.Type.Stone].amount = 0;
			resourceDic[Resource.Type.Iron].amount = 0;
			resourceDic[Resource.Type.Diamond].amount = 0;
			
			Transform mapInfo = GetMapInfo();
			BuildQuadrantSystem.SetValidArea(mapInfo.Find("BuildArea_0_LL").localPosition, mapInfo.Find("BuildArea_0_UR").localPosition, true);
			// Level 1 does not start the periodic generator. It offers this one scout mission
			// first.
			MissionInfo firstMissionInfo = MissionInfo.GenerateMissionInfo(0, MissionInfo.Type.Scout);
			// int.MaxValue - 1 keeps this first scout mission from expiring in practice; new offers start once it is finished.
			firstMissionInfo.expireTime = int.MaxValue - 1;
			// The handler compares by reference with this exact MissionInfo object, so the
			// generator starts only when the first mission finishes. It is never unsubscribed, so
			// it stays attached after that.
			Mission.OnFinishedMission += (object sender, EventArgs e) => { if ((e as Mission.OnFinishedMissionEventArgs).missionInfo == firstMissionInfo) CreateMissionInfoGenerator(); };
			V_ObjectInfo_NinjaTycoon_Building workersHouse = V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseWorker, new Vector3(470f, 370f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.Tower, new Vector3(450f, 330f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.Tower, new Vector3(570f, 330f));
			V_ObjectInfo_NinjaTycoon_Building BuildersHut = V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.BuildersHut, new Vector3(510f, 490f));
			// Level 1 starts with one fewer open worker slot in the builders hut.
			BuildersHut.TryCloseOneWorkerSlot();

			// Two workers are queued for FirstUpdate_Late. Each one is placed at the same point at
			// once, then placed there again after 0.1 and 0.3 seconds through FunctionTimer.
			for (int i = 0; i < 2; i++) {
				FirstUpdate_Late += () => {
					Worker worker = Worker.ForceHireWorker(null);
					worker.iWorker.TeleportTo(new Vector3(520f, 450f));
					FunctionTimer.Create(() => {
						worker.iWorker.TeleportTo(new Vector3(520f, 450f));
					}, .1f);
					FunctionTimer.Create(() => {
						worker.iWorker.TeleportTo(new Vector3(520f, 450f));
					}, .3f);
				};
			}
			
			V_Window_NinjaTycoon_Assistant.Show(V_Window_NinjaTycoon_Assistant.AssistantType.Welcome);

			// Delay the first raid forever
			Raid.DelayRaidForever();

			// First Ninja recruited, setup new stats!
			Ninja.OnRecruitNinja += (object sender, EventArgs e) => {
				// The check runs on every recruit, not just the first. Any recruit made while
				// exactly one ninja exists gets these ratios, for example after all ninjas have
				// left and a new one joins.
				if (GetAmountNinja() == 1) {
					Ninja ninja = sender as Ninja;
					ninja.SetSkillRatios(
						.30f,
						.20f,
						.10f,
						.15f
					);
				}
			};
			break;

		case MapLevel.Type.Level_2:
			resourceDic[Resource.Type.Gold].amount = 1000;
			resourceDic[Resource.Type.Wood].amount = 500;
			resourceDic[Resource.Type.Stone].amount = 100;
			resourceDic[Resource.Type.Iron].amount = 0;
			resourceDic[Resource.Type.Diamond].amount = 0;

			Transform mapInfo2 = GetMapInfo();
			BuildQuadrantSystem.SetValidArea(mapInfo2.Find("BuildArea_1_LL").localPosition, mapInfo2.Find("BuildArea_1_UR").localPosition, true);
			// Four attempts at new mission offers. Each call is only a try, so fewer than four
			// offers may appear.
			for (int i = 0; i < 4; i++) {
				MissionInfo.TryGenerateMissionInfo();
			}
			
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.WoodGenerator, new Vector3(290f, 370f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.WoodGenerator, new Vector3(350f, 370f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.GoldMine, new Vector3(650f, 370f));

			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseNinja, new Vector3(470f, 430f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseNinja, new Vector3(530f, 430f));

			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseWorker, new Vector3(470f, 370f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseWorker, new Vector3(530f, 370f));

			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.Tower, new Vector3(450f, 330f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.Tower, new Vector3(570f, 330f));

			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.BuildersHut, new Vector3(510f, 490f));

			FirstUpdate_Late += () => {
				// The loop bound is read again on every pass. It runs after the worker houses
				// above exist, so it hires up to their combined capacity.
				for (int i = 0; i < GetAmountMaxWorker(); i++) {
					Worker.ForceHireWorker(null);
				}
			};

			// The foreach variable is a new variable on each pass, so each queued lambda clones
			// its own transferred ninja and not the last one.
			if (MapLevel.GetTransferNinjaList() != null) {
				foreach (Ninja ninja in MapLevel.GetTransferNinjaList()) {
					FirstUpdate_Late += () => {
						Ninja.CloneNinja(ninja).Recruit();
					};
				}
			}

			// These unlocks include BuildArea_1, the same flag FirstUpdate_Load checks to restore
			// area 1 and Walls_1. A saved Level_2 game therefore reloads with the same layout as
			// set here.
			Research.UnlockResearch(Research.Type.HarvestStone);
			Research.UnlockResearch(Research.Type.BuildArea_1);
			Research.UnlockResearch(Research.Type.TrainingField);
			Research.UnlockResearch(Research.Type.Blacksmith);
			
			BuildQuadrantSystem.SetValidArea(GetMapInfo().Find("BuildArea_1_LL").localPosition, GetMapInfo().Find("BuildArea_1_UR").localPosition, true);
			V_GameHandler.GetMapSpecials().Find("Walls_0").gameObject.SetActive(false);
			V_GameHandler.GetMapSpecials().Find("Walls_1").gameObject.SetActive(true);
			V_GameHandler.RescanPathfinding();
			
			// Level 2 starts with two tier-2 and two tier-1 equipment items.
			Equip.CraftEquipTier(2);
			Equip.CraftEquipTier(2);
			Equip.CraftEquipTier(1);
			Equip.CraftEquipTier(1);

			V_Window_NinjaTycoon_Assistant.Show(V_Window_NinjaTycoon_Assistant.AssistantType.Level_2);
			
			V_Window_NinjaTycoon_AvailableMissionList.Show();
			V_Window_NinjaTycoon_Reinforcements.Show();
			CreateMissionInfoGenerator();
			break;

		// Level 3 has the largest start: more resources, four ninja and worker houses, four towers
		// and both build-area research flags. It shows no assistant window, unlike the other
		// levels.
		case MapLevel.Type.Level_3:
			resourceDic[Resource.Type.Gold].amount = 2000;
			resourceDic[Resource.Type.Wood].amount = 1500;
			resourceDic[Resource.Type.Stone].amount = 500;
			resourceDic[Resource.Type.Iron].amount = 500;
			resourceDic[Resource.Type.Diamond].amount = 100;

			Transform mapInfo3 = GetMapInfo();
			BuildQuadrantSystem.SetValidArea(mapInfo3.Find("BuildArea_2_LL").localPosition, mapInfo3.Find("BuildArea_2_UR").localPosition, true);

			for (int i = 0; i < 4; i++) {
				MissionInfo.TryGenerateMissionInfo();
			}
			
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.WoodGenerator, new Vector3(290f, 370f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.WoodGenerator, new Vector3(350f, 370f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.GoldMine, new Vector3(650f, 370f));

			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseNinja, new Vector3(410f, 430f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseNinja, new Vector3(470f, 430f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseNinja, new Vector3(530f, 430f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseNinja, new Vector3(590f, 430f));

			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseWorker, new Vector3(410f, 370f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseWorker, new Vector3(470f, 370f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseWorker, new Vector3(530f, 370f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseWorker, new Vector3(590f, 370f));

			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.Tower, new Vector3(450f, 330f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.Tower, new Vector3(570f, 330f));

			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.Tower, new Vector3(470f, 490f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.Tower, new Vector3(550f, 490f));

			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.BuildersHut, new Vector3(510f, 490f));

			FirstUpdate_Late += () => {
				for (int i = 0; i < GetAmountMaxWorker(); i++) {
					Worker.ForceHireWorker(null);
				}
			};

			if (MapLevel.GetTransferNinjaList() != null) {
				foreach (Ninja ninja in MapLevel.GetTransferNinjaList()) {
					FirstUpdate_Late += () => {
						Ninja.CloneNinja(ninja).Recruit();
					};
				}
			}

			Research.UnlockResearch(Research.Type.HarvestStone);
			Research.UnlockResearch(Research.Type.HarvestIron);
			Research.UnlockResearch(Research.Type.BuildArea_1);
			Research.UnlockResearch(Research.Type.BuildArea_2);
			Research.UnlockResearch(Research.Type.TrainingField);
			Research.UnlockResearch(Research.Type.SpecialTrainingField);
			Research.UnlockResearch(Research.Type.Blacksmith);
			
			BuildQuadrantSystem.SetValidArea(GetMapInfo().Find("BuildArea_2_LL").localPosition, GetMapInfo().Find("BuildArea_2_UR").localPosition, true);
			V_GameHandler.GetMapSpecials().Find("Walls_0").gameObject.SetActive(false);
			V_GameHandler.GetMapSpecials().Find("Walls_1").gameObject.SetActive(false);
			V_GameHandler.GetMapSpecials().Find("Walls_2").gameObject.SetActive(true);
			V_GameHandler.RescanPathfinding();
			
			// Three items each of tier 3 and tier 2, plus two of tier 1.
			Equip.CraftEquipTier(3);
			Equip.CraftEquipTier(3);
			Equip.CraftEquipTier(3);
			Equip.CraftEquipTier(2);
			Equip.CraftEquipTier(2);
			Equip.CraftEquipTier(2);
			Equip.CraftEquipTier(1);
			Equip.CraftEquipTier(1);
			

			V_Window_NinjaTycoon_AvailableMissionList.Show();
			V_Window_NinjaTycoon_Reinforcements.Show();
			CreateMissionInfoGenerator();
			break;

		// Arcade uses the level-1 layout and build area 0, but starts with more resources, three
		// workers and the periodic generator running at once.
		case MapLevel.Type.Arcade:
			resourceDic[Resource.Type.Gold].amount = 500;
			resourceDic[Resource.Type.Wood].amount = 500;
			resourceDic[Resource.Type.Stone].amount = 100;
			resourceDic[Resource.Type.Iron].amount = 0;
			resourceDic[Resource.Type.Diamond].amount = 0;

			Transform mapInfo4 = GetMapInfo();
			BuildQuadrantSystem.SetValidArea(mapInfo4.Find("BuildArea_0_LL").localPosition, mapInfo4.Find("BuildArea_0_UR").localPosition, true);
			for (int i = 0; i < 4; i++) {
				MissionInfo.TryGenerateMissionInfo();
			}
			V_ObjectInfo_NinjaTycoon_Building hw = V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.HouseWorker, new Vector3(470f, 370f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.Tower, new Vector3(450f, 330f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.Tower, new Vector3(570f, 330f));
			V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(BuildingType.BuildersHut, new Vector3(510f, 490f));

			for (int i = 0; i < 3; i++) {
				FirstUpdate_Late += () => {
					Worker worker = Worker.ForceHireWorker(null);
					worker.iWorker.TeleportTo(new Vector3(520f, 450f));
					FunctionTimer.Create(() => {
						worker.iWorker.TeleportTo(new Vector3(520f, 450f));
					}, .1f);
					FunctionTimer.Create(() => {
						worker.iWorker.TeleportTo(new Vector3(520f, 450f));
					}, .3f);
				};
			}
			
			V_Window_NinjaTycoon_Assistant.Show(V_Window_NinjaTycoon_Assistant.AssistantType.Arcade_1);
			
			V_Window_NinjaTycoon_AvailableMissionList.Show();
			V_Window_NinjaTycoon_Reinforcements.Show();
			CreateMissionInfoGenerator();

			V_Window_NinjaTycoon_ArcadeScore.Show();

			// The achievement attempt waits until FirstUpdate_Late, then one more second on a
			// FunctionTimer.
			FirstUpdate_Late += () => {
				FunctionTimer.Create(() => {
					Steamworks_Stats.TryAchievement("PlayArcadeMode");
				}, 1f);
			};
			break;
		}

		// Set on every new game, whatever the level. A load skips this branch and does not touch
		// it.
		MissionInfo.Outcome.Result.FIRST_MISSION_SUCCESS = true;
		
		MapLevel.FirstUpdate_New();
		
		// Queued so the starting goal is set after the goal window has been shown in FirstUpdate.
		FirstUpdate_Late += () => {
			GoalSystem.SetStartingGoal(MapLevel.mapLevel);
		};
	}

	/// <summary>
	/// Each call adds another independent generator that tries one mission offer every 17 units of
	/// period. Callers are the load path, levels 2 and 3, Arcade, and the finish of the level-1
	/// first mission. The object is registered under UpdateType.Main, the update type SetTimeState
	/// scales to 0, 1, 3 or 9.
	/// </summary>
	public static void CreateMissionInfoGenerator() {
		V_Object vObject = V_Object.CreateObject(V_Main.UpdateType.Main);

		// Generate new Mission Infos automatically
		Action tryGenerateMissionInfo = () => {
			MissionInfo.TryGenerateMissionInfo();
		};
		vObject.AddActiveLogic(new V_ObjectLogic_Periodic(17f, tryGenerateMissionInfo));
	}
	
	private static event EventHandler OnMaxNinjaAmountRecruitedChanged;

	public static int GetMaxNinjaAmountRecruited() {
		return maxNinjaAmountRecruited;
	}
	
	/// <summary>
	/// Divides by 10 with no clamp: 5 recruited gives 0.5, and 12 gives 1.2.
	/// </summary>
	public static float GetMaxNinjaAmountRecruitedNormalized() {
		return GetMaxNinjaAmountRecruited() / 10f;
	}
	

	
	/// <summary>
	/// Day and year are refreshed on every tick, but only a change in month triggers NewMonth. It
	/// receives the month and year from before this tick, for example the last month of the old
	/// year when the month wraps to 0.
	/// </summary>
	private static void OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
		day = GetDay();
		int lastMonth = month;
		month = GetMonth();
		int lastYear = year;
		year = GetYear();

		if (lastMonth != month) {
			NewMonth(lastMonth, lastYear);
		}
	}

	/// <summary>
	/// Ninja wages and worker wages are each removed as gold in their own call. Listeners then get
	/// the month that just ended, with a null sender because the class is static.
	/// </summary>
	private static void NewMonth(int lastMonth, int lastYear) {
		// Pay wages
		int wage_NinjaGoldCost = Ninja.GetNinjaWageCostGold();
		int wage_WorkerGoldCost = Worker.GetWorkerWageCostGold();
		RemoveResource(Resource.Type.Gold, wage_NinjaGoldCost);
		RemoveResource(Resource.Type.Gold, wage_WorkerGoldCost);
		Debug.Log("New Month: " + GetMonthString(lastMonth) + " " + lastYear);
		OnNewMonth?.Invoke(null, new OnNewMonthEventArgs { lastMonth = lastMonth, lastYear = lastYear });
	}


	#region Time

	public static TimeState GetTimeState() {
		return timeState;
	}
	
	/// <summary>
	/// Applies the state with manual false, which gets past any current lock, then locks so later
	/// manual requests are ignored.
	/// </summary>
	public static void LockTimeState(TimeState timeState) {
		SetTimeState(timeState, false);
		timeStateLocked = true;
	}

	/// <summary>
	/// Also applies a state while unlocking, so the caller decides which speed the game resumes at.
	/// </summary>
	public static void UnlockTimeState(TimeState timeState) {
		SetTimeState(timeState, false);
		timeStateLocked = false;
	}
	
	/// <summary>
	/// Manual requests stop here while a lock is set. A request for the current state returns
	/// before any sound or event. Otherwise the sound plays and listeners are told before the
	/// switch runs.
	/// </summary>
	public static void SetTimeState(TimeState timeState, bool manual) {
		if (manual && timeStateLocked) {
			return;
		}
		if (timeState == NinjaTycoon.timeState) {
			return;
		}

		Sound_Manager.PlaySound(Sound_Manager.Sound.UI_Click);

		NinjaTycoon.timeState = timeState;
		OnTimeStateChanged?.Invoke(null, EventArgs.Empty);
		switch (timeState) {
		default:
		case TimeState.Normal:
			// During a raid, Normal becomes Raid_Normal through a recursive call. The state is
			// then stored twice, and the sound and event fire again for the raid state.
			if (Raid.IsActive()) {
				SetTimeState(TimeState.Raid_Normal, manual);
				return;
			}
			TimeTickSystem.Resume();
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Main, 1f);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Unit, 1f);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.TimeTickSystem, 1f);
			break;
		// Pausing stops the tick clock and sets all three update types to 0, which also halts the
		// periodic mission generator on UpdateType.Main.
		case TimeState.Paused:
			TimeTickSystem.Pause();
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Main, 0f);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Unit, 0f);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.TimeTickSystem, 0f);
			break;
		case TimeState.Fast:
			if (Raid.IsActive()) {
				SetTimeState(TimeState.Raid_Fast, manual);
				return;
			}
			float FastTimeMod = 3f;
			TimeTickSystem.Resume();
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Main, FastTimeMod);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Unit, FastTimeMod);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.TimeTickSystem, FastTimeMod);
			break;
		case TimeState.SuperFast:
			if (Raid.IsActive()) {
				SetTimeState(TimeState.Raid_SuperFast, manual);
				return;
			}
			float SuperFastTimeMod = 9f;
			TimeTickSystem.Resume();
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Main, SuperFastTimeMod);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Unit, SuperFastTimeMod);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.TimeTickSystem, SuperFastTimeMod);
			break;

		// Raid states pause the clock and Main updates but keep units moving. Units run at 1 for
		// Raid_Normal, 2 for Raid_Fast and 5 for Raid_SuperFast, which is slower than the 3 and 9
		// outside raids.
		case TimeState.Raid_Normal:
			TimeTickSystem.Pause();
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Main, 0f);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Unit, 1f);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.TimeTickSystem, 0f);
			break;
		case TimeState.Raid_Fast:
			FastTimeMod = 2f;
			TimeTickSystem.Pause();
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Main, 0f);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Unit, FastTimeMod);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.TimeTickSystem, 0f);
			break;
		case TimeState.Raid_SuperFast:
			SuperFastTimeMod = 5f;
			TimeTickSystem.Pause();
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Main, 0f);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.Unit, SuperFastTimeMod);
			V_Main.SetUpdateTimeMod(V_Main.UpdateType.TimeTickSystem, 0f);
			break;
		}
	}

	public static float GetMonthRatio() {
		// Multiplying by 1f makes the modulo a float operation. If TICKS_PER_MONTH were 100, time
		// 250 would give 50 / 100 = 0.5, halfway through the month.
		return (TimeTickSystem.GetTime() * 1f % TICKS_PER_MONTH) / TICKS_PER_MONTH;
	}

	public static int GetDayCount(int ticks) {
		// Works like GetMonthRatio on a given tick count but scales to 31 and rounds. With 100
		// ticks per month, 50 ticks gives 0.5 × 31 = 15.5, which Mathf.RoundToInt rounds to 16.
		return Mathf.RoundToInt((ticks * 1f % TICKS_PER_MONTH) / TICKS_PER_MONTH * 31);
	}
	
	public static int GetDay() {
		// Scales the month ratio to 30, so the day lies between 0 and 30. A ratio of 0.5 gives day
		// 15.
		return Mathf.RoundToInt(GetMonthRatio() * 30);
	}

	public static int GetMonth() {
		// Counts whole months elapsed, then wraps by MONTHS_PER_YEAR, so the result runs from 0 to
		// MONTHS_PER_YEAR - 1. With 100 ticks per month and 12 months, time 1250 gives month 12,
		// which wraps to 0.
		return Mathf.FloorToInt(TimeTickSystem.GetTime() / TICKS_PER_MONTH) % MONTHS_PER_YEAR;
	}

	#endregion
}

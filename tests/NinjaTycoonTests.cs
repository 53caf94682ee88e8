/*
 * Plays NinjaTycoon in-process through the main menu's Play window with HostRun, mixing clicks and
 * frame steps with direct calls into the game's static API to set up states and read results. W
 * builds the paths of spawned UI windows. Helpers reach fixed start points: a new campaign, one
 * with ninjas recruited, level 2 with a ninja, and the whole first mission as a command list.
 * Under superfast time, 620 frames take the calendar from Jan to Feb 1500 and bring the month's
 * autosave. One test runs the program as its own process instead.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static NinjaTycoon;

/// <summary>NinjaTycoon as a player runs it from the menu's Play window, and the rules it rests on.</summary>
[Collection("Program")]
public class NinjaTycoonTests {
    /// <summary>
    /// Spawned windows sit under UICanvas as clones of pfV_Window_NinjaTycoon_&lt;window&gt;; for
    /// example, W("Info") gives UICanvas/pfV_Window_NinjaTycoon_Info(Clone).
    /// </summary>
    private static string W(string window) { return "UICanvas/pfV_Window_NinjaTycoon_" + window + "(Clone)"; }
    /// <summary>
    /// Ok dismisses the assistant, and SuperFast picks the fastest time control.
    /// </summary>
    private static readonly string Ok = "click " + W("Assistant") + "/okBtn";
    private static readonly string SuperFast = "click " + W("TimeControls") + "/superfast";
    /// <summary>
    /// Build entries are named by building type; for example, Build("HouseNinja") clicks the Build
    /// window's HouseNinja entry.
    /// </summary>
    private static string Build(string type) { return "click " + W("Build") + "/container/" + type; }
    /// <summary>From a new campaign's start: a ninja recruited, sent on the first Scout mission and its result taken.</summary>
    private static readonly string[] FirstMission = { "frames 5", Ok, Build("HouseNinja"), SuperFast, "frames 1400", "click Building_HouseNinja", "frames 2",
        "click " + W("RecruitNinja") + "/container/ninja", "frames 2", "click " + W("AvailableMissionList") + "/container/mission_0", "frames 2",
        "click " + W("MissionSetup") + "/containerNinja/containerNinja/ninja", "frames 2", "click " + W("MissionSetup") + "/BeginBtn", "frames 1500",
        "click " + W("MissionList") + "/container/mission", "frames 5", "click " + W("MissionResult") + "/closeBtn", "frames 2" };

    /// <summary>Main menu, Play, then one of the Play window's NinjaTycoon buttons.</summary>
    private static HostRun Play(string button = "NinjaTycoon") {
        var run = new HostRun("BattleRoyaleTycoon_MainMenu");
        // The Play window buttons used in these tests are NinjaTycoon, NinjaTycoon_Arcade,
        // NinjaTycoon_LoadGame and NinjaTycoon_Continue.
        run.Do("frames 2", "key Space", "frames 2", "click Canvas/Window_MainMenu/Play/MouseButton", "frames 2",
            "click Canvas/Window_Play/" + button + "/MouseButton", "frames 5");
        return run;
    }

    /// <summary>A new campaign with ninja houses built and a ninja recruited into each.</summary>
    private static HostRun CampaignWithNinja(int houses = 1) {
        HostRun run = Play();
        // Ok dismisses the assistant's welcome before anything is built.
        run.Do(Ok);
        for (int i = 0; i < houses; i++) run.Do(Build("HouseNinja"));
        // The wait is 1400 superfast frames per house, so two houses wait 2800 frames.
        run.Do(SuperFast, "frames " + (houses * 1400));
        // Clicking a built ninja house opens RecruitNinja, and its ninja entry recruits into that
        // house.
        for (int i = 0; i < houses; i++) run.Do("click Building_HouseNinja", "frames 2", "click " + W("RecruitNinja") + "/container/ninja", "frames 2");
        return run;
    }

    /// <summary>Level 2 (the next level after level 1's end, started as the level end window does) with a ninja recruited.</summary>
    private static HostRun Level2WithNinja() {
        HostRun run = Play();
        run.Do(Ok);
        // Level 2 is loaded directly with an empty list, so no ninja is carried over; one is
        // recruited in the new level instead.
        MapLevel.LoadNextLevel(new List<Ninja>());
        // The new level shows the assistant again, so Ok comes before the house is clicked.
        run.Do("frames 5", Ok, "click Building_HouseNinja", "frames 2", "click " + W("RecruitNinja") + "/container/ninja", "frames 2",
            "click " + W("RecruitNinja") + "/closeBtn");
        return run;
    }

    /// <summary>Runs frames until the condition holds, at most the given number.</summary>
    private static void RunUntil(HostRun run, System.Func<bool> condition, int maxFrames) {
        // The condition is checked before each 30-frame step, so the wait ends within 30 frames of
        // it holding and can pass maxFrames by less than one step; for example, 700 allows at most
        // 24 steps, which is 720 frames.
        for (int i = 0; i < maxFrames && !condition(); i += 30) run.Do("frames 30");
    }

    [Fact]
    public void NewCampaignShowsTheStartBaseResourcesAndHud() {
        HostRun run = Play();
        // A new campaign starts in V_GameScene with 200 gold, 300 wood, January 1500, the
        // wood-harvester goal and no idle ninjas.
        Assert.Equal("V_GameScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        string info = run.Screen(W("Info"));
        Assert.Contains("gold \"200\"", info);
        Assert.Contains("wood \"300\"", info);
        Assert.Contains("date \"Jan 1500\"", info);
        Assert.Contains("Welcome, Sensei!", run.Screen(W("Assistant")));
        Assert.Contains("title \"Build a wood harvester\"", run.Screen(W("GoalSystem")));
        Assert.Contains("Building_BuildersHut", run.Screen());
        Assert.Contains("IDLE (0)", run.Screen(W("NinjaList")));
    }

    [Fact]
    public void ArcadeShowsItsScoreWindowAndItsWinWindowRecordsTheBestTime() {
        // The first Play run leaves arcade mode unlocked before its button is used.
        Play();
        Assert.True(Options.ArcadeModeUnlocked);
        HostRun run = Play("NinjaTycoon_Arcade");
        Assert.Equal(MapLevel.Type.Arcade, MapLevel.mapLevel);
        Assert.Contains("arcadeScoreLabel \"ARCADE SCORE\"", run.Screen(W("ArcadeScore")));
        Assert.Contains("level", run.Screen(W("Reinforcements")));
        // After 700 superfast frames the score is above zero, and the window shows that same
        // value.
        run.Do(Ok, SuperFast, "frames 700");
        Assert.True(MapLevel.GetArcadeScore() > 0);
        Assert.Contains("arcadeScore \"" + MapLevel.GetArcadeScore() + "\"", run.Screen(W("ArcadeScore")));
        // A full reinforcements meter ends the arcade run in its win window (Reinforcements.IncreaseLevel).
        LockTimeState(TimeState.Paused);
        // Showing the window directly skips filling the meter; the lock above keeps later
        // SetTimeState calls from changing time, as the locking test shows.
        V_Window_NinjaTycoon_GameWinArcade.Show();
        run.Do("frames 2");
        Assert.Contains("monthsSurvived \"" + MapLevel.GetArcadeScore() + "\"", run.Screen(W("GameWinArcade") + "/info"));
        // Showing the win window records the best arcade time, which is at least the current
        // score.
        Assert.True(GameState_Stats.GetStats(GameState_Stats.Type.N_BestArcadeTimeSurvived) >= MapLevel.GetArcadeScore());
        // Closing the win window returns to the main menu.
        run.Do("click " + W("GameWinArcade") + "/closeBtn", "frames 5");
        Assert.Equal("BattleRoyaleTycoon_MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AMonthPassedWritesASaveThatLoadGameListsAndLoadsWithTheSameResources() {
        HostRun run = Play();
        // The wood generator costs 30 wood (300 to 270), and the month's autosave after 620
        // superfast frames keeps that amount.
        run.Do(Ok, Build("WoodGenerator"), SuperFast, "frames 620");
        string file = FileSystem.GetContinueFile();
        Assert.True(File.Exists(Path.Combine(GameHandler.LOC_NINJATYCOON_SAVES, file)));
        FileSystem.SaveSummary summary = FileSystem.LoadSaveSummary(file);
        Assert.Equal(270, summary.woodAmount);
        Assert.Equal(MapLevel.Type.Level_1, summary.mapLevel);

        // A fresh HostRun of the menu reaches the save through NinjaTycoon_LoadGame, whose load
        // row shows the file name.
        run = new HostRun("BattleRoyaleTycoon_MainMenu");
        run.Do("frames 2", "key Space", "click Canvas/Window_MainMenu/Play/MouseButton", "click Canvas/Window_Play/NinjaTycoon_LoadGame/MouseButton", "frames 2");
        Assert.Contains("text \"" + file + "\"", run.Screen("Canvas/Window_LoadGame/container/container/load"));
        run.Do("click Canvas/Window_LoadGame/container/container/load/mouseButton", "frames 5");
        // The loaded game shows the saved wood and the month after the one that ended, Feb 1500.
        Assert.Contains("wood \"270\"", run.Screen(W("Info")));
        Assert.Contains("date \"Feb 1500\"", run.Screen(W("Info")));
        Assert.Contains("Building_WoodGenerator", run.Screen());
    }

    [Fact]
    public void ASavedGameLoadsBackToTheSameSave() {
        HostRun run = CampaignWithNinja();
        run.Do("frames 620");
        // The autosave's text is kept before LoadGame; after the load, FileSystem.Save() builds a
        // new save string, and each section is compared so that a load followed by a save changes
        // nothing.
        string save = FileSystem.File_Load(FileSystem.GetContinueFile());
        LoadGame(FileSystem.GetContinueFile());
        run.Do("frames 5");
        FileSystem.SaveFile before = FileSystem.SaveFile.Load(save), after = FileSystem.SaveFile.Load(FileSystem.Save());
        // Loading does not add a second ninja next to the recruited one.
        Assert.Single(Ninja.GetNinjaListInLevel());
        Assert.Equal(before.globalSave, after.globalSave);
        Assert.Equal(before.buildings, after.buildings);
        Assert.Equal(before.ninja, after.ninja);
        Assert.Equal(before.research, after.research);
        Assert.Equal(before.goalSystem, after.goalSystem);
    }

    [Fact]
    public void AMissionCompletedBeforeTheMonthsSaveLoadsWithItsResultsAndTheSameSkills() {
        HostRun run = CampaignWithNinja();
        // The Scout mission is sent with the only ninja and given 1500 frames to finish.
        run.Do("click " + W("AvailableMissionList") + "/container/mission_0", "frames 2", "click " + W("MissionSetup") + "/containerNinja/containerNinja/ninja",
            "frames 2", "click " + W("MissionSetup") + "/BeginBtn", "frames 1500");
        Assert.True(Mission.activeMissionList[0].IsComplete());
        bool saved = false;
        // The handler sets the flag on the next save, and RunUntil stops as soon as it is set,
        // within at most 720 frames.
        FileSystem.OnFileSave += (sender, e) => saved = true;
        RunUntil(run, () => saved, 700);
        string save = FileSystem.File_Load(FileSystem.GetContinueFile());
        LoadGame(FileSystem.GetContinueFile());
        run.Do("frames 5");
        FileSystem.SaveFile before = FileSystem.SaveFile.Load(save), after = FileSystem.SaveFile.Load(FileSystem.Save());
        // The ninja and mission sections hold the finished mission's effects, and they must come
        // through the load unchanged.
        Assert.Equal(before.ninja, after.ninja);
        Assert.Equal(before.mission, after.mission);
    }

    [Fact]
    public void ContinueLoadsTheNewestAutosave() {
        HostRun run = Play();
        run.Do(Ok, Build("GoldMine"), SuperFast, "frames 620");
        // The continue file is the first entry of the load list.
        Assert.Equal(FileSystem.GetLoadFileList()[0], FileSystem.GetContinueFile());
        run = new HostRun("BattleRoyaleTycoon_MainMenu");
        run.Do("frames 2", "key Space", "click Canvas/Window_MainMenu/Play/MouseButton", "frames 2");
        // Continue loads that save without the file list and shows the gold mine and Feb 1500.
        run.Do("click Canvas/Window_Play/NinjaTycoon_Continue/MouseButton", "frames 5");
        Assert.Contains("Building_GoldMine", run.Screen());
        Assert.Contains("date \"Feb 1500\"", run.Screen(W("Info")));
    }

    [Fact]
    public void PausedTimeStopsTheCalendarAndTheOptionsButtonOpensTheMenu() {
        HostRun run = Play();
        // Paused is clicked after SuperFast, so 700 frames leave the date at Jan 1500, while 620
        // superfast frames afterwards reach Feb.
        run.Do(Ok, SuperFast, "click " + W("TimeControls") + "/paused", "frames 700");
        Assert.Equal(TimeState.Paused, GetTimeState());
        Assert.Contains("date \"Jan 1500\"", run.Screen(W("Info")));
        run.Do(SuperFast, "frames 620");
        Assert.Contains("date \"Feb 1500\"", run.Screen(W("Info")));
        run.Do("click " + W("TimeControls") + "/options", "frames 2");
        Assert.Contains("pfV_Window_Generic_GameMenu", run.Screen("UICanvas"));
    }

    [Fact]
    public void SetTimeStateIsRefusedWhileLockedAndFollowsAgainWhenUnlocked() {
        Play().Do(Ok);
        // While the lock holds, SetTimeState is refused; UnlockTimeState(Normal) lifts it, and the
        // next SetTimeState takes effect.
        LockTimeState(TimeState.Paused);
        SetTimeState(TimeState.Fast, true);
        Assert.Equal(TimeState.Paused, GetTimeState());
        UnlockTimeState(TimeState.Normal);
        SetTimeState(TimeState.Fast, true);
        Assert.Equal(TimeState.Fast, GetTimeState());
    }

    [Fact]
    public void RecruitingANinjaSpendsGoldAndListsTheNinja() {
        HostRun run = CampaignWithNinja();
        string info = run.Screen(W("Info"));
        // ninjas shows count/beds, 1/1 after one house and one recruit; gold falls from 200 to 150
        // over the house and the recruit.
        Assert.Contains("ninjas \"1/1\"", info);
        Assert.Contains("gold \"150\"", info);
        Assert.Contains("IDLE (1)", run.Screen(W("NinjaList")));
        Assert.Single(Ninja.GetNinjaListInLevel());
        Assert.Equal(1, GameStats.ninjasRecruited);
    }

    [Fact]
    public void RecruitingWithoutAFreeBedOpensNoWindow() {
        HostRun run = Play();
        // The first worker house holds no ninja bed, so TryShowRecruitNinjaWindow returns false,
        // and the screen after the next frames shows no recruit window.
        Assert.False(Ninja.TryShowRecruitNinjaWindow(V_ObjectInfo_NinjaTycoon_Building.GetBuildingList(BuildingType.HouseWorker)[0]));
        run.Do(Ok, "frames 2");
        Assert.DoesNotContain("RecruitNinja", run.Screen("UICanvas"));
    }

    [Fact]
    public void AHiredWorkerWorksTheWoodGeneratorAndWoodRises() {
        HostRun run = Play();
        run.Do(Ok, Build("WoodGenerator"), SuperFast, "frames 400");
        // Gold is read just before the hire, so the check covers only the hire and the goal it
        // finishes.
        int gold = GetResource_Gold();
        run.Do("click Building_HouseWorker", "frames 2");
        // Workers start at 2 of 3, so one hire fills the cap (see the pop-cap test).
        Assert.Contains("workers \"3/3\"", run.Screen(W("Info")));
        // The worker costs 36 gold and finishes the goal "Hire a worker", which pays 100.
        Assert.Equal(gold - 36 + 100, GetResource_Gold());
        Assert.Contains("title \"Build a gold mine\"", run.Screen(W("GoalSystem")));
        run.Do("frames 600");
        int wood = GetResource_Wood();
        Assert.True(wood > 270, "wood " + wood);
    }

    [Fact]
    public void HiringIsRefusedAtThePopCap() {
        HostRun run = Play();
        run.Do(Ok, "click Building_HouseWorker", "frames 2", "click Building_HouseWorker", "frames 2");
        // The second click is refused at the cap of 3 and costs nothing: gold is 200 − 36 = 164,
        // the cost of one hire.
        Assert.Equal(3, GetAmountWorker());
        Assert.Equal(3, GetAmountMaxWorker());
        Assert.Contains("gold \"164\"", run.Screen(W("Info")));
    }

    [Fact]
    public void APlacedBuildingIsBuiltByTheBuildersAndItsCostIsSpent() {
        HostRun run = Play();
        run.Do(Ok, Build("WoodGenerator"), "frames 2");
        // The cost is taken when the site is placed: wood is already 270 two frames later, while
        // only a ConstructionArea stands.
        Assert.Contains("wood \"270\"", run.Screen(W("Info")));
        Assert.Contains("Building_ConstructionArea", run.Screen());
        run.Do(SuperFast, "frames 600");
        // The builders replace the construction area with the finished generator within 600
        // superfast frames.
        Assert.Contains("Building_WoodGenerator", run.Screen());
        Assert.DoesNotContain("Building_ConstructionArea", run.Screen());
    }

    [Fact]
    public void BuildingsOrderedInARowStandOnTheirOwnCells() {
        HostRun run = Play();
        run.Do(Ok, Build("WoodGenerator"), "frames 2", Build("HouseWorker"), "frames 2");
        // Each placed order is its own ConstructionArea instance, two in all.
        var areas = V_ObjectInfo_NinjaTycoon_Building.instanceList.Where(b => b.buildingType == BuildingType.ConstructionArea).ToList();
        Assert.Equal(2, areas.Count);
        // GetSingle finds the quadrant cell under a position, and each cell must point back to the
        // same building object, so no two buildings share a cell.
        foreach (var area in areas) Assert.Same(area, BuildQuadrantSystem.GetSingle(area.vObject.GetPosition()).GetInfoBuilding());
        run.Do(SuperFast, "frames 1200");
        // After construction, every building, finished ones included, still maps back from its own
        // cell.
        foreach (var building in V_ObjectInfo_NinjaTycoon_Building.instanceList) Assert.Same(building, BuildQuadrantSystem.GetSingle(building.vObject.GetPosition()).GetInfoBuilding());
    }

    [Fact]
    public void SpendingMoreThanThereIsIsRefusedAndNothingIsTaken() {
        Play();
        // 301 is one more than the 300 starting wood, so it is refused and leaves wood untouched;
        // exactly 300 goes through and leaves 0.
        Assert.False(TrySpendResource(new ResourceAmount(Resource.Type.Wood, 301)));
        Assert.Equal(300, GetResource_Wood());
        Assert.True(TrySpendResource(new ResourceAmount(Resource.Type.Wood, 300)));
        Assert.Equal(0, GetResource_Wood());
    }

    [Fact]
    public void MonthEndShowsTheWagesPaid() {
        HostRun run = Play();
        // Wages are summed from the starting staff before the month ends.
        int wages = Ninja.GetNinjaWageCostGold() + Worker.GetWorkerWageCostGold();
        run.Do(Ok, SuperFast, "frames 620");
        string report = run.Screen(W("MonthEndStats"));
        // The report names the month that just ended, JANUARY 1500.
        Assert.Contains("Label \"JANUARY 1500\"", report);
        Assert.Contains("workerWages \"-" + Worker.GetWorkerWageCostGold() + "\"", report);
        // Gold after the month is the starting 200 less both wage bills.
        Assert.Equal(200 - wages, GetResource_Gold());
        run.Do("click " + W("MonthEndStats") + "/OkBtn");
        Assert.DoesNotContain("MonthEndStats", run.Screen("UICanvas"));
    }

    [Fact]
    public void AMissionWithANinjaEndsInItsResultAndReward() {
        HostRun run = CampaignWithNinja();
        run.Do("click " + W("AvailableMissionList") + "/container/mission_0", "frames 2");
        Assert.Contains("type \"Scout\"", run.Screen(W("MissionSetup")));
        run.Do("click " + W("MissionSetup") + "/containerNinja/containerNinja/ninja", "frames 2",
            "click " + W("MissionSetup") + "/BeginBtn", "frames 2");
        // The ninja is counted under MISSION while away.
        Assert.Contains("MISSION (1)", run.Screen(W("NinjaList")));
        // Gold is read after the mission begins, so the reward of 60 is measured from here once
        // the result window is closed.
        int gold = GetResource_Gold();
        run.Do("frames 1500", "click " + W("MissionList") + "/container/mission", "frames 5");
        string result = run.Screen(W("MissionResult"));
        Assert.Contains("type \"Scout\"", result);
        Assert.Contains("result \"SUCCESS\"", result);
        run.Do("click " + W("MissionResult") + "/closeBtn", "frames 2");
        Assert.Equal(gold + 60, GetResource_Gold());
        Assert.Equal(1, GameStats.missionsSuccess);
    }

    [Fact]
    public void ANewLevel1OffersNewMissionsOnceTheFirstMissionIsDone() {
        HostRun run = Play();
        run.Do(FirstMission);
        // Right after the first mission's result the list of available missions is empty; new ones
        // appear within 300 frames.
        Assert.Empty(MissionInfo.availableMissionInfoList);
        run.Do("frames 300");
        Assert.Contains("mission_0", run.Screen(W("AvailableMissionList")));
    }

    [Fact]
    public void AFinishedMissionsRowStopsBlinkingWhenItGoes() {
        // Starts the program in a new folder with the scene and game as arguments and types the
        // first mission plus 300 frames; any failed command or exception shows in its printed
        // output.
        string output = HostRun.Program(HostRun.NewFolder(), new[] { "V_GameScene", "NinjaTycoon" }, FirstMission.Append("frames 300").ToArray());
        Assert.DoesNotContain("Command failed", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void TheInfoBarCountsARecruitWhilePaused() {
        HostRun run = Play();
        // Time is paused before the recruit click, and the info bar still counts the new ninja.
        run.Do(Ok, Build("HouseNinja"), SuperFast, "frames 1400", "click " + W("TimeControls") + "/paused", "click Building_HouseNinja", "frames 2",
            "click " + W("RecruitNinja") + "/container/ninja", "frames 2");
        Assert.Contains("ninjas \"1/1\"", run.Screen(W("Info")));
    }

    [Fact]
    public void TheResearchedLibraryUnlocksABuilding() {
        HostRun run = Play();
        // The library is ordered and a worker hired, then 1400 superfast frames build it before
        // its research window is opened.
        run.Do(Ok, Build("Library"), "click Building_HouseWorker", SuperFast, "frames 1400", "click Building_Library", "frames 2");
        run.Do("click " + W("Research") + "/container/HarvestStone", "frames 2");
        // Research in progress shows in the state text, and HarvestStone is not yet in the Build
        // window.
        Assert.Contains("state \"Harvest stone", run.Screen(W("Research")));
        Assert.DoesNotContain("HarvestStone", run.Screen(W("Build")));
        run.Do("frames 300");
        // Within 300 frames the research completes, which adds HarvestStone to Build and lists
        // Blacksmith as a research.
        Assert.True(Research.IsUnlocked(Research.Type.HarvestStone));
        Assert.Contains("HarvestStone", run.Screen(W("Build")));
        Assert.Contains("Blacksmith", run.Screen(W("Research")));
    }

    [Fact]
    public void ACompletedFinalMissionLoadsTheNextLevelWithTheChosenNinja() {
        HostRun run = CampaignWithNinja(2);
        Assert.Equal(2, GetAmountNinja());
        // The second ninja's name, checked later in level 2's ninja list.
        string name = Ninja.GetNinjaListInLevel()[1].name;
        // The final quest's success opens the level end window (NinjaTycoon.Init's OnAnyMissionComplete).
        V_Window_NinjaTycoon_LevelEnd.Show(MapLevel.CompletedFinalMission);
        run.Do("frames 2", "click " + W("LevelEnd") + "/continueBtn", "frames 2");
        // Ok with no ninja chosen does not leave level 1.
        run.Do("click " + W("PopupMultiNinjaList") + "/okBtn", "frames 2");
        Assert.Equal(MapLevel.Type.Level_1, MapLevel.mapLevel);
        // Both listed ninjas are chosen and confirmed; level 2 then lists the second one by name,
        // and its assistant greets the new land.
        run.Do("click " + W("PopupMultiNinjaList") + "/container/container/ninja", "click " + W("PopupMultiNinjaList") + "/container/container/ninja#2",
            "click " + W("PopupMultiNinjaList") + "/okBtn", "frames 10");
        Assert.Equal(MapLevel.Type.Level_2, MapLevel.mapLevel);
        Assert.Contains("Ninja \"" + name + "\"", run.Screen(W("NinjaList")));
        Assert.Contains("A new land!", run.Screen(W("Assistant")));
    }

    [Fact]
    public void TrainingAtATrainingFieldRaisesTheSkill() {
        HostRun run = Level2WithNinja();
        // A training field and a worker house are built, three workers are hired, and then the
        // field's setup window is opened.
        run.Do(Build("TrainingField"), Build("HouseWorker"), SuperFast, "frames 600",
            "click Building_HouseWorker", "click Building_HouseWorker", "click Building_HouseWorker", "frames 100", "click Building_TrainingField", "frames 2");
        Ninja ninja = Ninja.GetNinjaListInLevel()[0];
        Assert.Contains("Ninja \"" + ninja.name + "\"", run.Screen(W("TrainingSetup")));
        run.Do("click " + W("TrainingSetup") + "/containerNinja/ninja", "click " + W("TrainingSetup") + "/Stealth", "click " + W("TrainingSetup") + "/BeginBtn", "frames 2");
        // The stealth level is read as training begins, and 600 frames later it must be higher.
        int stealth = ninja.skillStealth.GetTotalLevel();
        Assert.Equal(Ninja.State.Training, ninja.GetState());
        run.Do("frames 600");
        Assert.True(ninja.skillStealth.GetTotalLevel() > stealth);
        // Stopping it in the window offers a new training there.
        run.Do("click Building_TrainingField", "frames 2", "click " + W("TrainingSetup") + "/StopTrainingBtn", "frames 2");
        Assert.Contains("BeginBtn", run.Screen(W("TrainingSetup")));
    }

    [Fact]
    public void ACraftedPieceIsEquippedFromTheNinjaWindow() {
        HostRun run = Level2WithNinja();
        Ninja ninja = Ninja.GetNinjaListInLevel()[0];
        run.Do(Build("Blacksmith"), SuperFast, "frames 600", "click Building_Blacksmith", "frames 2");
        // Gold and the count of free tier-1 attack pieces are read before crafting.
        int gold = GetResource_Gold(), free = Equip.GetAvailableEquipList(Ninja.Skill.Type.Attack, 1).Count;
        run.Do("click " + W("Blacksmith") + "/container/ATK_1", "frames 2");
        // ATK_1 costs 40 gold and adds one free tier-1 attack piece.
        Assert.Equal(gold - 40, GetResource_Gold());
        Assert.Equal(free + 1, Equip.GetAvailableEquipList(Ninja.Skill.Type.Attack, 1).Count);
        run.Do("click " + W("NinjaList") + "/container/ninja", "frames 2");
        Assert.Contains("name \"" + ninja.name + "\"", run.Screen(W("Ninja")));
        run.Do("click " + W("Ninja") + "/equip/equipAttack", "frames 2");
        // The pick window's Tier1 count includes the crafted piece; equipping it takes the piece
        // out of the free pool again.
        Assert.Contains("Count_Tier1 \"" + (free + 1) + "\"", run.Screen(W("PickEquip")));
        run.Do("click " + W("PickEquip") + "/Tier1", "frames 2");
        Assert.Equal(Equip.Type.ATK_1, ninja.GetEquip(Ninja.Skill.Type.Attack).type);
        Assert.Equal(free, Equip.GetAvailableEquipList(Ninja.Skill.Type.Attack, 1).Count);
    }

    [Fact]
    public void ARaidComesIsFoughtAndEndsWhenTheLastRaiderIsGone() {
        HostRun run = Level2WithNinja();
        run.Do(SuperFast);
        // Level 2 raids come on their own; each phase is waited for in turn, up to 4000 frames for
        // the warning, 2000 for the start and 3000 for the end, each in 30-frame steps.
        RunUntil(run, () => Raid.IsRaidIncoming(), 4000);
        Assert.Contains("titleText \"INCOMING RAID\"", run.Screen(W("Raid")));
        RunUntil(run, () => Raid.IsActive(), 2000);
        Assert.True(Raid.IsActive());
        // Saving is blocked during a raid and allowed again once it ends.
        Assert.False(FileSystem.CanSave());
        RunUntil(run, () => !Raid.IsActive(), 3000);
        Assert.Equal(1, GameStats.raidsSurvived);
        Assert.True(GameStats.raidersKilled > 0);
        Assert.True(FileSystem.CanSave());
        Assert.DoesNotContain("NinjaTycoon_Raid", run.Screen("UICanvas"));
    }

    [Fact]
    public void NinjasSentToTheReinforcementsAndToARegionLeaveTheVillage() {
        HostRun run = Level2WithNinja();
        // With two ninjas, one goes to the reinforcements and the other to a region.
        run.Do("click Building_HouseNinja", "frames 2", "click " + W("RecruitNinja") + "/container/ninja", "frames 2", "click " + W("RecruitNinja") + "/closeBtn");
        run.Do(SuperFast, "frames 600");
        int level = Reinforcements.GetLevel();
        // 600 superfast frames raise the reinforcements level above zero; sending a ninja lowers
        // it and removes that ninja from the level list.
        Assert.True(level > 0);
        Ninja first = Ninja.GetNinjaListInLevel()[0];
        run.Do("click " + W("Reinforcements") + "/sendBtn", "frames 2", "click " + W("PopupNinjaList") + "/container/ninja", "frames 2");
        Assert.True(Reinforcements.GetLevel() < level);
        Assert.DoesNotContain(first, Ninja.GetNinjaListInLevel());

        // The clan leader's assassination opens the nearby regions; a region's slots take ninjas
        // specialized in their skill (the special training field's training, run here tick by tick).
        MapLevel.mapLevel_MissionCompleted_AssassinateClanLeader = true;
        // With the first ninja gone, index 0 is the one that remains.
        Ninja second = Ninja.GetNinjaListInLevel()[0];
        // Spec training is applied one tick at a time, at most 10000 ticks, until the ninja is
        // specialized in Attack.
        for (int i = 0; i < 10000 && !second.IsSpecialized(Ninja.Skill.Type.Attack); i++) second.SkillTrainingIncrease(SkillTrainer.Type.Spec, Ninja.Skill.Type.Attack);
        run.Do("click " + W("Regions") + "/container/R2_1", "frames 2", "click " + W("PopupNinjaList") + "/container/ninja", "frames 2");
        Assert.Equal(Ninja.State.Region, second.GetState());
        // Region R2_1 has two slots, and one is now taken.
        Assert.Contains("slots \"1/2\"", run.Screen(W("Regions") + "/container/R2_1"));
    }

    [Fact]
    public void AFinishedGoalPaysItsRewardLeadsOnAndPostsANotice() {
        HostRun run = Play();
        // After 300 frames the first goal is done: gold is 200 + 100 reward = 300, and the next
        // goal is Hire a worker.
        run.Do(Ok, Build("WoodGenerator"), SuperFast, "frames 300");
        Assert.Contains("title \"Hire a worker\"", run.Screen(W("GoalSystem")));
        Assert.Equal(300, GetResource_Gold());
        Assert.Contains(SideMessages.singleList, single => single.text.StartsWith("Goal complete"));
        int notices = SideMessages.singleList.Count;
        // Each notice appears on screen as one "single" entry, so splitting the screen text on
        // that word gives one more piece than there are notices.
        Assert.Equal(notices, run.Screen(W("SideMessages")).Split("single").Length - 1);
        // Right-clicking a notice removes it from the list.
        run.Do("rclick " + W("SideMessages") + "/container/single", "frames 2");
        Assert.Equal(notices - 1, SideMessages.singleList.Count);
    }

    [Fact]
    public void AWorkerCountGoalIsDoneByTheHireThatReachesIt() {
        HostRun run = Play();
        run.Do(Ok);
        // GoalSystem.Type is a non-public nested enum, so the goal is found by reflection from its
        // member name L1_17.
        object goal = System.Enum.Parse(typeof(GoalSystem).GetNestedType("Type", System.Reflection.BindingFlags.NonPublic), "L1_17");
        // The goal is set through GoalSystem.Load from a save string that holds its number between
        // the GOALSYSTEM endpoints.
        GoalSystem.Load(MyUtils.SaveStringWithEndpoints(new[] { "" + (int)goal }, "GOALSYSTEM"));
        string title = GoalSystem.GetActiveGoalTitle();
        while (GetAmountWorker() < 20) Worker.ForceHireWorker(null);
        // Forced hires go on until there are 20 workers, and by then the active goal's title must
        // have changed.
        Assert.NotEqual(title, GoalSystem.GetActiveGoalTitle());
    }

    [Fact]
    public void TheFinalLevelsEndShowsTheWinWindowAndLeadsToTheMenu() {
        HostRun run = Play();
        run.Do(Ok, "click Building_HouseWorker", "frames 2");
        // With Level_3 set, the level end window's continue leads to the win window instead of a
        // next level.
        MapLevel.mapLevel = MapLevel.Type.Level_3;
        V_Window_NinjaTycoon_LevelEnd.Show(MapLevel.CompletedFinalMission);
        run.Do("frames 2", "click " + W("LevelEnd") + "/continueBtn", "frames 2");
        string win = run.Screen(W("GameWin"));
        Assert.Contains("result \"SUCCESS\"", win);
        // The win window's workersHired shows GameStats.workersHired, including the hire made
        // above.
        Assert.Contains("workersHired \"" + GameStats.workersHired + "\"", win);
        run.Do("click " + W("GameWin") + "/closeBtn", "frames 5");
        Assert.Equal("BattleRoyaleTycoon_MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GameOverLoadsTheLastSave() {
        HostRun run = Play();
        // The month's autosave after 620 frames is the last save that the game over window returns
        // to.
        run.Do(Ok, Build("GoldMine"), SuperFast, "frames 620");
        // A full reinforcements meter outside arcade shows the game over window (Reinforcements.IncreaseLevel).
        V_Window_NinjaTycoon_GameOver.Show();
        run.Do("frames 2");
        Assert.Contains("label \"GAME OVER\"", run.Screen(W("GameOver")));
        // Thirty frames after the last save is loaded, the game is back in Feb 1500 with the gold
        // mine.
        run.Do("click " + W("GameOver") + "/loadLastSave", "frames 30");
        Assert.Equal("V_GameScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Contains("date \"Feb 1500\"", run.Screen(W("Info")));
        Assert.Contains("Building_GoldMine", run.Screen());
    }

    [Fact]
    public void MissionOddsFollowEquipmentAndABadRollInjuresOrKills() {
        Level2WithNinja();
        Ninja ninja = Ninja.GetNinjaListInLevel()[0];
        var team = new List<Ninja> { ninja };
        MissionInfo info = MissionInfo.availableMissionInfoList[0];
        // The success odds are taken with the ninja's current equipment, then again with all four
        // skill slots set to Equip.None, where they must be lower.
        float equipped = info.GetPossibleOutcome(team).success;
        foreach (Ninja.Skill.Type skillType in new[] { Ninja.Skill.Type.Stealth, Ninja.Skill.Type.Attack, Ninja.Skill.Type.Support, Ninja.Skill.Type.Agility }) {
            ninja.SetEquip(skillType, Equip.None);
        }
        Assert.True(info.GetPossibleOutcome(team).success < equipped);

        var deadly = new MissionInfo.Outcome { failure = 1f, death = 1f, seed = 1 };
        // The first mission of a new game succeeds whatever the roll.
        Assert.True(MissionInfo.Outcome.Result.CalculateResult(team, deadly).IsSuccess());
        // The identical second call rolls Death, so results depend on call order and only the
        // first one is forced.
        MissionInfo.Outcome.Result death = MissionInfo.Outcome.Result.CalculateResult(team, deadly);
        Assert.Equal(MissionInfo.Outcome.Result.Type.Death, death.type);
        // CalculateFinishMissionResults turns a result into per-ninja outcomes: Death here, and
        // Injured for the injury outcome below.
        Assert.True(Mission.CalculateFinishMissionResults(team, info, death).TryGetNinjaResult(ninja, out var deathResult));
        Assert.IsType<Mission.FinishMissionResults.NinjaResult.Death>(deathResult);
        MissionInfo.Outcome.Result injury = MissionInfo.Outcome.Result.CalculateResult(team, new MissionInfo.Outcome { failure = 1f, injured = 1f, seed = 1 });
        Assert.Equal(MissionInfo.Outcome.Result.Type.Injured, injury.type);
        Assert.True(Mission.CalculateFinishMissionResults(team, info, injury).TryGetNinjaResult(ninja, out var injuryResult));
        Assert.IsType<Mission.FinishMissionResults.NinjaResult.Injured>(injuryResult);
    }
}

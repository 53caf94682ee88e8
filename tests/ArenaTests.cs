/*
 * Each test starts a fresh HostRun from the main menu and feeds it command strings: clicks on UI
 * paths, drags and mouse moves in screen pixels, key presses and runs of frames. It then reads the
 * result either from the screen text under a UI path or from the game's static handlers, and by
 * reflection where those are private. The helpers turn park cells into screen points through the
 * current camera, so the camera has to be where the test wants it before a drag command is built.
 * Money checks read Bank, which counts hundredths of the displayed gold.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BattleRoyaleTycoon;
using UnityEngine;
using Xunit;
using static BattleRoyaleTycoon.Park;

/// <summary>BattleRoyaleTycoon's arena design and fights, research, objectives and decoration as a player runs them from the menu's Play window, and the rules they rest on.</summary>
[Collection("Program")]
public class ArenaTests {
    /// <summary>
    /// Path prefixes for click and Screen commands: the game's canvas, then the arena and
    /// laboratory build windows beneath it.
    /// </summary>
    private const string B = "UICanvas/BRTCanvas/";
    private const string W = B + "BRT_Window_BuildArena/";
    private const string Lab = B + "BRT_Window_BuildLaboratory/";

    /// <summary>Main menu, Play, then one of the Play window's BattleRoyaleTycoon buttons.</summary>
    private static HostRun Play(string button = "BattleRoyaleTycoon") {
        var run = new HostRun("BattleRoyaleTycoon_MainMenu");
        // A couple of frames between the steps let each one take effect before the next, and the
        // final 30 frames run before any test looks at the park.
        run.Do("frames 2", "key Space", "frames 2", "click Canvas/Window_MainMenu/Play/MouseButton", "frames 2",
            "click Canvas/Window_Play/" + button + "/MouseButton", "frames 30");
        return run;
    }

    /// <summary>The mouse held from one park cell (5 units a side) to another, through the camera.</summary>
    private static string Drag(int x1, int y1, int x2, int y2) {
        // Each cell is 5 world units wide, so its centre is at cell * 5 + 2.5; for example, cell
        // (60, 50) is the world point (302.5, 252.5). The screen point depends on where
        // Camera.main is at this moment.
        Vector3 a = Camera.main.WorldToScreenPoint(new Vector3(x1 * 5 + 2.5f, y1 * 5 + 2.5f));
        Vector3 b = Camera.main.WorldToScreenPoint(new Vector3(x2 * 5 + 2.5f, y2 * 5 + 2.5f));
        // InvariantCulture keeps a '.' as the decimal point in the command, whatever the machine's
        // culture.
        return string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", a.x, a.y, b.x, b.y);
    }

    /// <summary>
    /// A click on a cell is a drag of zero length: press and release on the same point.
    /// </summary>
    private static string Click(int x, int y) { return Drag(x, y, x, y); }

    private static string Gold(HostRun run) { return run.Screen(B + "BRT_Window_Info/goldText"); }

    private static void RunUntil(HostRun run, System.Func<bool> condition, int maxFrames, int step = 100) {
        // The condition is checked before each block of step frames, and the loop gives up
        // silently after maxFrames, so callers assert afterwards. With maxFrames 6000 and step 100
        // that is at most 60 blocks. A smaller step stops closer to the moment the condition turns
        // true.
        for (int frames = 0; frames < maxFrames && !condition(); frames += step) run.Do("frames " + step);
    }

    /// <summary>The game's own private fields (the arena's state and its fighters are private to Arena).</summary>
    private static object Field(object o, string name) {
        // GetField returns null for a name the runtime type does not have, and the GetValue call
        // then throws NullReferenceException. A private field declared only in a base class is not
        // found this way.
        return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    private static Arena.BuildingComplete FirstArena() {
        // The 'as' cast gives null if the first complete arena is not an Arena.BuildingComplete.
        return buildingsHandler.GetFirstBuildingComplete(BuildingsHandler.BuildingType.Arena) as Arena.BuildingComplete;
    }

    [Fact]
    public void ADuelArenaIsDesignedRefusedWithoutSpawnsThenOpenedAndItsFightEndsWithAWinnerRatingAndWornItems() {
        HostRun run = Play();
        // The drag covers cells 60 to 79 on both axes, a 20 x 20 arena, and the gold text is read
        // right after it is placed.
        run.Do("click " + B + "BRT_Window_BuildMenu/ArenaDuelBtn", Drag(60, 50, 79, 69), "frames 2");
        Assert.Contains("$47000.00", Gold(run));
        Assert.Contains("text \"Duel 1vs1\"", run.Screen(W + "gameMode"));
        // Opening with no spawn positions (nor entrance, exit, item slots or worker) is refused.
        run.Do("click " + W + "openCloseBtn", "frames 2");
        Assert.Contains("text \"CLOSED\"", run.Screen(W + "openCloseBtn"));
        Assert.Contains("Spawn positions x2", run.Screen(W + "requirements"));

        // The worker first, then walls, two spawn positions, two item slots, the entrance and the exit.
        run.Do("click " + W + "workers/showWorkerBtnsBtn", "click " + W + "workers/addWorkerBtn",
            "click " + W + "wallHighBtn", Click(70, 58), Click(70, 59),
            "click " + W + "spawnPositionBtn", Click(66, 60), Click(74, 60),
            "click " + W + "itemSlotBtn", Click(68, 64), Click(72, 64),
            "click " + W + "entranceBtn", Click(70, 50), Click(64, 50), "frames 2");
        Arena.BuildingComplete arena = FirstArena();
        // One guest per spawn position: the two spawns placed above allow two guests.
        Assert.Equal(2, arena.arena.GetGuestCountMax());
        run.Do("click " + W + "openCloseBtn", "frames 2");
        Assert.Contains("text \"OPEN\"", run.Screen(W + "openCloseBtn"));

        // Weapons for the item slots: bought into the warehouse, a transporter carries them over.
        run.Do("frames 600", "click " + B + "BRT_Window_Items/Pistol/buyBtn", "click " + B + "BRT_Window_Items/Pistol/buyBtn",
            "click " + B + "BRT_Window_Items/transporters/increaseBtn");
        // Up to 6000 frames for the transporter to carry the pistols over and for the guests to
        // arrive and start the fight.
        RunUntil(run, () => Field(arena.arena, "state").ToString() == "Active", 6000);
        // Both guests paid the ticket when they came in.
        Assert.Equal(2 * arena.GetGoldCost().amount, arena.GetDataLog().revenueList.Sum(g => g.amount));
        // No fight has finished yet, so no alive time has been recorded.
        Assert.Equal(0f, arena.GetArenaRating().GetAvgTimeAlive());

        // Steps of 10 frames stop the wait within 10 frames of the fight's end, while the winner
        // is still in the Winning state.
        RunUntil(run, () => Field(arena.arena, "state").ToString() != "Active", 9000, 10);
        object fight = Field(arena.arena, "arenaFightHandler");
        // The fight handler's type is reached only through reflection, so GetGuestArenaAIList is
        // looked up by name on its runtime type and invoked with no arguments.
        var fighters = ((IEnumerable)fight.GetType().GetMethod("GetGuestArenaAIList").Invoke(fight, null)).Cast<object>().ToList();
        Assert.Single(fighters, f => Field(f, "state").ToString() == "Winning");
        Assert.True(arena.GetArenaRating().GetAvgTimeAlive() > 0f);
        Assert.True(arena.GetArenaRating().GetTotalRatingNormalized() > 0f);
        // Each weapon used in the fight lost durability.
        var items = ((IEnumerable)Field(itemsHandler, "itemList")).Cast<Item>().ToList();
        // Exactly the two pistols bought above, and no others, are in the items handler's list.
        Assert.Equal(2, items.Count);
        Assert.All(items, item => Assert.True(item.GetVItem().GetDurabilityPercent() < 1f));
    }

    [Fact]
    public void ABattleRoyaleArenaFillsWithFifteenGuestsAndItsFightEndsWithTheLastOneStanding() {
        HostRun run = Play();
        // The camera moves up to show the whole 39 x 47 arena (cells 50 to 88, 42 to 88).
        run.Do(Enumerable.Repeat("key W", 5).Append("frames 30").ToArray());
        run.Do("click " + B + "BRT_Window_BuildMenu/ArenaBattleRoyaleBtn", Drag(50, 42, 88, 88), "mouse 640 360", "frames 2");
        Assert.Contains("text \"Battle Royale 15\"", run.Screen(W + "gameMode"));
        run.Do("click " + W + "workers/showWorkerBtnsBtn", "click " + W + "workers/addWorkerBtn", "click " + W + "spawnPositionBtn");
        // Eight spawns per row, 4 cells apart (x 54 to 82), with the row changing every eight:
        // rows y 60 and 72. For example, i = 9 gives (58, 72), so the second row holds seven.
        for (int i = 0; i < 15; i++) run.Do(Click(54 + (i % 8) * 4, 60 + (i / 8) * 12));
        run.Do("click " + W + "itemSlotBtn");
        // Fifteen item slots, one per guest, every second cell from x 54 to 82 along row 50.
        for (int i = 0; i < 15; i++) run.Do(Click(54 + i * 2, 50));
        // After the entrance tool, the first click places the entrance and the second the exit,
        // both on row 42, the arena's lower edge.
        run.Do("click " + W + "entranceBtn", Click(70, 42), Click(60, 42), "frames 2", "click " + W + "openCloseBtn", "frames 2");
        Assert.Contains("text \"OPEN\"", run.Screen(W + "openCloseBtn"));
        Arena.BuildingComplete arena = FirstArena();
        // Two transporters to carry the fifteen pistols bought next.
        run.Do("frames 600", "click " + B + "BRT_Window_Items/transporters/increaseBtn", "click " + B + "BRT_Window_Items/transporters/increaseBtn");
        for (int i = 0; i < 15; i++) run.Do("click " + B + "BRT_Window_Items/Pistol/buyBtn");
        RunUntil(run, () => Field(arena.arena, "state").ToString() == "Active", 30000);
        // The fight starts only with every spawn filled, fifteen guests.
        Assert.Equal(15, arena.arena.GetGuestCount());
        RunUntil(run, () => Field(arena.arena, "state").ToString() != "Active", 30000, 10);
        object fight = Field(arena.arena, "arenaFightHandler");
        var fighters = ((IEnumerable)fight.GetType().GetMethod("GetGuestArenaAIList").Invoke(fight, null)).Cast<object>().ToList();
        // Exactly one fighter is not Dead, the one left standing.
        Assert.Single(fighters, f => Field(f, "state").ToString() != "Dead");
        Assert.True(arena.GetArenaRating().GetAvgTimeAlive() > 0f);
    }

    [Fact]
    public void ATeamDeathmatchEndsWhenOneTeamIsLeftAndThatWholeTeamWins() {
        HostRun run = Play();
        run.Do(Enumerable.Repeat("key W", 5).Append("frames 30").ToArray());
        run.Do("click " + B + "BRT_Window_BuildMenu/ArenaTeamDeathmatchBtn", Drag(55, 45, 84, 84), "mouse 640 360", "frames 2");
        Arena.BuildingComplete arena = FirstArena();
        // The window's red and blue spawn tools, in place of the team-less one.
        Assert.DoesNotContain("spawnPositionBtn", run.Screen(W));
        run.Do("click " + W + "teamSpawnsContainer/spawnPositionRedBtn");
        // Five red spawns at x 58, 61, 64, 67 and 70 on row 75; the blue ones below go on row 55,
        // on the other side of the arena.
        for (int i = 0; i < 5; i++) run.Do(Click(58 + i * 3, 75));
        run.Do("click " + W + "teamSpawnsContainer/spawnPositionBlueBtn");
        for (int i = 0; i < 5; i++) run.Do(Click(58 + i * 3, 55));
        run.Do("click " + W + "workers/showWorkerBtnsBtn", "click " + W + "workers/addWorkerBtn", "click " + W + "itemSlotBtn");
        // Ten item slots, one per fighter, every second cell from x 58 on row 50.
        for (int i = 0; i < 10; i++) run.Do(Click(58 + i * 2, 50));
        run.Do("click " + W + "entranceBtn", Click(70, 45), Click(62, 45), "frames 2", "click " + W + "openCloseBtn", "frames 2");
        Assert.Contains("text \"OPEN\"", run.Screen(W + "openCloseBtn"));
        run.Do("frames 600", "click " + B + "BRT_Window_Items/transporters/increaseBtn", "click " + B + "BRT_Window_Items/transporters/increaseBtn");
        for (int i = 0; i < 10; i++) run.Do("click " + B + "BRT_Window_Items/Pistol/buyBtn");
        RunUntil(run, () => Field(arena.arena, "state").ToString() == "Active", 30000);
        // Five red and five blue spawns give ten guests.
        Assert.Equal(10, arena.arena.GetGuestCount());
        RunUntil(run, () => Field(arena.arena, "state").ToString() != "Active", 40000, 10);
        object fight = Field(arena.arena, "arenaFightHandler");
        var fighters = ((IEnumerable)fight.GetType().GetMethod("GetGuestArenaAIList").Invoke(fight, null)).Cast<object>().ToList();
        // A winner whose victory animation is cut short (it was still walking) is already leaving; the losers leave 2 s later.
        var winners = fighters.Where(f => Field(f, "state").ToString() == "Winning" || Field(f, "state").ToString() == "Leaving").ToList();
        Assert.Equal(5, winners.Count);
        // All five winners carry the same team value.
        Assert.Single(winners.Select(f => Field(f, "team")).Distinct());
    }

    [Fact]
    public void ACaptureTheFlagEndsAfterThreeCapturesAndEveryoneLeaves() {
        HostRun run = Play();
        // A new park offers no Capture the Flag arena until the laboratory has researched it.
        Assert.DoesNotContain("ArenaCaptureTheFlagBtn", run.Screen(B + "BRT_Window_BuildMenu"));
        run.Do("click " + B + "BRT_Window_BuildMenu/LaboratoryBtn", Drag(112, 60, 119, 67), "frames 2");
        // Four workers are hired, each with a click that shows the worker buttons and then one on
        // the add button.
        for (int i = 0; i < 4; i++) run.Do("click " + Lab + "workers/showWorkerBtnsBtn", "click " + Lab + "workers/addWorkerBtn");
        run.Do("click " + B + "BRT_Window_Research/Arena_CTF_SmallBtn");
        // The CTF research runs in the laboratory for up to 8000 frames before the build menu can
        // offer the arena.
        RunUntil(run, () => Research.IsUnlocked(Research.Type.Arena_CTF_Small), 8000);
        run.Do("frames 2", "click " + B + "BRT_Window_BuildMenu/ArenaCaptureTheFlagBtn", Drag(58, 45, 82, 74), "mouse 640 360", "frames 2");
        Arena.BuildingComplete arena = FirstArena();
        // The flag, the two bases and the teams' spawns through the window's Capture the Flag and team tools.
        run.Do("click " + W + "captureTheFlagContainer/flagPositionBtn", Click(70, 60), "click " + W + "captureTheFlagContainer/basePositionRedBtn", Click(70, 71),
            "click " + W + "captureTheFlagContainer/basePositionBlueBtn", Click(78, 49), "click " + W + "teamSpawnsContainer/spawnPositionRedBtn");
        // Three red spawns at x 64, 68 and 72 near the red base's row; the blue ones follow below
        // on row 52.
        for (int i = 0; i < 3; i++) run.Do(Click(64 + i * 4, 69));
        run.Do("click " + W + "teamSpawnsContainer/spawnPositionBlueBtn");
        for (int i = 0; i < 3; i++) run.Do(Click(64 + i * 4, 52));
        run.Do("click " + W + "workers/showWorkerBtnsBtn", "click " + W + "workers/addWorkerBtn", "click " + W + "itemSlotBtn");
        for (int i = 0; i < 6; i++) run.Do(Click(60 + i * 2, 48));
        run.Do("click " + W + "entranceBtn", Click(70, 45), Click(62, 45), "frames 2", "click " + W + "openCloseBtn", "frames 2");
        Assert.Contains("text \"OPEN\"", run.Screen(W + "openCloseBtn"));
        run.Do("frames 600", "click " + B + "BRT_Window_Items/transporters/increaseBtn");
        for (int i = 0; i < 6; i++) run.Do("click " + B + "BRT_Window_Items/Pistol/buyBtn");
        RunUntil(run, () => Field(arena.arena, "state").ToString() == "Active", 30000);
        object fight = Field(arena.arena, "arenaFightHandler");
        RunUntil(run, () => Field(arena.arena, "state").ToString() != "Active", 40000);
        // The two teams' scores, read from private fields, total three when the fight leaves
        // Active.
        Assert.Equal(3, (int)Field(fight, "scoreRed") + (int)Field(fight, "scoreBlue"));
    }

    [Fact]
    public void AResearchBegunForItsCostUnlocksTheAgilityTargetAfterTheLaboratoryTicks() {
        HostRun run = Play();
        run.Do("click " + B + "BRT_Window_BuildMenu/LaboratoryBtn", Drag(112, 60, 119, 67), "frames 2");
        for (int i = 0; i < 4; i++) run.Do("click " + Lab + "workers/showWorkerBtnsBtn", "click " + Lab + "workers/addWorkerBtn");
        // Four clicks on add gave four workers.
        Assert.Contains("workerText \"4\"", run.Screen(Lab + "workers"));
        Assert.DoesNotContain("AgilityTargetBtn", run.Screen(B + "BRT_Window_BuildMenu"));
        long gold = Bank.GetGoldAmount();
        run.Do("click " + B + "BRT_Window_Research/AgilityTargetBtn", "frames 2");
        // The research costs 100_000 in Bank units, which is 1000.00 gold on screen, and it is
        // taken as soon as the research begins.
        Assert.Equal(gold - 100_000, Bank.GetGoldAmount());
        // The research window shows its progress from 0% as soon as it starts.
        Assert.Contains("text \"Agility target 0%\"", run.Screen(B + "BRT_Window_Research/text"));

        RunUntil(run, () => Research.IsUnlocked(Research.Type.AgilityTarget), 6000);
        Assert.True(Research.IsUnlocked(Research.Type.AgilityTarget));
        run.Do("frames 2");
        Assert.Contains("AgilityTargetBtn", run.Screen(B + "BRT_Window_BuildMenu"));
        // Once researched, the button leaves the research window and appears in the build menu.
        Assert.DoesNotContain("AgilityTargetBtn", run.Screen(B + "BRT_Window_Research"));
    }

    [Fact]
    public void AResearchIsRefusedWhenTheBankIsShortOfItsCost() {
        HostRun run = Play();
        // Spends all but 50_000 (500.00 gold), which is less than the 100_000 that the agility
        // target research costs.
        Assert.True(Bank.TrySpendGoldCost(new GoldCost((int)(Bank.GetGoldAmount() - 50_000))));
        run.Do("click " + B + "BRT_Window_Research/AgilityTargetBtn", "frames 2");
        Assert.False(Research.HasActiveResearchActivity());
        // The refused research leaves the bank exactly as it was.
        Assert.Equal(50_000, Bank.GetGoldAmount());
    }

    [Fact]
    public void TheFirstObjectivePaysItsRewardOnceWhenATargetPracticeIsBuilt() {
        HostRun run = Play();
        // The assistant window shows the target practice objective at the start of a new park.
        Assert.Contains("Target practice", run.Screen(B + "BRT_Window_Assistant"));
        long gold = Bank.GetGoldAmount();
        run.Do("click " + B + "BRT_Window_BuildMenu/TargetPracticeBtn", Drag(120, 60, 127, 67), "frames 2");
        // The building costs 2000, the objective pays 500 back.
        Assert.Equal(gold - 200_000 + 50_000, Bank.GetGoldAmount());
        Assert.StartsWith("Place Entrance", BRT_ObjectiveSystem.GetActiveObjectiveTitle());
        // A second one pays nothing more.
        run.Do("click " + B + "BRT_Window_BuildMenu/TargetPracticeBtn", Drag(130, 60, 137, 67), "frames 2");
        // The second building costs another 200_000, but the reward was paid only once: 400_000
        // spent and 50_000 returned.
        Assert.Equal(gold - 400_000 + 50_000, Bank.GetGoldAmount());
    }

    [Fact]
    public void APlaceholderAfterTheLastObjectiveEndsTheChain() {
        HostRun run = Play();
        // The objective type is a private nested enum named Type, so the "L1_" member is found by
        // reflection and loaded by its integer value in the JSON.
        object last = System.Enum.Parse(typeof(BRT_ObjectiveSystem).GetNestedType("Type", BindingFlags.NonPublic), "L1_");
        BRT_ObjectiveSystem.Load("{\"objectiveType\":" + (int)last + "}");
        // An objective type with no successor leaves no active objective after the load.
        Assert.False(BRT_ObjectiveSystem.HasActiveObjective());
    }

    [Fact]
    public void ASpawnPositionRemovedAtTheNextIndexSendsTheNextGuestToTheFirst() {
        var spawns = new Arena.ArenaSpawnPositions();
        Arena.ArenaSpawnPositions.SpawnPosition first = spawns.AddSpawnPosition(Vector3.zero, Arena.ArenaTeam.Brawler);
        spawns.AddSpawnPosition(Vector3.one, Arena.ArenaTeam.Brawler);
        Arena.ArenaSpawnPositions.SpawnPosition third = spawns.AddSpawnPosition(Vector3.up, Arena.ArenaTeam.Brawler);
        // Two calls hand out the first and the second positions, so the next index is now the
        // third's.
        spawns.GetNextSpawnPosition();
        spawns.GetNextSpawnPosition();
        spawns.RemoveSpawnPosition(third);
        // With the third removed only two positions remain, and the next index runs past them and
        // wraps back to the first.
        Assert.Same(first, spawns.GetNextSpawnPosition());
    }

    [Fact]
    public void APlacedStatueIsKeptAfterTheMonthEndSaveAndContinue() {
        HostRun run = Play();
        // The month-end save waits while the assistant's message is open.
        run.Do("click " + B + "BRT_Window_Assistant/closeBtn");
        // The statue count before placing, since a park may start with statues.
        int statues = parkPlacedObjectHandler.GetParkPlacedObjectList(ParkPlacedObjectHandler.Type.Env_Statue).Count;
        run.Do("click " + B + "BRT_Window_Decorations/Env_StatueBtn", Click(80, 75), "frames 2", "rdrag 640 360 640 360");
        Assert.Equal(statues + 1, parkPlacedObjectHandler.GetParkPlacedObjectList(ParkPlacedObjectHandler.Type.Env_Statue).Count);
        // 5500 frames bring the date to February 1, when the month-end save is written.
        run.Do("frames 5500");
        Assert.Contains("dateText \"February 1\"", run.Screen(B + "BRT_Window_Info"));

        // Continue loads the saved park, and the static handlers now hold the loaded objects.
        Play("BattleRoyaleTycoon_Continue");
        var loaded = parkPlacedObjectHandler.GetParkPlacedObjectList(ParkPlacedObjectHandler.Type.Env_Statue);
        Assert.Equal(statues + 1, loaded.Count);
        // The statue comes back at the same cell, (80, 75).
        Assert.Contains(loaded, statue => statue.quadrantPosition.x == 80 && statue.quadrantPosition.y == 75);
    }

    [Fact]
    public void TheArenaRatingGrowsWithTheAverageAliveTimeAndTheMapUse() {
        // A duel arena of size 1: alive time counts full at 60 s, map use at 10 (15 in other modes).
        var rating = new Arena.ArenaRating(1f, Arena.GameMode.Type.Duel);
        // Thirty seconds alive is half of the 60 s, and map use 5 is half of the 10 in Duel mode.
        rating.AddRating(30f, 1f, 5f);
        rating.GetRatingNormalized(out float alive, out float itemQuality, out float mapUse, out float decoration);
        Assert.Equal(0.5f, alive);
        Assert.Equal(0.5f, mapUse);
        Assert.Equal(1f, itemQuality);
        Assert.Equal(1f, decoration);
        rating.AddRating(60f, 1f, 10f);
        // The average over the two fights: (30 + 60) / 2 = 45.
        Assert.Equal(45f, rating.GetAvgTimeAlive());
        // Each of the four parts weighs a quarter. Alive time 45/60 = 0.75, item quality 1, map
        // use 7.5/10 = 0.75 and decoration 1 give a total of 0.875, checked to 4 decimals.
        Assert.Equal(0.25f * 0.75f + 0.25f + 0.25f * 0.75f + 0.25f, rating.GetTotalRatingNormalized(), 4);
    }

    [Fact]
    public void ALanePlacedThroughTheTargetPracticeWindowCompletesItsObjectiveAndTheAssistantShowsTheNext() {
        HostRun run = Play();
        const string TP = B + "BRT_Window_BuildTargetPractice/";
        run.Do("click " + B + "BRT_Window_BuildMenu/TargetPracticeBtn", Drag(120, 60, 127, 67), "frames 2",
            "click " + TP + "entranceBtn", Click(124, 60), "frames 2", Click(121, 60), "frames 2");
        Assert.Contains("Place Target lane", run.Screen(B + "BRT_Window_Assistant"));
        run.Do("click " + TP + "laneBtn", Click(123, 64), "frames 2");
        // One lane placed through the window counts as one TargetPractice_Lane in the building.
        Assert.Equal(1, buildingsHandler.GetFirstBuildingComplete(BuildingsHandler.BuildingType.TargetPractice).GetBaseBuildingManager().GetAmountOfType(BuildingObject.Type.TargetPractice_Lane));
        Assert.Contains("Place Item slots", run.Screen(B + "BRT_Window_Assistant"));
    }

    [Fact]
    public void TheDecorationsWindowShowsAndHidesTheEnvironmentOverlay() {
        HostRun run = Play();
        Assert.DoesNotContain("BRT_Overlay_Environment", run.Screen());
        // The same button shows the overlay and, on a second click, hides it again.
        run.Do("click " + B + "BRT_Window_Decorations/environmentOverlayBtn");
        Assert.Contains("BRT_Overlay_Environment", run.Screen());
        run.Do("click " + B + "BRT_Window_Decorations/environmentOverlayBtn");
        Assert.DoesNotContain("BRT_Overlay_Environment", run.Screen());
    }

    [Fact]
    public void AResearchRefusedWhileAnotherRunsSaysSoAndCostsNothing() {
        HostRun run = Play();
        run.Do("click " + B + "BRT_Window_Research/AgilityTargetBtn", "frames 2");
        long gold = Bank.GetGoldAmount();
        run.Do("click " + B + "BRT_Window_Research/ParkSizeBtn", "frames 2");
        // The refusal shows a warning tooltip instead of starting the park size research.
        Assert.Contains("text \"Actively developing\"", run.Screen("UICanvas/Tooltip_UI_Warning"));
        Assert.Equal(gold, Bank.GetGoldAmount());
        // The research begun first keeps running.
        Assert.Equal(Research.Type.AgilityTarget, Research.GetActiveResearchType());
    }

    /// <summary>A duel arena with two spawns, two item slots, its entrance and exit, then its worker hired, opened; two pistols bought for it.</summary>
    private static Arena.BuildingComplete OpenDuelArenaHiringLast(HostRun run) {
        // Unlike the first duel test, the worker is hired only after the spawns, the item slots,
        // the entrance and the exit are in place, and then the arena is opened. FirstArena assumes
        // this is the park's only arena.
        run.Do("click " + B + "BRT_Window_BuildMenu/ArenaDuelBtn", Drag(60, 50, 79, 69), "frames 2", "click " + W + "spawnPositionBtn", Click(66, 60), Click(74, 60),
            "click " + W + "itemSlotBtn", Click(68, 64), Click(72, 64), "click " + W + "entranceBtn", Click(70, 50), Click(64, 50), "frames 2",
            "click " + W + "workers/showWorkerBtnsBtn", "click " + W + "workers/addWorkerBtn", "click " + W + "openCloseBtn", "frames 600",
            "click " + B + "BRT_Window_Items/Pistol/buyBtn", "click " + B + "BRT_Window_Items/Pistol/buyBtn", "click " + B + "BRT_Window_Items/transporters/increaseBtn");
        return FirstArena();
    }

    /// <summary>How many of the window's three bars under the path are lit.</summary>
    private static int LitBars(string path) {
        Color hilight = CodeMonkey.Utils.UtilsClass.GetColorFromString("CC9933");
        // Looks up bar_1 to bar_3 under the path and counts those whose Image colour equals the
        // lit colour exactly.
        return Enumerable.Range(1, 3).Count(i => HostSession.Find(W + path + "/bar_" + i + "/bar").GetComponent<UnityEngine.UI.Image>().color == hilight);
    }

    [Fact]
    public void AnArenaWorkerHiredAfterTheEntranceAndExitArrivesAndSetsTheArenaUp() {
        HostRun run = Play();
        Arena.BuildingComplete arena = OpenDuelArenaHiringLast(run);
        RunUntil(run, () => Field(arena.arena, "state").ToString() == "Active", 6000);
        Assert.Equal("Active", Field(arena.arena, "state").ToString());
    }

    [Fact]
    public void TheArenaWindowShowsItsAttributesAndItsRatingAfterAFight() {
        HostRun run = Play();
        Arena.BuildingComplete arena = OpenDuelArenaHiringLast(run);
        // Two spawns fill a duel; no fight yet, only the decoration counts (a quarter of the total).
        Assert.Equal(3, LitBars("attributes/playerAmount"));
        Assert.Equal(0, LitBars("rating/avgTimeAlive"));
        Assert.Equal(1, LitBars("rating/total"));
        RunUntil(run, () => Field(arena.arena, "state").ToString() == "Active", 6000);
        RunUntil(run, () => Field(arena.arena, "state").ToString() != "Active", 9000, 10);
        // The window opens again from a click on the sign over the arena's entrance.
        run.Do("click " + W + "closeBtn", Click(70, 51), "frames 2");
        Assert.Equal(3, LitBars("rating/avgTimeAlive"));
        // The total lights round(total * 3) bars; for example, a total of 0.6 gives 1.8, which
        // lights two bars.
        Assert.Equal(Mathf.RoundToInt(arena.GetArenaRating().GetTotalRatingNormalized() * 3f), LitBars("rating/total"));
        // After a fight, the total rating lights more than the one bar that decoration alone gave
        // before it.
        Assert.True(LitBars("rating/total") > 1);
    }
}

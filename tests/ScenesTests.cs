/*
 * Opens V_GameScene with different scene types and plays each through clicks, keys and drags in
 * one shared process. Start resets the global set-up before every scene, and most Inklings tests
 * first pan down so that fixed screen pixels land on the headquarters and the areas. Results are
 * read from the printed screen and from static game state such as ink amounts, area paint shares
 * and object lists. The last two tests build units in code, through UnitInfo, conditions, code
 * blocks and actions, instead of through the UI.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Inklings, GymTycoon, the battle scenes and the challenges, opened as the editor opens V_GameScene.</summary>
[Collection("Program")]
public class ScenesTests {
    // After ten presses of S the camera rests at (500, 209) with ortho size 200: the headquarters (381, 124) is at
    // screen (426, 206), a spot in its area (450, 150) at (550, 253), the middle area (495, 370) at (631, 649).
    private static readonly string[] PanDownToHeadquarters = Enumerable.Repeat("key S", 10).Append("frames 60").ToArray();

    /// <summary>A fresh start of the program on V_GameScene with the scene type (the global set-up runs again).</summary>
    private static HostRun Start(string sceneType) {
        // Has to be cleared before HostRun is built, because the constructor already starts the
        // scene.
        Dont_Destroy_Creator.created = false;
        return new HostRun("V_GameScene", sceneType);
    }

    private static int Ink(HostRun run) {
        // The ink value is the text between the first pair of quotes in the printed line.
        return int.Parse(run.Screen("UICanvas/pfV_Window_InklingsInfo(Clone)/inkText").Split('"')[1]);
    }

    [Fact]
    public void InklingsInkRisesAnOutpostIsBuiltBlobsPaintAnAreaAndTheUpgradeCosts1000() {
        var run = Start("Inklings");
        run.Do("frames 10");
        string screen = run.Screen();
        // Lines starting with the prefab name are top-level objects, and the scene begins with
        // five ink nodes.
        Assert.Equal(5, screen.Split('\n').Count(line => line.StartsWith("pfV_InkBuilding_InkNode(Clone)")));
        Assert.Contains("pfV_InkBuilding_Headquarters(Clone)", screen);
        int ink = Ink(run);
        run.Do(PanDownToHeadquarters);
        // Ink rises over the frames spent panning.
        Assert.True(Ink(run) > ink);

        // (550, 253) is the spot inside the headquarters' area, so the outpost is accepted there.
        run.Do("click UICanvas/pfV_Window_InklingsBuild(Clone)/OutpostBtn", "drag 550 253 550 253");
        Assert.Contains("pfV_InkBuilding_Outpost(Clone)", run.Screen());

        // The right drag runs from the headquarters to the middle area. 300 frames let the blobs
        // paint, so area 5's blue share rises above zero.
        run.Do("rdrag 426 206 631 649", "frames 300");
        Assert.Contains("pfV_Ink_RegionVisualPercent(Clone)", run.Screen());
        Assert.True(InkMapAreas.GetSingle(5).GetDicPaintColorPercent()[Inklings.PaintColor.Blue] > 0f);

        run.Do("click pfV_InkBuilding_Headquarters(Clone)");
        // Carriage returns are removed so the nested two-line match works with any line ending.
        Assert.Contains("UpgradeBtn\n      Text \"UPGRADE - 1000\"", run.Screen("UICanvas").Replace("\r", ""));
        ink = Inklings.GetInkAmount();
        Assert.True(ink >= 1000);
        run.Do("click UICanvas/pfV_Window_Inklings_BuildingHeadquarters(Clone)/UpgradeBtn");
        // Ink keeps rising while the upgrade is bought, so the check is a drop of more than 900
        // rather than exactly 1000.
        Assert.True(Inklings.GetInkAmount() < ink - 900);
    }

    [Fact]
    public void TheHeadquartersUpgradeIsRefusedWithLessThan1000Ink() {
        var run = Start("Inklings");
        run.Do(PanDownToHeadquarters);
        run.Do("click pfV_InkBuilding_Headquarters(Clone)");
        int ink = Inklings.GetInkAmount();
        // Right after the pan there is not yet enough ink for the upgrade.
        Assert.True(ink < 1000);
        run.Do("click UICanvas/pfV_Window_Inklings_BuildingHeadquarters(Clone)/UpgradeBtn");
        // The refused upgrade takes nothing: ink may rise but must not fall.
        Assert.True(Inklings.GetInkAmount() >= ink);
    }

    [Fact]
    public void ABuildingIsPlacedOnlyOnAnOwnedArea() {
        var run = Start("Inklings");
        run.Do(PanDownToHeadquarters);
        // (631, 649) lies in the middle area, which the player does not own, so neither building
        // is placed.
        run.Do("click UICanvas/pfV_Window_InklingsBuild(Clone)/InkTransporterBtn", "drag 631 649 631 649");
        Assert.DoesNotContain("pfV_InkBuilding_InkTransporter(Clone)", run.Screen());
        run.Do("click UICanvas/pfV_Window_InklingsBuild(Clone)/OutpostBtn", "drag 631 649 631 649");
        Assert.DoesNotContain("pfV_InkBuilding_Outpost(Clone)", run.Screen());
    }

    [Fact]
    public void ARegionsPercentageComesFromItsPaintedPixels() {
        var run = Start("Inklings");
        run.Do("frames 2");
        Texture2D areas = SpriteHolder.instance.inklingsMapTexture;
        var cells = (from x in Enumerable.Range(0, areas.width) from y in Enumerable.Range(0, areas.height)
                     where Inklings.GetAreaIndexFromPixelColor(areas.GetPixel(x, y)) == 5 select new MyUtils.PosXY_Int(x, y)).ToList();
        // One more than a quarter of the cells is painted: with 400 cells that is 101, a share of
        // 0.2525, which is shown as 25.
        int painted = cells.Count / 4 + 1;
        foreach (MyUtils.PosXY_Int cell in cells.Take(painted)) PaintQuadrantSystem.PaintQuadrant(cell.x, cell.y, Inklings.PaintColor.Blue);

        // The share is compared to 4 decimal places.
        Assert.Equal((float)painted / cells.Count, InkMapAreas.GetSingle(5).GetDicPaintColorPercent()[Inklings.PaintColor.Blue], 4);
        Assert.Contains("pfV_Ink_RegionVisualPercent(Clone)\n  TextBackground\n  Text \"25\"", run.Screen().Replace("\r", ""));
        var paint = (Texture2D)HostSession.Find("V_GameHandler/Specials/MapBackground").GetComponent<MeshRenderer>().material.GetTexture("_MultiplyTex");
        // The painted pixels take blue on the map's multiply texture.
        Assert.Equal(Inklings.GetColor(Inklings.PaintColor.Blue), paint.GetPixel(cells[0].x, cells[0].y));
        // Take(painted) paints cells 0 to painted - 1, so cells[painted] is the first unpainted
        // one and stays white.
        Assert.Equal(Color.white, paint.GetPixel(cells[painted].x, cells[painted].y));
    }

    [Fact]
    public void TheGymMinionWalksBetweenTheTwoMachinesAndTheCameraPansWithTheKeys() {
        var run = Start("GymTycoon");
        run.Do("frames 1");
        Transform minion = HostSession.Find("pfV_Unit_Basic(Clone)").transform;
        float right = float.MinValue, left = float.MaxValue;
        for (int i = 0; i < 40; i++) {
            run.Do("frames 15");
            right = Mathf.Max(right, minion.position.x);
            // The leftmost point only counts after the minion has passed 40 on the right, so the
            // test needs a walk out and back within 40 checks of 15 frames.
            if (right > 40f) left = Mathf.Min(left, minion.position.x);
        }
        Assert.True(right > 40f && left < -40f);

        float cameraX = Camera.main.transform.position.x;
        // Three presses of D move the camera more than 10 units to the right.
        run.Do("key D", "key D", "key D", "frames 30");
        Assert.True(Camera.main.transform.position.x > cameraX + 10f);
    }

    [Fact]
    public void ABattlePlaysToAnEndWithAliveAndDeadCounts() {
        var run = Start("Battle");
        run.Do("frames 5");
        // The battle starts with 3 units on the good side.
        Assert.Contains("GoodText \"3\"", run.Screen("UICanvas/pfV_Window_BattleInfo(Clone)"));
        run.Do("click UICanvas/pfV_Window_BattleInfo(Clone)/BeginBtn", "frames 1800");
        string info = run.Screen("UICanvas/pfV_Window_BattleInfo(Clone)");
        Assert.Contains("EndBattleBtn", info);
        // After 1800 frames one side is down to 0 and the end button is shown.
        Assert.True(info.Contains("GoodText \"0\"") || info.Contains("EvilText \"0\""));
    }

    [Fact]
    public void TheSandboxPlacesUnitsThenTheSelectedOnesHoldWhereTheRightClickSendsThem() {
        var run = Start("Test_Battle");
        // The left drag and the right drag each place a unit before the battle begins.
        run.Do("frames 5", "drag 400 300 400 300", "rdrag 900 300 900 300");
        Assert.Contains("GoodText \"6\"", run.Screen("UICanvas/pfV_Window_BattleInfo(Clone)"));
        Assert.Contains("EvilText \"6\"", run.Screen("UICanvas/pfV_Window_BattleInfo(Clone)"));

        // The placed unit stands at world (520, 450): the screen box (300, 200)-(500, 400) holds only it.
        run.Do("click UICanvas/pfV_Window_BattleInfo(Clone)/BeginBtn", "drag 300 200 500 400");
        // The box selection marks the placed unit as selected.
        Assert.Contains("  Selected", run.Screen());
        // Once the battle is won it walks to hold where the right click was.
        run.Do("rdrag 400 100 400 100", "frames 1800");
        Assert.Contains("EndBattleBtn", run.Screen("UICanvas/pfV_Window_BattleInfo(Clone)"));
        // Some object within 15 units of the point MyUtils.GetWorldPositionFromUI() returns
        // carries the hold-position logic.
        Assert.Contains(V_Object.GetList(MyUtils.GetWorldPositionFromUI(), 15f), o => o.GetLogic<V_ObjectLogic_HoldPosition>() != null);
    }

    [Fact]
    public void InTheMaxComboChallengeARightComboCountsAndAWrongOneResetsTheCounter() {
        var run = Start("Challenge_MaxCombo");
        run.Do("frames 5", "key C");
        // C starts a combo, and the combo window shows its moves.
        Assert.Contains("Spike", run.Screen("UICanvas/pfV_Window_Combo(Clone)"));
        run.Do("key K", "key K", "key K", "key K", "frames 30", "key C", "key J", "key J", "key J", "key J", "frames 30");
        // Each right four-key combo adds one, so the K combo and then the J combo make 2.
        Assert.Contains("ComboCounter\n      2", run.Screen("pfV_Unit_Basic(Clone)").Replace("\r", ""));

        run.Do("key C", "key J", "key K", "key L", "key L", "frames 30");
        // A wrong sequence sets the counter back to 0 and removes its display from the unit.
        Assert.Equal(0, V_ObjectLogic_JuicyComboCounter.instance.GetCounter());
        Assert.DoesNotContain("    ComboCounter", run.Screen("pfV_Unit_Basic(Clone)"));
    }

    [Fact]
    public void InMinionFootballAComboKicksTheMinionsInRangeAwayAsDeadBodies() {
        var run = Start("Challenge_Sabotage");
        run.Do("frames 5");
        // Counts the footballers within 200 units of (640, 480), found by their football health
        // logic.
        System.Func<int> footballers = () => V_Object.GetList(new Vector3(640, 480), 200f).Count(o => o.GetLogic<V_HealthSystemButton_MinionFootball>() != null);
        Assert.Equal(6, footballers());
        run.Do("key C", "key K", "key K", "key K", "key K", "frames 30");
        // Each of the 6 footballers kicked adds to the counter, so it reads 6.
        Assert.Contains("ComboCounter\n      6", run.Screen("pfV_Unit_Basic(Clone)").Replace("\r", ""));
        Assert.Equal(0, footballers());
        // The kicked footballers reappear as dead bodies somewhere within 2000 units.
        Assert.Contains(V_Object.GetList(new Vector3(640, 480), 2000f), o => o.GetLogic<V_ObjectLogic_Challenges_MinionFootball_Enemy_DeadBody>() != null);
    }

    /// <summary>A unit as the unit editor makes it (its attack is a UnitAction_Attack), with its texture file.</summary>
    private static UnitInfo EditorUnit() {
        UnitInfo unitInfo = UnitInfo.Create("Tester");
        unitInfo.textureFilename = Path.Combine(HostRun.DataPath, "Tester.png");
        // A blank 4x4 texture is encoded and written as a real PNG at the unit's texture path.
        File.WriteAllBytes(unitInfo.textureFilename, new Texture2D(4, 4).EncodeToPNG());
        return unitInfo;
    }

    [Fact]
    public void AnAttackDealsItsDamageAndTheTargetDiesAtZeroHealth() {
        var run = Start("Test");
        run.Do("frames 2", "click UICanvas/pfV_Window_BattleInfo(Clone)/BeginBtn");
        EditorUnit().Spawn(new Vector3(200, 200), Team.GetGood());
        // The target stands 15 units from the editor unit and starts at 40 health.
        V_Object target = V_Object.CreateBasicUnit(new Vector3(215, 200), Team.GetEvil(), 30f, 40, null);
        V_IHealthSystemNumber health = target.GetLogic<V_IHealthSystemNumber>();
        bool destroyed = false;
        target.OnDestroySelf += (object sender, System.EventArgs e) => destroyed = true;
        // Frames run one at a time, up to 300, until the first hit lands.
        for (int i = 0; i < 300 && health.GetHealth() == 40; i++) run.Do("frames 1");
        // The first hit takes 30: 40 - 30 leaves 10.
        Assert.Equal(10, health.GetHealth());
        for (int i = 0; i < 300 && !destroyed; i++) run.Do("frames 1");
        // The next hit takes the target to zero, and it both dies and raises OnDestroySelf.
        Assert.True(health.IsDead() && destroyed);
    }

    [Fact]
    public void AUnitActionRunsItsCodeBlockOnlyWhileItsConditionHolds() {
        var run = Start("Test");
        run.Do("frames 2", "click UICanvas/pfV_Window_BattleInfo(Clone)/BeginBtn");
        UnitInfo unitInfo = EditorUnit();
        var condition = new UnitActionCondition_HasTargetInRange { nameReadable = "Enemy near" };
        var codeBlock = new UnitActionCodeBlock { nameReadable = "Jump away" };
        var teleport = new UnitActionSingle_Teleport();
        teleport.params_position.defaultValue = new Vector3(100, 100);
        codeBlock.AddActionSingle(teleport);
        unitInfo.AddCondition(condition);
        // The condition and the code block are added to unitInfo before the action refers to them.
        unitInfo.AddCodeBlock(codeBlock);
        var action = (UnitAction_Action)UnitAction.CreateAction(UnitAction.Type.Action);
        action.nameReadable = "Flee";
        action.actionCondition = condition;
        action.actionCodeBlock = codeBlock;
        unitInfo.AddAction(action);

        // The alone one is beyond its attack's target range (150) of any foe, so it stands still.
        V_Object alone = unitInfo.Spawn(new Vector3(200, 700), Team.GetGood());
        V_Object threatened = unitInfo.Spawn(new Vector3(200, 300), Team.GetGood());
        // The foe is 30 units from the threatened unit, which is within range 150, and 400 units
        // from the alone one.
        V_Object.CreateBasicUnit(new Vector3(230, 300), Team.GetEvil(), 0f, 100, null);
        run.Do("frames 15");
        Assert.Equal(new Vector3(200, 700), alone.GetPosition());
        // The threatened unit's code block teleports it to within 20 units of (100, 100).
        Assert.True(Vector3.Distance(threatened.GetPosition(), new Vector3(100, 100)) < 20f);
    }
}

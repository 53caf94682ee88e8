/*
 * Tests for the object framework, run by xUnit. Each test builds objects, advances the simulation
 * with EngineHost.Step or Run, then asserts on positions, callbacks, queries or state. The
 * constructor re-runs the host and system setup before every test. The "Program" collection makes
 * xUnit run these tests one after another rather than in parallel.
 */
using UnityEngine;
using Xunit;

[Collection("Program")]
public class ObjectFrameworkTests {
    /// <summary>
    /// xUnit builds a new instance for each test, so this setup runs again before every test.
    /// </summary>
    public ObjectFrameworkTests() {
        new HostRun();
        V_Main.Init();
        UnitAnimTypeDefault.Init();
        OverlapSystem.Init(8f, Vector3.zero, new Vector3(1280, 960));
    }

    [Fact]
    public void ABasicUnitWalksAroundAWallToItsTarget() {
        AstarPath astar = new GameObject("AstarPath", typeof(AstarPath)).GetComponent<AstarPath>();
        astar.Scan();
        // A wall at world x 320-328 from the bottom up to y 640.
        for (int z = 40; z < 120; z++) astar.astarData.gridGraph.GetGraphNode(40, z).Walkable = false;
        V_Object unit = V_Object.CreateBasicUnit(new Vector3(200, 300), Team.GetGood(), 60f, 10, null);
        bool arrived = false;
        float highest = 0f;
        unit.GetLogic<V_ObjectWalkerAnimated>().MoveTo(new Vector3(450, 300), () => arrived = true, 5f);
        // The 3000-step cap stops a unit that never arrives from hanging the test; it fails the
        // assert instead.
        for (int i = 0; i < 3000 && !arrived; i++) {
            EngineHost.Step();
            highest = Mathf.Max(highest, unit.GetPosition().y);
        }
        Assert.True(arrived);
        // The start and the target are both at y 300. Going above 640 shows the unit went around
        // the wall's end rather than through it.
        Assert.True(highest > 640f);
        Assert.True(Vector3.Distance(unit.GetPosition(), new Vector3(450, 300)) < 10f);
    }

    [Fact]
    public void AGridPathFromInsideABlockedAreaLeavesByTheClosestWalkableNode() {
        // A worker at the centre of a building, which the park's grid blocks, walks out to a target.
        var pathfinding = new GridPathfindingSystem.GridPathfinding(Vector3.zero, new Vector3(100, 100), 5f);
        // With 5-unit cells from the origin, cells 8 to 11 cover world 40 to 60 on each axis. This
        // puts the start point (50, 50) inside the blocked square.
        for (int x = 8; x < 12; x++) for (int y = 8; y < 12; y++) pathfinding.SetWalkable(x, y, false);
        var pathVectorList = pathfinding.GetPathRouteWithShortcuts(new Vector3(50, 50), new Vector3(10, 10)).pathVectorList;
        Assert.NotEmpty(pathVectorList);
        // The route must finish exactly on the requested target.
        Assert.Equal(new Vector3(10, 10), pathVectorList[pathVectorList.Count - 1]);
    }

    [Fact]
    public void GetListFindsObjectsInRangeFilterDropsTheWrongTeamAndADestroyedObjectLeaves() {
        V_Object good = V_Object.CreateBasicUnit(new Vector3(100, 100), Team.GetGood(), 60f, 10, null);
        V_Object evil = V_Object.CreateBasicUnit(new Vector3(130, 100), Team.GetEvil(), 60f, 10, null);
        V_Object far = V_Object.CreateBasicUnit(new Vector3(900, 900), Team.GetEvil(), 60f, 10, null);
        EngineHost.Step();
        var inRange = V_Object.GetList(good.GetPosition(), 100f);
        // Evil is 30 units from good; far is about 1131 units away (800 on each axis). Only evil
        // is inside the 100 radius.
        Assert.Contains(evil, inRange);
        Assert.DoesNotContain(far, inRange);
        // Good is also in range, at distance 0, but its own team is not an enemy team, so the
        // filter drops it.
        var enemies = V_Object.FilterObjectList(inRange, o => good.GetEnemyTeamCombined().ContainsTeam(o.GetTeam()));
        Assert.Equal(new[] { evil }, enemies);
        evil.DestroySelf();
        EngineHost.Step();
        // This check runs after a step, so it sees the world after the destroyed object has gone
        // through a frame.
        Assert.DoesNotContain(evil, V_Object.GetList(good.GetPosition(), 100f));
    }

    [Fact]
    public void AMoveStartedOnArrivalStillReportsItsInterruption() {
        new GameObject("AstarPath", typeof(AstarPath)).GetComponent<AstarPath>().Scan();
        int interrupted = 0;
        bool arrived = false;
        var walker = new V_ObjectWalker(new Vector3(100, 100), 60f);
        // The arrival callback starts a second move, whose interruption callback counts toward the
        // total.
        walker.MoveTo(new Vector3(130, 100), p => walker.MoveTo(new Vector3(300, 100), null, q => interrupted++), null);
        // 100 updates of 0.02 cover 2 seconds, or 120 units at speed 60. That is enough for the
        // 30-unit first leg, but not for the 170-unit second leg.
        for (int i = 0; i < 100; i++) walker.Update(.02f);
        V_ObjectWalkerAnimated unit = V_Object.CreateBasicUnit(new Vector3(200, 300), Team.GetGood(), 60f, 10, null).GetLogic<V_ObjectWalkerAnimated>();
        unit.MoveTo(new Vector3(230, 300), 5f, null, p => { arrived = true; unit.MoveTo(new Vector3(900, 300), 5f, null, null, q => interrupted++); });
        for (int i = 0; i < 200 && !arrived; i++) EngineHost.Step();
        // The extra step makes sure the animated unit's second move is under way before it is
        // stopped.
        EngineHost.Step();
        walker.StopMoving();
        unit.StopMoving();
        // Each stop should interrupt one second move, so each walker adds 1 to the count.
        Assert.Equal(2, interrupted);
    }

    [Fact]
    public void AComboSparesAnInvulnerableUnit() {
        var button = new V_HealthSystemButton(new System.Collections.Generic.List<Player.GamepadButton> { Player.GamepadButton.X });
        var lives = new V_HealthSystemButtonMultiLives(new System.Collections.Generic.List<System.Collections.Generic.List<Player.GamepadButton>> { new() { Player.GamepadButton.X } });
        int dead = 0;
        button.OnDeadByCombo += (sender, e) => dead++;
        lives.OnDeadByCombo += (sender, e) => dead++;
        button.SetInvulnerable(true);
        lives.SetInvulnerable(true);
        button.DamageCombo(null, new V_ComboInfo("Combo"));
        lives.DamageCombo(null, new V_ComboInfo("Combo"));
        // Being invulnerable must stop either death event from firing on a combo.
        Assert.Equal(0, dead);
        Assert.False(button.IsDead());
    }

    [Fact]
    public void ProgressFromAnInventoryUsesUpTheItem() {
        V_ItemType wood = new V_ItemType("Wood");
        var site = new V_IConstruction_Actee_Class(new[] { new V_ItemBundle(wood, 2) });
        var inventory = new V_Inventory(5);
        inventory.TryAddItem(wood);
        site.AddProgress(new V_IConstruction_Actor_Class(inventory), inventory);
        site.AddProgress(new V_IConstruction_Actor_Class(inventory), inventory);
        // The site needs 2 wood but the inventory holds 1. The first call uses it up and the
        // second finds nothing, so the site stays incomplete.
        Assert.True(inventory.IsEmpty());
        Assert.False(site.IsComplete());
    }

    [Fact]
    public void ATimerObjectFiresAfterItsTime() {
        bool fired = false;
        V_Object.CreateFunctionTimerObject(() => fired = true, 1f);
        EngineHost.Run(20);
        Assert.False(fired);
        // The timer must not fire within 20 steps but must fire by 35 steps in total.
        EngineHost.Run(15);
        Assert.True(fired);
    }
}

using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("Program")]
public class ScenesTests {
    private readonly ITestOutputHelper log;
    public ScenesTests(ITestOutputHelper log) { this.log = log; }

    [Fact]
    public void ScratchInk() {
        var run = new HostRun("V_GameScene", "Inklings");
        run.Do("frames 10");
        for (int i = 0; i < 10; i++) run.Do("key S");
        run.Do("frames 60");
        log.WriteLine("cam " + Camera.main.transform.position + " size " + Camera.main.orthographicSize + " hq " + Camera.main.WorldToScreenPoint(new Vector3(381, 124)) + " a5 " + Camera.main.WorldToScreenPoint(new Vector3(495, 370)) + " out " + Camera.main.WorldToScreenPoint(new Vector3(450, 150)));
        var hq = InkMapAreas.GetSingleAt(new Vector3(381, 124));
        foreach (var a in InkMapAreas.GetSingleArr()) log.WriteLine("area " + a.GetAreaIndex() + " " + a.GetAveragePositionVector() + " blue " + a.IsOwner(Inklings.PaintColor.Blue) + " cap " + a.CanCapture(Inklings.PaintColor.Blue) + " nb " + InkMapAreas.AreSameOrNeighbours(hq, a));
        log.WriteLine("at target " + InkMapAreas.GetSingleAt(new Vector3(495, 369)).GetAreaIndex());
        var go = HostSession.Find("pfV_InkBuilding_Headquarters(Clone)");
        var bs = go.GetComponent<CodeMonkey.Utils.Button_Sprite>();
        var f = typeof(CodeMonkey.Utils.Button_Sprite).GetField("isRightDragging", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var fo = typeof(CodeMonkey.Utils.Button_Sprite).GetField("isMouseOver", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        EngineHost.MousePosition(426, 194); EngineHost.Step();
        log.WriteLine("over " + fo.GetValue(bs) + " mouseworld " + CodeMonkey.Utils.UtilsClass.GetMouseWorldPosition() + " pos " + go.transform.position);
        EngineHost.MouseButton(1, true); EngineHost.Step();
        log.WriteLine("drag " + f.GetValue(bs));
        EngineHost.MousePosition(631, 637); EngineHost.Step();
        log.WriteLine("drag " + f.GetValue(bs) + " " + CodeMonkey.Utils.UtilsClass.GetMouseWorldPosition());
        EngineHost.MouseButton(1, false); EngineHost.Step();
        run.Do("frames 60");
        log.WriteLine(run.Screen("pfV_InkBuilding_Headquarters(Clone)"));
    }
}

using UnityEngine;

/// <summary>
/// The unit editor's sandbox: the Test battle, where before Begin a left click places another of
/// the edited unit and a right click another minion, and after Begin the player's units are
/// drag-selected and sent to hold a position with a right click.
/// </summary>
public class V_GameHandlerLogic_Test_Battle : V_GameHandlerLogic_Test {

    public override void Start() {
        base.Start();
        foreach (V_Object unit in goodList) {
            AddHoldPosition(unit);
        }
    }

    public override void FirstUpdate() {
        base.FirstUpdate();
        Cursor.visible = true;
        V_TestWindow_MouseControls.Show(MyUtils.GetWorldPositionFromUI, (Vector3 position) => {
            position.z = 0;
            AddHoldPosition(SpawnUnit(UnitInfo.GetLastUnitInfo(), position, Team.GetGood()));
        }, (Vector3 position) => {
            position.z = 0;
            SpawnUnit(UnitInfo.Minion, position, Team.GetEvil());
        }, null, null);
    }

    protected override void BeginBattle() {
        base.BeginBattle();
        V_TestWindow_MouseControls.Hide();
        V_Window_BattleRTSControls.Show();
    }

    private static void AddHoldPosition(V_Object unit) {
        unit.AddActiveLogic(new V_ObjectLogic_HoldPosition(unit, unit.GetLogic<V_ObjectWalkerAnimated>(), unit.GetLogic<V_AnimationSystem.V_UnitAnimation>(), unit.GetPosition(), 10f));
    }
}

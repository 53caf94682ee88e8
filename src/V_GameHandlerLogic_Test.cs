using UnityEngine;

/// <summary>
/// A battle of the unit editor's last unit against as many minions.
/// </summary>
public class V_GameHandlerLogic_Test : V_GameHandlerLogic_Battle {

    public override void Start() {
        for (int i = 0; i < 5; i++) {
            SpawnUnit(UnitInfo.GetLastUnitInfo(), playerStart + new Vector3(-60, i * 25f), Team.GetGood());
            SpawnUnit(UnitInfo.Minion, playerStart + new Vector3(60, i * 25f), Team.GetEvil());
        }
    }
}

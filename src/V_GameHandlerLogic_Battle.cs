using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Two armies of UnitInfo units stand still until Begin, then fight through their own attack
/// logic. The battle window counts the living and the dead of each side and shows End Battle once a
/// side is wiped out; End Battle restarts the scene.
/// </summary>
public class V_GameHandlerLogic_Battle : V_IGameHandlerLogic {

    protected Vector3 playerStart;
    protected List<V_Object> goodList = new List<V_Object>();
    protected List<V_Object> evilList = new List<V_Object>();
    private int goodDeathCount;
    private int evilDeathCount;
    private bool battleStarted;
    private bool battleOver;

    public V_GameHandlerLogic_Battle() {
    }

    /// <summary>
    /// Loads the scene type's map, makes its overlap grid and points the ortho camera at its
    /// PlayerStart; returns the map's Info.
    /// </summary>
    public static Transform SetupMap() {
        Transform mapInfo = V_GameHandler.SetupDefaultMap().Find("Info");
        OverlapSystem.Init(8f, mapInfo.Find("MapAreas_Min").localPosition, mapInfo.Find("MapAreas_Max").localPosition);
        Vector3 playerStart = mapInfo.Find("PlayerStart").localPosition;

        V_Object.CreateObject(V_Main.UpdateType.Main).AddActiveLogic(new V_ObjectLogic_Camera(V_GameHandler.SelectCameraType(V_GameHandler.CameraType.Ortho)));
        V_ObjectLogic_Camera.SetGetCameraFollowPosition(() => playerStart);
        V_ObjectLogic_Camera.SetDefaultOrthoTarget(180f);
        V_ObjectLogic_Camera.TeleportCamera();
        return mapInfo;
    }

    public void Setup() {
        playerStart = SetupMap().Find("PlayerStart").localPosition;
        V_ObjectLogic_Camera_ManualMovement.Create(300, playerStart, 180, 70, 200, V_ObjectLogic_Camera.SetGetCameraFollowPosition, V_ObjectLogic_Camera.SetZoom, null, null);

        // Units stand still until Begin.
        V_Main.SetUpdateTimeMod(V_Main.UpdateType.Unit, 0f);
    }

    /// <summary>
    /// The two lines face each other 120 apart, inside the default units' target range.
    /// </summary>
    public virtual void Start() {
        List<UnitInfo> unitInfoList = UnitInfo.GetTotalUnitInfoList();
        for (int i = 0; i < unitInfoList.Count; i++) {
            SpawnUnit(unitInfoList[i], playerStart + new Vector3(-60, i * 25f), Team.GetGood());
            SpawnUnit(unitInfoList[i], playerStart + new Vector3(60, i * 25f), Team.GetEvil());
        }
    }

    public virtual void FirstUpdate() {
        V_Window_BattleInfo.Show(() => goodList.Count, () => evilList.Count, () => goodDeathCount, () => evilDeathCount, BeginBattle, V_GameHandler.Restart);
        V_Window_BattleControls.Show(() => {
            V_Window_BattleInfo.HideKeepAlive();
            V_Window_BattleControls.HideKeepAlive();
        }, () => {
            V_Window_BattleInfo.ShowKeepAlive();
            V_Window_BattleControls.ShowKeepAlive();
        }, () => {
            V_Window_Battle_GameMenu.Show(() => { });
        });
    }

    public void Update(float deltaTime) {
        if (battleStarted && !battleOver && (goodList.Count == 0 || evilList.Count == 0)) {
            battleOver = true;
            V_Window_BattleInfo.ShowEndBattleBtn();
        }
    }

    protected virtual void BeginBattle() {
        battleStarted = true;
        V_Main.SetUpdateTimeMod(V_Main.UpdateType.Unit, 1f);
    }

    protected V_Object SpawnUnit(UnitInfo unitInfo, Vector3 position, Team team) {
        V_Object unit = unitInfo.Spawn(position, team);
        List<V_Object> teamList = team == Team.GetGood() ? goodList : evilList;
        teamList.Add(unit);
        unit.OnDestroySelf += (object sender, System.EventArgs e) => {
            teamList.Remove(unit);
            if (team == Team.GetGood()) goodDeathCount++; else evilDeathCount++;
        };
        return unit;
    }
}

using System;
using UnityEngine;

public class V_GameHandlerLogic_NinjaTycoon : V_IGameHandlerLogic {

    private static Action showMenu = () => { };

    public V_GameHandlerLogic_NinjaTycoon() {
    }

    public void Setup() {
        Transform mapPrefab = V_GameHandler.SetupDefaultMap();
        Transform mapInfo = mapPrefab.Find("Info");
        Vector3 mapAreasMin = mapInfo.Find("MapAreas_Min").localPosition;
        Vector3 mapAreasMax = mapInfo.Find("MapAreas_Max").localPosition;

        // Units, overlap and building placement all work on the map bounds, so they are set up
        // before any building or unit is created.
        QuadrantSystem.Init(25f, mapAreasMin, mapAreasMax, 5);
        OverlapSystem.Init(8f, mapAreasMin, mapAreasMax);
        BuildQuadrantSystem.Init(NinjaTycoon.BUILD_QUADRANT_SIZE, mapAreasMin, mapAreasMax);

        Vector3 playerStart = mapInfo.Find("PlayerStart").localPosition;
        Camera camera = V_GameHandler.SelectCameraType(V_GameHandler.CameraType.Ortho);
        V_Object.CreateObject("CameraLogic", V_Main.UpdateType.Main).AddActiveLogic(new V_ObjectLogic_Camera(camera));
        V_ObjectLogic_Camera.SetGetCameraFollowPosition(() => playerStart);
        V_ObjectLogic_Camera.SetDefaultOrthoTarget(180f);
        V_ObjectLogic_Camera.TeleportCamera();
        V_ObjectLogic_Camera.SetCameraMoveSpeedModifier(2f);
        V_ObjectLogic_Camera_ManualMovement cameraManualMovement = V_ObjectLogic_Camera_ManualMovement.Create(300, playerStart, 180, 70, 300,
            V_ObjectLogic_Camera.SetGetCameraFollowPosition, V_ObjectLogic_Camera.SetZoom, null, null);

        // The camera stays still while the menu is open.
        showMenu = () => {
            cameraManualMovement.SetInactive();
            V_Window_Generic_GameMenu.Show(() => {
                cameraManualMovement.SetActive();
            });
        };

        // Deferred actions queued by the previous level's scene must not run again in this one.
        NinjaTycoon.FirstUpdate_Late = null;
        NinjaTycoon.InitOrLoad();
        // The month's report lists the wages NewMonth has just paid.
        NinjaTycoon.OnNewMonth += (object sender, EventArgs e) => {
            NinjaTycoon.OnNewMonthEventArgs args = (NinjaTycoon.OnNewMonthEventArgs)e;
            V_Window_NinjaTycoon_MonthEndStats.Show(args.lastMonth, args.lastYear, NinjaTycoon.Ninja.GetNinjaWageCostGold(), NinjaTycoon.Worker.GetWorkerWageCostGold(), () => { });
        };
    }

    public void Start() {
        NinjaTycoon.Start();
    }

    public void FirstUpdate() {
        NinjaTycoon.FirstUpdate();
        // The resource bar, the build bar, and the offered missions from the first level on.
        V_Window_NinjaTycoon_Info.Show();
        V_Window_NinjaTycoon_Build.Show();
        V_Window_NinjaTycoon_AvailableMissionList.Show();
        V_Window_NinjaTycoon_Regions.Show();
        // The notices that SideMessages.AddSingle posts (goal complete, research done, raid over, ...).
        V_Window_NinjaTycoon_SideMessages.Show();
        // The raid bar's Start subscribes to Raid's events and hides it until a raid comes.
        V_Window_NinjaTycoon_Raid.Show();
    }

    public void Update(float deltaTime) {
    }

    public static void ShowMenu() {
        showMenu();
    }

    public static V_ObjectInfo_NinjaTycoon_Building SpawnBuilding(NinjaTycoon.BuildingType buildingType, Vector3 position) {
        V_Object vObject = V_Object.CreateObjectPrefab(Resource_Loader.Load<GameObject>("pfV_NinjaTycoon_Building"), position);
        return new V_ObjectInfo_NinjaTycoon_Building(vObject, buildingType);
    }

    /// <summary>
    /// A placed building that the builders' hut workers still have to build.
    /// </summary>
    public static V_ObjectInfo_NinjaTycoon_Building SpawnConstructionArea(NinjaTycoon.BuildingType constructingBuildingType, Vector3 position) {
        V_Object vObject = V_Object.CreateObjectPrefab(Resource_Loader.Load<GameObject>("pfV_NinjaTycoon_Building"), position);
        V_ObjectInfo_NinjaTycoon_Building building = new V_ObjectInfo_NinjaTycoon_Building(vObject, NinjaTycoon.BuildingType.ConstructionArea,
            new V_ObjectInfo_NinjaTycoon_Building.SubBuilding.ConstructionArea(constructingBuildingType));
        V_ObjectInfo_NinjaTycoon_Building.SubBuilding.BuildersHut.ReassignAllBuilders();
        return building;
    }
}

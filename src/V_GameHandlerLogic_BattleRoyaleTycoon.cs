using UnityEngine;
using BattleRoyaleTycoon;
using V_AnimationSystem;
using CodeMonkey.Utils;

/// <summary>
/// The park session: a new park, or the save that Main.LoadGame left in Main.loadSave.
/// </summary>
public class V_GameHandlerLogic_BattleRoyaleTycoon : V_IGameHandlerLogic {

    private FileSystem.SaveFile? saveFile;

    public V_GameHandlerLogic_BattleRoyaleTycoon() {
    }

    public void Setup() {
        if (Main.loadSave != null) {
            saveFile = FileSystem.SaveFile.Load_Static(Main.loadSave);
            // Taken once, so a new park started later does not load this save again.
            Main.loadSave = null;
        }

        Transform mapInfo = V_GameHandler.SetupDefaultMap().Find("Info");
        // The park windows wake with the park; the other games share this scene.
        UICanvas.uiContainer.Find("BRTCanvas").gameObject.SetActive(true);

        V_Object.CreateObject(V_Main.UpdateType.Main).AddActiveLogic(new V_ObjectLogic_Camera(Camera.main));
        V_ObjectLogic_Camera.SetDefaultOrthoTarget(180f);
        V_ObjectLogic_Camera_ManualMovement.Create(300, mapInfo.Find("PlayerStart").localPosition, 180, 70, 400,
            V_ObjectLogic_Camera.SetGetCameraFollowPosition, V_ObjectLogic_Camera.SetZoom, null, null);
        V_ObjectLogic_Camera.TeleportCamera();

        // Time first: its Init drops every tick listener, and the systems below subscribe to it
        // and to the months counted from it.
        if (saveFile == null) {
            TimeTickSystem.Init();
        } else {
            TimeTickSystem.Init_Load(saveFile.Value.timeTickSystem);
        }
        Clock.Init_Month();

        BaseBuildingManager.Init();
        BaseBuildingComplete.Init();
        DataLog.Init();
        Worker.Init();
        Guest.Init();
        TransportManager.Init();
        FileSystem.CleanUp();
        FileSystem.Init();

        if (saveFile == null) {
            Bank.Init();
            Research.Init();
            GuestSpawner.Init();
        } else {
            Bank.Init_Load(saveFile.Value.bank);
            Research.Init_Load(saveFile.Value.research);
            GuestSpawner.Init_Load(saveFile.Value.guestSpawner);
        }
        BRT_ObjectiveSystem.Init();
        BRT_ObjectiveSystem.OnChangedActiveObjective += BRT_Window_Assistant.ShowActiveObjective;
        BattleRoyaleTycoon.Park.Init();
    }

    public void Start() {
    }

    public void FirstUpdate() {
        if (saveFile == null) {
            // The objective comes first: the assistant's welcome shows it.
            BRT_ObjectiveSystem.FirstUpdate_New();
            BattleRoyaleTycoon.Park.FirstUpdate_New();
            // The starting warehouse sits beside the path from the park entrance.
            Warehouse.BuildingComplete.Create(new Vector3(525, 290), new Vector3(555, 320));
        } else {
            BattleRoyaleTycoon.Park.FirstUpdate_Load(saveFile.Value.parkSave);
            BRT_ObjectiveSystem.FirstUpdate_Load(saveFile.Value.objectiveSystem);
            Main.GlobalSave.Load_Static(saveFile.Value.globalSave);
        }
        BattleRoyaleTycoon.Park.FirstUpdate();
        BattleRoyaleTycoon.Park.FirstUpdate_Late();

        TimeTickSystem.Create(0.2f);
    }

    public void Update(float deltaTime) {
    }

    /// <summary>
    /// A park unit: it walks on the park grid or inside a building, as its
    /// V_ObjectLogic_PathfindingHandler switches, carries items, has inspector text and is clicked
    /// through the Button_Sprite of its transform.
    /// </summary>
    public static V_Object CreateBasicUnit(Vector3 spawnPosition, float speed, Material material, UnitAnimType walkAnimType, UnitAnimType idleAnimType) {
        V_Object unitObject = CreateGhostUnit(spawnPosition, speed, material, walkAnimType, idleAnimType);
        unitObject.AddRelatedObject(new V_ItemHolder(unitObject));
        unitObject.AddRelatedObject(new V_GuestInspectorText());
        Transform transform = unitObject.GetLogic<V_IObjectTransform>().GetTransform();
        if (transform.GetComponent<Button_Sprite>() == null) transform.gameObject.AddComponent<Button_Sprite>();
        return unitObject;
    }

    /// <summary>
    /// Walker, body and animation only.
    /// </summary>
    public static V_Object CreateGhostUnit(Vector3 spawnPosition, float speed, Material material, UnitAnimType walkAnimType, UnitAnimType idleAnimType) {
        V_Object unitObject = V_Object.CreateObject(V_Main.UpdateType.Unit);
        Transform t_body = Object.Instantiate(SpriteHolder.instance.t_pfV_Unit_Basic, spawnPosition, Quaternion.identity);

        V_ObjectWalker_Vector walkerGrid = new V_ObjectWalker_Vector(spawnPosition, speed);
        V_ObjectWalker_Vector walkerNode = new V_ObjectWalker_Vector(spawnPosition, speed);
        V_ObjectWalker_Multiple walker = new V_ObjectWalker_Multiple(new V_IObjectWalker[] { walkerGrid, walkerNode });
        unitObject.AddRelatedObject(walker);
        unitObject.AddActiveLogic(new V_ObjectLogic_WalkerUpdater(walker));
        unitObject.AddRelatedObject(new V_ObjectLogic_PathfindingHandler(walker, walkerGrid, walkerNode));

        unitObject.AddRelatedObject(new V_ObjectTransform_LateUpdate(t_body, walker.GetPosition, V_Main.RegisterOnLateUpdateList, V_Main.DeregisterOnLateUpdateList));
        unitObject.AddRelatedObject(new V_IHasWorldPosition_Class(walker.GetPosition));

        V_ObjectTransformBody objectTransformBody = new V_ObjectTransformBody(t_body.Find("Body"), material);
        unitObject.AddRelatedObject(objectTransformBody);
        V_UnitSkeleton unitSkeleton = new V_UnitSkeleton(1f, objectTransformBody.ConvertBodyLocalPositionToWorldPosition, objectTransformBody.SetBodyMesh);
        unitObject.AddRelatedObject(unitSkeleton);
        unitObject.AddActiveLogic(new V_ObjectLogic_SkeletonUpdater(unitSkeleton));
        V_UnitAnimation unitAnimation = new V_UnitAnimation(unitSkeleton);
        unitObject.AddRelatedObject(unitAnimation);
        unitObject.AddActiveLogic(new V_ObjectWalkerAnimated(walker, unitAnimation, walkAnimType, idleAnimType));
        return unitObject;
    }

    public static void CreateItemInspector(BattleRoyaleTycoon.Park.Item parkItem) {
        Inspectors.CreateInspector(parkItem.ToString, parkItem.GetPosition, out System.Action destroyInspectorAction);
    }
}

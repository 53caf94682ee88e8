/*
 * Sets up and drives one game scene in Unity. The static Load records the scene type, asks Loader
 * to open "V_GameScene" and queues a setup closure. When this component's Awake sees a non-NULL
 * scene type, it resets shared static systems and runs that closure. The closure uses reflection
 * to create the per-scene V_IGameHandlerLogic, and Start, the first Update and every Update are
 * passed on to it. The map methods instantiate a map prefab and move its walls, areas and specials
 * into this object's containers. They then fit the map-render camera, rescan A* pathfinding and
 * lay out background sprites. All static helpers go through `instance`, so they need Awake to have
 * taken its setup branch first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class V_GameHandler : MonoBehaviour {
	
	public enum SceneType {
		NULL,
		Test,
		Test_Battle,
		Challenge_MaxCombo,
		Challenge_Sabotage,
		GymTycoon,
		Battle,
		Inklings,
		NinjaTycoon,
		BattleRoyaleTycoon,
	}
	
	public enum MapType {
		NULL,
		Battle_Wilderness,
	}
	
	public enum CameraType {
		Fov,
		Ortho,
	}
	
	
	
	private const SceneType DEFAULT_SCENE_TYPE = SceneType.BattleRoyaleTycoon;
	
	
	
	private Action DEFAULT_SCENE_LOAD;



	/// <summary>
	/// Assigned only in Awake's setup branch; every static helper below dereferences it without a
	/// null check.
	/// </summary>
	public static V_GameHandler instance;
	
	/// <summary>
	/// Raised by SelectCameraType after the tags and active states have been swapped, so listeners
	/// see the new MainCamera.
	/// </summary>
	public static Action OnMainCameraChange;
	
	public SetupBackgroundIsometricSprites setupBackgroundIsometricSprites;
	public SetupBackgroundIsometricSprites setupBackgroundIsometricSpritesSecondary;
	public GameObject cameraOrtho;
	public GameObject cameraFov;
	
	/// <summary>
	/// Static, so it survives the scene reload started by Load; Awake reads it to decide between
	/// setup and redirect, and Restart reuses it.
	/// </summary>
	private static SceneType sceneType;
	private static MapType mapType;
	/// <summary>
	/// Awake invokes this without a null check, so Load must have assigned it before the scene's
	/// Awake runs.
	/// </summary>
	private static Action OnAwakeSetup;
	
	/// <summary>
	/// mapPrefab is the live instance in the scene; resourceMapPrefab is the loaded asset, kept so
	/// SetEnvironment can instantiate a fresh copy.
	/// </summary>
	private Transform mapPrefab;
	private Transform resourceMapPrefab;
	
	private V_IGameHandlerLogic gameHandlerLogic;
	private bool firstUpdate = true;
	/// <summary>
	/// Read by GetEnvironment, by the four-argument SetupBackgroundIsometricSprites and by
	/// SetupMapOnly's BuildMap call.
	/// </summary>
	private OvermapNode.Environment environment;
	

	public AstarPath astarPath;


	
	public static void Load(SceneType sceneType) {
		Load(sceneType, MapType.NULL);
	}
	
	public static void Load(SceneType sceneType, MapType mapType) {
		V_GameHandler.sceneType = sceneType;
		Loader.Load("V_GameScene");
		
		// The closure captures the parameter value, so it sets up the scene type passed to this
		// call.
		OnAwakeSetup = () => {
			instance.Setup(sceneType);
		};
	}
	
	/// <summary>
	/// Reloads the stored scene type through the one-argument overload, so MapType is NULL.
	/// </summary>
	public static void Restart() {
		Load(sceneType);
	}
	
	private void Setup(SceneType sceneType) {

		V_Main.Init();

		Debug.Log("GameHandlerLogic: V_GameHandlerLogic_" + sceneType);
		// The class name comes from the enum name; for example, Battle gives
		// "V_GameHandlerLogic_Battle". That class needs a public parameterless constructor, and if
		// the type is not found GetType returns null and this line throws.
		gameHandlerLogic = (V_IGameHandlerLogic) System.Type.GetType("V_GameHandlerLogic_" + sceneType).GetConstructor(new Type[] {}).Invoke(new object[] {});
		gameHandlerLogic.Setup();
	}


	public static Transform SetupDefaultMap() {
		return instance.SetupDefaultMap_Instance();
	}
	private Transform SetupDefaultMap_Instance() {
		// The map asset name also follows the scene type; for example, GymTycoon loads
		// "Maps/pfV_Map_GymTycoon". Any previous map instance is destroyed before the new one
		// replaces it.
		resourceMapPrefab = Resource_Loader.Load("Maps/pfV_Map_" + sceneType, null);
		if (mapPrefab != null) Destroy(mapPrefab.gameObject);
		mapPrefab = Instantiate(resourceMapPrefab);


		// The integer Random.Range excludes its upper bound, so the result is 0, 1 or 2; default
		// shares case 0's branch.
		switch(UnityEngine.Random.Range(0, 3)) {
		default: 
		case 0: environment = OvermapNode.Environment.Grass; break;
		case 1: environment = OvermapNode.Environment.Desert; break;
		case 2: environment = OvermapNode.Environment.Volcano; break;
		}
		Transform info = mapPrefab.Find("Info");

		// The prefab must have an "Info" child holding "MapAreas_Min" and "MapAreas_Max" markers,
		// or these lookups throw.
		var minPosition = info.Find("MapAreas_Min").localPosition;
		var maxPosition = info.Find("MapAreas_Max").localPosition;

		BuildMap(mapPrefab, environment, nodeSize: 8f);
		
		// Scan errors are only logged, so the background setup and the return still happen.
		try { 
			astarPath.Scan();
		}
		catch (Exception e) {
			Debug.Log("ERROR: " + e);
		}
		
		// The background covers the map area plus a 100-unit margin on each side; for example, min
		// (-240,-130) and max (240,130) give (-340,-230) to (340,230).
		SetupBackgroundIsometricSprites(minPosition.x - 100f, minPosition.y - 100f, maxPosition.x + 100f, maxPosition.y + 100f, environment);
		
		
		return mapPrefab;
	}
	


	public static OvermapNode.Environment GetEnvironment() {
		return instance.environment;
	}



	public static OvermapNode.Environment GetRandomEnvironment() {
		switch(UnityEngine.Random.Range(0, 3)) {
		default: 
		case 0: return OvermapNode.Environment.Grass;
		case 1: return OvermapNode.Environment.Desert;
		case 2: return OvermapNode.Environment.Volcano;
		}
	}
	
	public static Transform SetupMap(string prefabMapName) {
		return SetupMap(prefabMapName, GetRandomEnvironment());
	}
	public static Transform SetupMap(string prefabMapName, OvermapNode.Environment environment) {
		instance.resourceMapPrefab = Resource_Loader.Load("Maps/" + prefabMapName, null);
		if (instance.mapPrefab != null) Destroy(instance.mapPrefab.gameObject);
		instance.mapPrefab = Instantiate(instance.resourceMapPrefab);


		return SetupMap(instance.mapPrefab, environment);
	}

	public static Transform SetupMap(Transform mapPrefab, OvermapNode.Environment environment) {
		return instance.SetupMap_Instance(mapPrefab, environment);
	}
	private Transform SetupMap_Instance(Transform mapPrefab, OvermapNode.Environment environment) {
		// Random is resolved to a concrete environment before it is stored, so the environment
		// field never holds Random through this path.
		if (environment == OvermapNode.Environment.Random) {
			environment = GetRandomEnvironment();
		}

		Transform info = mapPrefab.Find("Info");
		var minPosition = info.Find("MapAreas_Min").localPosition;
		var maxPosition = info.Find("MapAreas_Max").localPosition;

		this.environment = environment;
		BuildMap(mapPrefab, environment, nodeSize: 8f);
		
		try { 
			astarPath.Scan();
		}
		catch (Exception e) {
			Debug.Log("ERROR: " + e);
		}
		
		SetupBackgroundIsometricSprites(minPosition.x - 100f, minPosition.y - 100f, maxPosition.x + 100f, maxPosition.y + 100f, environment);
		
		
		return mapPrefab;
	}
	
	/// <summary>
	/// Builds and scans like SetupMap but keeps the current environment and does not redo the
	/// background sprites.
	/// </summary>
	public static Transform SetupMapOnly(string prefabMapName) {
		instance.resourceMapPrefab = Resource_Loader.Load("Maps/" + prefabMapName, null);
		if (instance.mapPrefab != null) Destroy(instance.mapPrefab.gameObject);
		instance.mapPrefab = Instantiate(instance.resourceMapPrefab);


		return instance.SetupMapOnly_Instance(instance.mapPrefab);
	}
	private Transform SetupMapOnly_Instance(Transform mapPrefab) {
		Transform info = mapPrefab.Find("Info");
		var minPosition = info.Find("MapAreas_Min").localPosition;
		var maxPosition = info.Find("MapAreas_Max").localPosition;

		BuildMap(mapPrefab, environment, nodeSize: 8f);
		try { 
			astarPath.Scan();
		}
		catch (Exception e) {
			Debug.Log("ERROR: " + e);
		}
		
		

		return mapPrefab;
	}

	/// <summary>
	/// Re-instantiates from the cached asset because BuildMap moves the children out of the old
	/// instance. This needs an earlier map setup so that resourceMapPrefab is set.
	/// </summary>
	public static void SetEnvironment(OvermapNode.Environment environment) {
		if (environment == OvermapNode.Environment.Random) {
			environment = GetRandomEnvironment();
		}

		if (instance.mapPrefab != null) Destroy(instance.mapPrefab.gameObject);
		instance.mapPrefab = Instantiate(instance.resourceMapPrefab);

		instance.SetupMap_Instance(instance.mapPrefab, environment);
	}
	
	public static Transform GetMapPrefab() {
		return instance.mapPrefab;
	}
	
	/// <summary>
	/// Specials is a child of this handler; BuildMap fills it with the map's specials and clears it
	/// on the next build.
	/// </summary>
	public static Transform GetMapSpecials() {
		return instance.transform.Find("Specials");
	}
	
	public static void RescanPathfinding() {
		try { 
			instance.astarPath.Scan();
		}
		catch (Exception e) {
			Debug.Log("ERROR: " + e);
		}
	}
	
	/// <summary>
	/// If the scene was opened without Load, sceneType is NULL. In that case the handler starts a
	/// load, using DEFAULT_SCENE_LOAD if it is set and BattleRoyaleTycoon otherwise, instead of
	/// initializing.
	/// </summary>
	private void Awake() {
		if (sceneType == SceneType.NULL) {
			if (DEFAULT_SCENE_LOAD != null) DEFAULT_SCENE_LOAD();
			else Load(V_GameHandler.SceneType.BattleRoyaleTycoon);
		} else {
			
			instance = this;
			// Static game state and effect handlers are reset before OnAwakeSetup, so the new
			// scene logic does not see leftovers from a previous run.
			GameState.InitConstantArrays();
			GameSettings.PrepareNewGameUseAll();
			V_TimeScaleManager.ResetEffects();
			Blood_Handler.ResetStatic();
			Dirt_Handler.ResetStatic();
			OnAwakeSetup();
			
			
		}
	}
	
	private void Start() {
		gameHandlerLogic.Start();
	}

	/// <summary>
	/// Clears static object and spatial registries so that a reload through Load or Restart starts
	/// empty.
	/// </summary>
	private void OnDestroy() {
		V_Object.CleanUpAllObjects();
		QuadrantSystem.CleanUp();
		OverlapSystem.CleanUp();
	}
	
	private void Update() {

		// FirstUpdate runs exactly once, on the first frame after every Start call, and before
		// that frame's regular Update.
		if (firstUpdate) {
			gameHandlerLogic.FirstUpdate();
			firstUpdate = false;
		}

		// The shared effect handlers tick before the scene logic each frame.
		Blood_Handler.Update_Static();
		Bullet_Casing_Handler.Update_Static();
		Dirt_Handler.Update_Static();
		Shoot_Flash.Update_Static();
		WeaponTracerMesh.Update_Static();

		gameHandlerLogic.Update(Time.deltaTime);
	}
	
	
	
	/// <summary>
	/// Exactly one camera is active and tagged "MainCamera", so Camera.main resolves to the
	/// selected one; any value that is not Ortho falls through to Fov.
	/// </summary>
	public static Camera SelectCameraType(CameraType cameraType) {
		switch(cameraType) {
		case CameraType.Fov:
		default:
			instance.cameraOrtho.gameObject.tag = "Untagged";
			instance.cameraOrtho.gameObject.SetActive(false);
			instance.cameraFov.gameObject.tag = "MainCamera";
			instance.cameraFov.gameObject.SetActive(true);
			
			if (OnMainCameraChange != null) OnMainCameraChange();
			
			return instance.cameraFov.GetComponent<Camera>();
		case CameraType.Ortho:
			instance.cameraFov.gameObject.tag = "Untagged";
			instance.cameraFov.gameObject.SetActive(false);
			instance.cameraOrtho.gameObject.tag = "MainCamera";
			instance.cameraOrtho.gameObject.SetActive(true);
			
			if (OnMainCameraChange != null) OnMainCameraChange();
			
			return instance.cameraOrtho.GetComponent<Camera>();
		}
	}

	

	/// <summary>
	/// Moves the content of the map instance into this handler's own WallContainer, MapAreas and
	/// Specials containers, then sizes the map camera and swaps the tree sprites.
	/// </summary>
	private void BuildMap(Transform mapPrefab, OvermapNode.Environment environment, float nodeSize) {
		Debug.Log("Building map");

		Transform wallContainer = transform.Find("WallContainer");
		Transform mapAreasContainer = transform.Find("MapAreas");
		// The "Camera" child is fetched before the clear below; the clear is passed that name,
		// matching this child.
		V_MapAreas mapAreas = mapAreasContainer.Find("Camera").GetComponent<V_MapAreas>();
		
		MyUtils.DestroyChildren(wallContainer);
		MyUtils.DestroyChildren(mapAreasContainer, "Camera");
		MyUtils.DestroyChildrenRandomizeNames(transform.Find("Specials"));
		
		//Create new Area dimensions
		Transform info = mapPrefab.Find("Info");
		var minPosition = info.Find("MapAreas_Min").localPosition;
		var maxPosition = info.Find("MapAreas_Max").localPosition;
		
		mapAreas.SetMinMax(minPosition.x, minPosition.y, maxPosition.x, maxPosition.y);
		mapAreas.Init();
		
		// GetChild(0) is taken on each pass because reparenting removes the child from the source,
		// which shrinks childCount until the loop ends. The walls are also made fully transparent.
		while (mapPrefab.Find("WallContainer").childCount > 0) {
			var spriteRenderer = mapPrefab.Find("WallContainer").GetChild(0).GetComponent<SpriteRenderer>();

			if (spriteRenderer != null) {
				spriteRenderer.color = new Color(0,0,0,0);
			}

			mapPrefab.Find("WallContainer").GetChild(0).parent = wallContainer;
		}
		while (mapPrefab.Find("MapAreas").childCount > 0) {
			mapPrefab.Find("MapAreas").GetChild(0).parent = mapAreasContainer;
		}
		// Specials is optional in the map prefab, so a null result ends the loop instead of
		// throwing.
		while (mapPrefab.Find("Specials") != null && mapPrefab.Find("Specials").childCount > 0) {
			mapPrefab.Find("Specials").GetChild(0).parent = transform.Find("Specials");
		}

		//Camera Setup
		float width = maxPosition.x - minPosition.x;
		float height = maxPosition.y - minPosition.y;

		Debug.Log("No A* Pathfinding");

		// Centres the render camera on the map area at z = -10.
		transform.Find("CameraMapRender").position = new Vector3(minPosition.x + width / 2f, minPosition.y + height / 2f, -10);
		
		// orthographicSize is half the visible height. Taking the larger half-extent makes the
		// whole area fit; for example, width 480 and height 260 give max(240, 130) = 240.
		float w = height/2f;
		float h = width/2f;
		transform.Find("CameraMapRender").GetComponent<Camera>().orthographicSize = (h > w) ? h:w ;


		Transform specials = transform.Find("Specials");
		//Make trees depending on environment
		if (specials.Find("Trees") != null) {
			specials.Find("Trees").gameObject.SetActive(true);
			foreach (Transform specialTransform in specials.Find("Trees")) {
				var sr = specialTransform.GetComponent<SpriteRenderer>();

				// Only sprites equal to a Grass tree variant are swapped. For an environment that
				// no case names, the tree keeps its Grass sprite. Once a tree is swapped, it no
				// longer matches the later Grass comparisons.
				if (sr.sprite == SpriteHolder.instance.s_Tree_1_Grass) {
					switch (environment) {
						case OvermapNode.Environment.Grass: 	sr.sprite = SpriteHolder.instance.s_Tree_1_Grass; break;
						case OvermapNode.Environment.Desert: 	sr.sprite = SpriteHolder.instance.s_Tree_1_Desert; break;
						case OvermapNode.Environment.Volcano: 	sr.sprite = SpriteHolder.instance.s_Tree_1_Volcano; break;
					}
				}

				if (sr.sprite == SpriteHolder.instance.s_Tree_2_Grass) {
					switch (environment) {
						case OvermapNode.Environment.Grass: 	sr.sprite = SpriteHolder.instance.s_Tree_2_Grass; break;
						case OvermapNode.Environment.Desert: 	sr.sprite = SpriteHolder.instance.s_Tree_2_Desert; break;
						case OvermapNode.Environment.Volcano: 	sr.sprite = SpriteHolder.instance.s_Tree_2_Volcano; break;
					}
				}

				if (sr.sprite == SpriteHolder.instance.s_Tree_3_Grass) {
					switch (environment) {
						case OvermapNode.Environment.Grass: 	sr.sprite = SpriteHolder.instance.s_Tree_3_Grass; break;
						case OvermapNode.Environment.Desert: 	sr.sprite = SpriteHolder.instance.s_Tree_3_Desert; break;
						case OvermapNode.Environment.Volcano: 	sr.sprite = SpriteHolder.instance.s_Tree_3_Volcano; break;
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Uses the environment stored by the last map setup.
	/// </summary>
	public static void SetupBackgroundIsometricSprites(float startX, float startY, float endX, float endY) {
		SetupBackgroundIsometricSprites(startX, startY, endX, endY, instance.environment);
	}
	public static void SetupBackgroundIsometricSprites(float startX, float startY, float endX, float endY, OvermapNode.Environment environment) {
		instance.setupBackgroundIsometricSprites.Setup(startX, startY, endX, endY, environment);
		instance.setupBackgroundIsometricSpritesSecondary.Setup(startX, startY, endX, endY, environment);
	}


	/// <summary>
	/// Runs the fake update a fixed number of times; for example, a fakeDeltaTime of 0.02 and a
	/// total of 10 give RoundToInt(500) = 500 ticks.
	/// </summary>
	private void RunSimulation(float fakeDeltaTime, float totalTimeSim) {
		int totalTestTicks = Mathf.RoundToInt(totalTimeSim / fakeDeltaTime);


		for (int i = 0; i < totalTestTicks; i++) {
			V_Main.TriggerFakeUpdate(fakeDeltaTime);
		}
	}
	
	/// <summary>
	/// Builds a storage building as a V_Object made of related objects and logic. The inventory
	/// capacity is 300.
	/// </summary>
	private void SpawnStorage(Vector3 position) {
		V_Object storageObject = V_Object.CreateObject(V_Main.UpdateType.Main);

		Transform storageTransform = Instantiate(Resource_Loader.Load<GameObject>("pfStorage"), position, Quaternion.identity).transform;

		V_IObjectTransform objectTransform = new V_ObjectTransform(storageTransform);
		storageObject.AddRelatedObject(objectTransform);
		storageObject.AddRelatedObject(new V_IHasWorldPosition_Class(objectTransform.GetPosition));

		var inventory = new V_Inventory(300);
		storageObject.AddRelatedObject(new V_IHasInventory_Class(inventory));

		storageObject.AddActiveLogic(new V_ObjectLogic_BuildingStorage(inventory, objectTransform.GetPosition(), Team.GetGood()));


		storageObject.AddRelatedObject(new V_ObjectLogic_QuadrantSystem(storageObject, V_ICooldown_NeverOver.GetInstance(), new QuadrantSystem.Single.Type[] { QuadrantSystem.Single.Type.Building }, objectTransform.GetPosition));

		storageObject.AddRelatedObject(new V_ObjectTransform_StorageVisual(objectTransform, storageObject.GetLogic<V_ObjectLogic_BuildingStorage>()));
	}

	private void SpawnResourceNode(Vector3 position, int payloadAmountTotal, V_ItemType[] payload) {
		V_Object nodeObject = V_Object.CreateObject(V_Main.UpdateType.Main);

		Transform transform = Instantiate(Resource_Loader.Load<GameObject>("pfResourceNode_Stone"), position, Quaternion.identity).transform;
		// ObjectContainer links the spawned GameObject back to its V_Object.
		transform.gameObject.AddComponent<ObjectContainer>().obj = nodeObject;

		V_IObjectTransform objectTransform = new V_ObjectTransform(transform);
		nodeObject.AddRelatedObject(objectTransform);
		nodeObject.AddRelatedObject(new V_IHasWorldPosition_Class(objectTransform.GetPosition));

		nodeObject.AddRelatedObject(new V_Harvest_Actee_ResourceNode(payloadAmountTotal, payload, 1f, objectTransform.GetPosition));

		nodeObject.AddRelatedObject(new V_ObjectLogic_QuadrantSystem(nodeObject, V_ICooldown_NeverOver.GetInstance(), new QuadrantSystem.Single.Type[] { QuadrantSystem.Single.Type.Static }, objectTransform.GetPosition));

		// The node destroys its own V_Object once its payload is used up.
		nodeObject.GetLogic<V_Harvest_Actee_ResourceNode>().OnPayloadDepleted += (object sender, System.EventArgs e) => {
			nodeObject.DestroySelf();
		};
	}

	/// <summary>
	/// The roam targets are random points with x and y each in [-50, 50], and a new target is
	/// supplied by the callbacks passed here.
	/// </summary>
	private void SpawnUnit_Harvester(Vector3 spawnPosition, Team unitTeam, Material materialSpriteSheet) {
		V_Object unitObject = V_Object.CreateBasicUnit(spawnPosition, unitTeam, 40f, 5, materialSpriteSheet);


		unitObject.AddActiveLogic(new V_ObjectLogic_RoamPositions(unitObject, unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), 
			() => {
				return new Vector3(UnityEngine.Random.Range(-50f, 50f), UnityEngine.Random.Range(-50f, 50f));
			},
			() => {
				return 2f;
			})
		);
		

		V_Inventory inventory = new V_Inventory(5);
		unitObject.AddActiveLogic(new V_ObjectLogic_UnitHarvester(unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), inventory, 500f, unitObject.GetSuperLogic(), 10));




		V_IHealthSystemNumber healthSystemNumber = unitObject.GetLogic<V_IHealthSystemNumber>();
		// The run-away logic gets a predicate that is true while health is below 40% of its
		// maximum.
		unitObject.AddActiveLogic(new V_ObjectLogic_RunAwayFromEnemies_Old(() => { return healthSystemNumber.GetHealthRatio() < 0.4f; }, 50f, Team.GetEnemyTeamCombined(unitObject.GetLogic<V_ITargetable>().GetTeam()), unitObject.GetLogic<V_IObjectWalker>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), unitObject.GetSuperLogic(), 50));


		V_AttackAnimated_Melee attackAnimated_Melee = new V_AttackAnimated_Melee(unitObject, unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), 15f, 15, 1.0f, 35f);
		unitObject.AddActiveLogic(new V_ObjectLogic_AttackSingleTarget(unitObject, unitObject.GetLogic<V_ITarget_Actor>(), unitTeam, unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), null, 50f, attackAnimated_Melee, unitObject.GetSuperLogic(), 30, 30));



		// The lambda looks up the storage again on every call, using the unit's current team and
		// the inventory it is handed.
		Func<Vector3, V_Inventory, V_ObjectLogic_BuildingStorage> closestStorageGetter = (Vector3 pos, V_Inventory inv) => {
			return V_ObjectLogic_BuildingStorage.GetClosestStorageThatCanFitASingleItem(pos, 500f, unitObject.GetTeam(), inv);
		};
		unitObject.AddActiveLogic(new V_ObjectLogic_InventoryStorageDropOff(unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), inventory, closestStorageGetter, unitObject.GetSuperLogic(), 90));
	}

	private void SpawnUnit_Healer(Vector3 spawnPosition, Team unitTeam, Material materialSpriteSheet) {
		V_Object unitObject = V_Object.CreateBasicUnit(spawnPosition, unitTeam, 40f, 5, materialSpriteSheet);


		unitObject.AddActiveLogic(new V_ObjectLogic_RoamPositions(unitObject, unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), 
			() => {
				return new Vector3(UnityEngine.Random.Range(-50f, 50f), UnityEngine.Random.Range(-50f, 50f));
			},
			() => {
				return 2f;
			})
		);

		unitObject.AddPresetLogic_Attack_Melee(15, 1, 1.5f, 50f, 35f);


		V_IHealthSystemNumber healthSystemNumber = unitObject.GetLogic<V_IHealthSystemNumber>();
		var superLogicRunAwayFromEnemies = new V_ObjectLogic_RunAwayFromEnemies(unitObject.GetLogic<V_ObjectWalkerAnimated>(), 50f, unitObject.GetEnemyTeamCombined(), unitObject.GetSuperLogic(), 50);
		unitObject.AddActiveLogic(superLogicRunAwayFromEnemies);
		// The run-away logic is added and then handed to a controller that receives the
		// below-40%-health predicate and a predicate that always returns false.
		unitObject.AddActiveLogic(new V_ObjectLogic_HandleActiveInactive(superLogicRunAwayFromEnemies, () => { return healthSystemNumber.GetHealthRatio() < 0.4f; }, () => { return false; }, false));

		unitObject.AddActiveLogic(new V_ObjectLogic_UnitHealer(unitObject, unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), unitObject.GetFriendlyTeamCombined(), unitObject.GetSuperLogic(), 45));
	}



	/// <summary>
	/// Evil-team units are created with three X gamepad buttons; all other teams pass null. Roam
	/// targets fall within x ±240 and y ±130.
	/// </summary>
	private V_Object SpawnUnit(Vector3 spawnPosition, Team unitTeam, Material materialSpriteSheet, float speed = 27f, int health = 10) {
		List<Player.GamepadButton> controllerKeys = null;
		if (unitTeam == Team.GetEvil()) {
			controllerKeys = new List<Player.GamepadButton> { Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.X };
		}

		V_Object unitObject = V_Object.CreateBasicUnit(spawnPosition, unitTeam, speed, health, materialSpriteSheet, controllerKeys);

		unitObject.AddActiveLogic(new V_ObjectLogic_RoamPositions(unitObject, unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), 
			() => {
				return new Vector3(UnityEngine.Random.Range(-240f, 240f), UnityEngine.Random.Range(-130f, 130f));
			},
			() => {
				return 2f;
			})
		);

		V_AttackAnimated_Melee attackAnimated_Melee = new V_AttackAnimated_Melee(unitObject, unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), 15f, 15, 1.0f, 35f);
		unitObject.AddActiveLogic(new V_ObjectLogic_AttackSingleTarget(unitObject, unitObject.GetLogic<V_ITarget_Actor>(), unitTeam, unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), null, 400f, attackAnimated_Melee, unitObject.GetSuperLogic(), 50, 50));

		return unitObject;
	}




	/// <summary>
	/// Walks a dummy unit through three chained RunTo targets, each started from the previous one's
	/// callback. The walker is then stepped with random deltas between 0.004 and 0.030 until 40
	/// seconds have passed.
	/// </summary>
	private void TestDeterministicWalker() {

		V_Object wantDummy = SpawnUnit(new Vector3(-150, 0, 0), new Team(Team.Type.Good), SpriteHolder.instance.m_FriendlyMinionSpriteSheet, 27f, 10);


		wantDummy.AddActiveLogic(new V_ObjectLogic_SuperLogicRunTo(wantDummy.GetLogic<V_ObjectWalkerAnimated>(), wantDummy.GetLogic<V_AnimationSystem.V_UnitAnimation>(), wantDummy.GetSuperLogic(), 999));
		V_ObjectLogic_SuperLogicRunTo superLogicRunAwayFromEnemies = wantDummy.GetLogic<V_ObjectLogic_SuperLogicRunTo>();


		superLogicRunAwayFromEnemies.RunTo(new Vector3(300f, 0f), 10f, 30f, firstPosition => {
			superLogicRunAwayFromEnemies.RunTo(new Vector3(-200f, 0f), 10f, 30f, secondPosition => {

				Window_DebugMessages.AddMessage("1!");

				superLogicRunAwayFromEnemies.RunTo(new Vector3(150f, 0f), 10f, 30f, (thirdPosition) => {

					Window_DebugMessages.AddMessage("2!");
				}, null);
			}, null);
		}, null);

		float timer = 0f;
		int ticks = 0;
		while (timer < 40) {
			float deltaTime = UnityEngine.Random.Range(0.004f, 0.030f);
			timer += deltaTime;
			wantDummy.GetLogic<V_IObjectWalker>().Update(deltaTime);


			// Counts whole 0.01-second ticks so far; for example, a timer of 40.013 gives 4001.
			ticks = Mathf.FloorToInt(timer / 0.01f);
		}
		Window_DebugMessages.AddMessage(ticks + " " + wantDummy.GetLogic<V_IObjectWalker>().GetPosition() + "");
	}
}

/*
 * Builds a gym-tycoon test scene. Setup reads the map's Info markers, sizes the quadrant and
 * overlap systems to them, and draws a grass background. It then sets up the camera at
 * PlayerStart, initializes GymTycoonHandler, and spawns one gym-user minion and two machines
 * registered in GymTycoonHandler.machineList. Update only clears a first-call flag. The SpawnUnit
 * helpers build minion, shielder and archer units with attack logic, and their overloads that take
 * a list also add waypoint following.
 */
using System.Collections.Generic;
using UnityEngine;

public class V_GameHandlerLogic_GymTycoon : V_IGameHandlerLogic {
	
	/// <summary>
	/// Starts true so that only the first Update call sees it set.
	/// </summary>
	bool firstUpdate = true;
	Transform logicTransform;
	public V_GameHandlerLogic_GymTycoon() {
	}
	
	public void Setup() {
		// The map's "Info" child holds marker transforms whose local positions define the playable
		// rectangle; if a marker is missing, Find returns null and the .localPosition access
		// throws.
		Transform mapTeampate = V_GameHandler.SetupDefaultMap();
		Transform mapInfo = mapTeampate.Find("Info");
		Vector3 MapAreasBottomLeft = mapInfo.Find("MapAreas_Min").localPosition;
		Vector3 MapAreasTopRight = mapInfo.Find("MapAreas_Max").localPosition;

		// Both spatial systems are initialized over the same bounds taken from the MapAreas
		// markers.
		QuadrantSystem.Init(25f,MapAreasBottomLeft,MapAreasTopRight,5);
		OverlapSystem.Init(8f,MapAreasBottomLeft,MapAreasTopRight);

		// The background extends 100 units past the map bounds on every side; for example, a
		// MapAreas_Min.x of -500 gives a left edge of -600.
		V_GameHandler.instance.setupBackgroundIsometricSprites.Setup(MapAreasBottomLeft.x -100f, MapAreasBottomLeft.y-100f,MapAreasTopRight.x+100, MapAreasTopRight.y+100,global::OvermapNode.Environment.Grass);
		
		V_Object.CreateObject(global::V_Main.UpdateType.Main).AddActiveLogic(new V_ObjectLogic_Camera(Camera.main));
		// The lambda calls Find on every evaluation, so the camera follows wherever the
		// PlayerStart marker currently sits.
		V_ObjectLogic_Camera.SetGetCameraFollowPosition(()=>mapInfo.Find("PlayerStart").localPosition);
		V_ObjectLogic_Camera.SetDefaultOrthoTarget(180f);
		// Runs after the follow position and ortho target are set, so the teleport can use them.
		V_ObjectLogic_Camera.TeleportCamera();
		V_ObjectLogic_Camera.SetCameraMoveSpeedModifier(2);

		// Passes the camera's own setters as callbacks, so the manual controller drives the follow
		// position and zoom; the 180 matches the default ortho target set above.
		V_ObjectLogic_Camera_ManualMovement.Create(300,mapInfo.Find("PlayerStart").localPosition,180,70,200
			,V_ObjectLogic_Camera.SetGetCameraFollowPosition,V_ObjectLogic_Camera.SetZoom,null,null);
		
		// Needs an active A* pathfinding object in the scene, or this dereferences null.
		OverlapSystem.SetPathfindingGraph(AstarPath.active.astarData.gridGraph);
		
		
		// Initialized before the machines below are added to its machineList.
		GymTycoon.GymTycoonHandler.Init();
		
		// Good-team minion at the origin, between the two machines.
		V_Object minion = V_Object.CreateBasicUnit(new Vector3(0f,0f),Team.GetGood(),20f,10,SpriteHolder.instance.m_EnemyMinionFootball,null,UnitInfo.Minion);
		minion.AddRelatedObject(new V_IInteract_Actor_Class());
		// The gym-user logic reuses the walker and animation logic that CreateBasicUnit attached
		// to the unit.
		minion.AddActiveLogic(new V_ObjectLogic_GymUser(minion,minion.GetLogic<V_ObjectWalkerAnimated>(),minion.GetLogic<V_AnimationSystem.V_UnitAnimation>()));
		
		// Two square machines sit at x = +50 and x = -50, each made interactable as an actee and
		// added to the handler's list.
		V_Object machine = V_Object.CreateObjectPrefab(Resource_Loader.Load<GameObject>("pfSquare"),new Vector3(50f,0));
		
		machine.AddRelatedObject(new V_IInteract_Actee_Class(machine));
		GymTycoon.GymTycoonHandler.machineList.Add(machine);
		machine = V_Object.CreateObjectPrefab(Resource_Loader.Load<GameObject>("pfSquare"),new Vector3(-50f,0));
		
		machine.AddRelatedObject(new V_IInteract_Actee_Class(machine));
		GymTycoon.GymTycoonHandler.machineList.Add(machine);
	}

	public void Start() {
	}
	
	public void FirstUpdate()
	{
		
	}
	
	public void Update(float deltaTime) {
		if (firstUpdate) {
			firstUpdate = false;
			//This will be first update
		}
	}
	
	/// <summary>
	/// Only UnitInfo.Minion produces a unit, and it always gets level 0, attack speed 1 and damage
	/// 30. Any other unitInfo leaves unitObj null, so no behaviour is added. HoldPosition anchors
	/// the unit at its spawn point, and Waypoint walks it along behaviour.positionList.
	/// </summary>
	private void SpawnUnit(Vector3 spawnPosition, UnitInfo unitInfo, Team team,UnitInfo.Behaviour behaviour) {
		V_Object unitObj = null;
		if (unitInfo == UnitInfo.Minion) {
			unitObj = SpawnUnit_Minion(spawnPosition, team, 0, unitInfo.moveSpeed, unitInfo.healthAmount, 1f, 30);
		}
		if (unitObj != null) {
			switch (behaviour.mode) {
				case UnitInfo.Behaviour.Mode.HoldPosition:
					unitObj.AddActiveLogic(new V_ObjectLogic_HoldPosition(unitObj, unitObj.GetLogic<V_ObjectWalkerAnimated>(), unitObj.GetLogic<V_AnimationSystem.V_UnitAnimation>(), spawnPosition, 10f));
					break;
				case UnitInfo.Behaviour.Mode.Waypoint:
					unitObj.AddActiveLogic(new V_ObjectLogic_FollowWaypoints(unitObj, unitObj.GetLogic<V_ObjectWalkerAnimated>(), unitObj.GetLogic<V_AnimationSystem.V_UnitAnimation>(), behaviour.positionList, null));
					break;
			}
		}
	}

	
	/// <summary>
	/// Builds the base minion first, then adds waypoint following with a null pause list.
	/// </summary>
	static V_Object SpawnUnit_Minion(Vector3 spawnPosition, Team unitTeam, int level,float speed,int healthNumberAmount,float attackSpeed,int attackDamage,List<Vector3> waypointList) {
		V_Object unit = SpawnUnit_Minion(spawnPosition, unitTeam, level,speed,healthNumberAmount,attackSpeed,attackDamage);
		unit.AddActiveLogic(new V_ObjectLogic_FollowWaypoints(unit, unit.GetLogic<V_ObjectWalkerAnimated>(), unit.GetLogic<V_AnimationSystem.V_UnitAnimation>(), waypointList, null));

		return unit;
	}
	
	/// <summary>
	/// The enemy sprite sheet is the default and is replaced by the friendly one only when the team
	/// equals the good team; the melee attack is wrapped inside single-target attack logic.
	/// </summary>
	static V_Object SpawnUnit_Minion(Vector3 spawnPosition, Team unitTeam, int level,float speed,int healthNumberAmount,float attackSpeed,int attackDamage) {
		
		var spriteSheetMaterial = SpriteHolder.instance.m_EnemyMinionSpriteSheet;
		if (unitTeam == Team.GetGood()) {
			spriteSheetMaterial = SpriteHolder.instance.m_FriendlyMinionSpriteSheet;
		}
		V_Object unit = V_Object.CreateBasicUnit(spawnPosition,unitTeam,speed,healthNumberAmount,spriteSheetMaterial,null,UnitInfo.Minion);
		
		V_AttackAnimated_Melee attackMelee = new V_AttackAnimated_Melee(unit, unit.GetLogic<V_ObjectWalkerAnimated>(), unit.GetLogic<V_AnimationSystem.V_UnitAnimation>(), 15f,attackDamage,attackSpeed,35f,null,"ATTACK_HIT");
		unit.AddActiveLogic(new V_ObjectLogic_AttackSingleTarget(unit, unit.GetLogic<V_ITarget_Actor>(),unitTeam,unit.GetLogic<V_ObjectWalkerAnimated>(),unit.GetLogic<V_AnimationSystem.V_UnitAnimation>(),null,70,attackMelee,unit.GetSuperLogic(),50,90,null));
		
		return unit;
	}

	
	static V_Object SpawnUnit_Shielder(Vector3 spawnPosition, Team unitTeam, int level,float speed,int healthNumberAmount,float attackSpeed,int attackDamage,List<Vector3> waypointList) {
		V_Object unit = SpawnUnit_Shielder(spawnPosition, unitTeam, level,speed,healthNumberAmount,attackSpeed,attackDamage);
		// Adds one zero pause per waypoint so both lists have equal length; for example, 3
		// waypoints give [0, 0, 0].
		List<float> pauseTime = new List<float>();
		foreach (Vector3 way in waypointList) {
			pauseTime.Add(0);		
		}
		unit.AddActiveLogic(new V_ObjectLogic_FollowWaypoints(unit, unit.GetLogic<V_ObjectWalkerAnimated>(), unit.GetLogic<V_AnimationSystem.V_UnitAnimation>(), waypointList, pauseTime));

		return unit;
	}
	
	static V_Object SpawnUnit_Shielder(Vector3 spawnPosition, Team unitTeam, int level,float speed,int healthNumberAmount,float attackSpeed,int attackDamage) {
		var spriteSheetMaterial = SpriteHolder.instance.m_EnemyShielderSpriteSheet;
		if (unitTeam == Team.GetGood()) {
			spriteSheetMaterial = SpriteHolder.instance.m_FriendlyShielderSpriteSheet;
		}
		V_Object unit = V_Object.CreateBasicUnit(spawnPosition,unitTeam,speed,healthNumberAmount,spriteSheetMaterial,null,UnitInfo.Shielder);
		
		V_AttackAnimated_Melee attackMelee = new V_AttackAnimated_Melee(unit, unit.GetLogic<V_ObjectWalkerAnimated>(), unit.GetLogic<V_AnimationSystem.V_UnitAnimation>(), 15f,attackDamage,attackSpeed,35f,null,"ATTACK_HIT");
		unit.AddActiveLogic(new V_ObjectLogic_AttackSingleTarget(unit, unit.GetLogic<V_ITarget_Actor>(),unitTeam,unit.GetLogic<V_ObjectWalkerAnimated>(),unit.GetLogic<V_AnimationSystem.V_UnitAnimation>(),null,70,attackMelee,unit.GetSuperLogic(),50,50,null));
		// The deflect amount grows with level: level 0 gives 3 and level 2 gives 7.
		unit.AddActiveLogic(new V_ObjectLogic_ProjectileDeflect(3+level*2,V_ICooldown_NeverOver.GetInstance()));

		return unit;
	}
	
	
	static V_Object SpawnUnit_Arrow(Vector3 spawnPosition, Team unitTeam, int level,float speed,int healthNumberAmount,float attackSpeed,int attackDamage,List<Vector3> waypointList) {
		V_Object unit = SpawnUnit_Arrow(spawnPosition, unitTeam, level,speed,healthNumberAmount,attackSpeed,attackDamage);
		
		List<float> pauseTime = new List<float>();
		foreach (Vector3 way in waypointList) {
			pauseTime.Add(0);		
		}
		unit.AddActiveLogic(new V_ObjectLogic_FollowWaypoints(unit, unit.GetLogic<V_ObjectWalkerAnimated>(), unit.GetLogic<V_AnimationSystem.V_UnitAnimation>(), waypointList, pauseTime));

		return unit;
	}
	
	static V_Object SpawnUnit_Arrow(Vector3 spawnPosition, Team unitTeam, int level,float speed,int healthNumberAmount,float attackSpeed,int attackDamage) {
		var spriteSheetMaterial = SpriteHolder.instance.m_EnemyArrowSpriteSheet;
		if (unitTeam == Team.GetGood()) {
			spriteSheetMaterial = SpriteHolder.instance.m_FriendlyArrowSpriteSheet;
		}
		V_Object unit = V_Object.CreateBasicUnit(spawnPosition,unitTeam,speed,healthNumberAmount,spriteSheetMaterial,null,UnitInfo.Arrow);

		// The default label falls through to case 0, so any level other than 1 or 2 (such as -1 or
		// 5) gets level-0 archer settings. Levels 1 and 2 raise the third argument to 125 or 130
		// and turn on both flags, with 0.5 or 0.75 as their values.
		switch (level) {
			default:
			case 0:
				unit.AddPresetLogic_Attack_Archer(160f,attackSpeed,120,attackDamage,200f, false, 1f, 180f, false, 0f,50,null,UnitAnimTypeEnum.ArrowAttack);
				break;
			case 1:
				unit.AddPresetLogic_Attack_Archer(160f,attackSpeed,125,attackDamage,200f, true, 0.5f, 180f, true, 0.5f,50,null,UnitAnimTypeEnum.ArrowAttack);
				break;
			case 2:
				unit.AddPresetLogic_Attack_Archer(160f,attackSpeed,130,attackDamage,200f, true, 0.75f, 180f, true, 0.75f,50,null,UnitAnimTypeEnum.ArrowAttack);
				break;
		}

		return unit;
	}

	class UnitAnimTypeEnum {
		/// <summary>
		/// Looks up the animation type by the name "ArrowAttack" once, when the property's
		/// initializer runs, and returns the cached value after that.
		/// </summary>
		public static V_AnimationSystem.UnitAnimType ArrowAttack { get; } = V_AnimationSystem.UnitAnimType.GetUnitAnimType(nameof(ArrowAttack));
	}
}

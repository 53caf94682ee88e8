/*
 * Builds, runs and saves one placed arena building. The static Create factory builds a grid
 * pathfinding, a building manager, desire and risk maps, the Arena logic, its visuals and a queue
 * manager in dependency order, then passes them to the private constructor, which registers the
 * result with Park.buildingsHandler. Build-mode methods snap world positions to quadrant cells and
 * add each object to both the Arena logic and the building manager, then recompute the cached
 * arena attributes; the manager's add, load and remove events also trigger that recompute and
 * raise OnArenaAttributesChanged. Removal dispatches on the building object's runtime type. Saving
 * packs every subsystem's own save string into one JSON struct, and loading rebuilds through
 * Create, restores the subsystems in a fixed order and reopens to guests last.
 */
using CodeMonkey;
using CodeMonkey.Utils;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace BattleRoyaleTycoon {
    /*
     * Arena
     * */
    public partial class Arena :  IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic, IQueueBuildingManager_Building {

        // *** Class Visual (World) ***
        public partial class BuildingComplete : BaseBuildingComplete {

            /// <summary>
            /// Pathfinding weight for avoided cells; Create and RemoveBuilding use half of it, 30 /
            /// 2 = 15 with integer division, as the baseline weight of free arena cells.
            /// </summary>
            public const int PATHFINDING_DESIRE_WEIGHT_AVOID = 30;


            /// <summary>
            /// Owns the quadrant grid of walls, slots and markers; the constructor links it back to
            /// this building through SetArenaBuildingComplete.
            /// </summary>
            private Arena.ArenaBuildingManager buildingManager;
            private Arena.VisualHandler visualHandler;
            private ArenaRiskMap arenaRiskMap;
            private ArenaDesireMap arenaDesireMap;
            /// <summary>
            /// Fixed at creation and saved as arenaType; HasArenaOfTypeAndSize and GetArenaSize
            /// read it.
            /// </summary>
            public Arena.GameMode.Type arenaGameModeType;
            public Arena arena;
            /// <summary>
            /// Cached result of CalculateArenaAttributes, replaced on every recompute; the
            /// constructor reads attr_size from it to size the arena.
            /// </summary>
            private Arena.ArenaAttributes arenaAttributes;

            /// <summary>
            /// All fields are assigned before Setup and CalculateArenaAttributes run, because the
            /// attribute calculation reads buildingManager and arena.
            /// </summary>
            private BuildingComplete(V_IPathfinding pathfinding, Arena.ArenaBuildingManager buildingManager, QueueBuildingManager queueBuildingManager, Arena.VisualHandler visualHandler, Arena arena, Arena.GameMode.Type arenaGameModeType, Arena.ArenaRiskMap arenaRiskMap, Arena.ArenaDesireMap arenaDesireMap, BuildingWeaponType buildingWeaponType, DataLog dataLog) {
                this.buildingManager = buildingManager;
                this.visualHandler = visualHandler;
                this.arena = arena;
                this.arenaGameModeType = arenaGameModeType;
                this.arenaRiskMap = arenaRiskMap;
                this.arenaDesireMap = arenaDesireMap;
                buildingManager.SetArenaBuildingComplete(this);

                // The arena object is passed in several roles, since Arena implements the guest,
                // worker and entrance interfaces the base class needs.
                Setup(Park.BuildingsHandler.BuildingType.Arena, pathfinding, buildingManager, visualHandler, 
                    queueBuildingManager, arena, arena, buildingWeaponType, dataLog, arena);

                // Every add, load and remove on the manager refreshes the cached attributes, so
                // inputs such as average wall distance follow the current layout.
                buildingManager.OnBuildingAdded += (object sender, EventArgs e) => { 
                    CalculateArenaAttributes();
                };
                buildingManager.OnLoad += (object sender, EventArgs e) => { 
                    CalculateArenaAttributes();
                };
                buildingManager.OnBuildingRemoved += (object sender, EventArgs e) => { 
                    CalculateArenaAttributes();
                };


                // Runs once before any event fires, so arenaAttributes is filled before
                // SetArenaSize reads attr_size on the next line.
                CalculateArenaAttributes();

                arena.SetArenaSize(arenaAttributes.attr_size);

                // Register Arena
                Park.buildingsHandler.AddBuilding(Park.BuildingsHandler.BuildingType.Arena, this);
            }

            /// <summary>
            /// Converter for GetBuildingCompleteList; the `as` cast yields null rather than
            /// throwing for a base building of another class.
            /// </summary>
            private static Arena.BuildingComplete ConvertBaseToSpecific(BaseBuildingComplete baseBuildingComplete) {
                return baseBuildingComplete as Arena.BuildingComplete;
            }

            /// <summary>
            /// Linear scan over every registered arena: returns true on the first one whose game
            /// mode and current size both match, and false for an empty list.
            /// </summary>
            public static bool HasArenaOfTypeAndSize(GameMode.Type gameModeType, ArenaSize arenaSize) {
                List<Arena.BuildingComplete> list = Park.buildingsHandler.
                    GetBuildingCompleteList<Arena.BuildingComplete>(Park.BuildingsHandler.BuildingType.Arena, ConvertBaseToSpecific);
                foreach (Arena.BuildingComplete build in list) {
                    if (build.GetArenaGameModeType() == gameModeType && build.GetArenaSize() == arenaSize) {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Only buildings whose queue currently accepts a guest are considered; a null result
            /// from the handler stays null after the `as` cast.
            /// </summary>
            public static Arena.BuildingComplete GetClosestOpenForGuests(Vector3 position) {
                return Park.buildingsHandler.GetClosestOpenForGuests(Park.BuildingsHandler.BuildingType.Arena, position, (BaseBuildingComplete baseBuildingComplete) => {
                    return baseBuildingComplete.CanGuestEnterQueue();
                }) as Arena.BuildingComplete;
            }

            /// <summary>
            /// Each registered arena is turned into its own JSON string through Save_Static, and
            /// the list is packed into one string.
            /// </summary>
            public static string SaveAllBuildings() {
                List<Arena.BuildingComplete> list = Park.buildingsHandler.
                    GetBuildingCompleteList<Arena.BuildingComplete>(Park.BuildingsHandler.BuildingType.Arena, ConvertBaseToSpecific);

                string saveString = MyUtils.Save_List_Json(list, Save_Static);
                return saveString;
            }

            /// <summary>
            /// Each entry is rebuilt by Load_Static, which goes through Create and so registers the
            /// new arena with Park.buildingsHandler as it is built.
            /// </summary>
            public static void LoadAllBuildings(string saveString) {
                List<Arena.BuildingComplete> savedList = MyUtils.Load_List_Json<Arena.BuildingComplete>(saveString, Load_Static);
            }

            // Factory Methods
            public static Arena.BuildingComplete Create(Vector3 lowerLeftPosition, Vector3 upperRightPosition, GameMode.Type arenaGameModeType) {
                // Calculate Size and Cost
                V_IPathfinding pathfinding = BaseBuildingComplete.CreateGridPathfinding(5f, lowerLeftPosition, upperRightPosition, true, false);
                // Every cell starts at weight 15; RemoveBuilding resets a cell to the same value
                // when a wall is removed.
                pathfinding.SetAllWeight(PATHFINDING_DESIRE_WEIGHT_AVOID/2);
                // Built with the same cell size 5 and corners as the pathfinding grid, so both
                // grids share size and bounds.
                Arena.ArenaBuildingManager buildingManager = new Arena.ArenaBuildingManager(pathfinding, 5f, lowerLeftPosition, upperRightPosition);
                // Size comes from the game mode and the quadrant grid's dimensions, and the base
                // entry cost on the next line is looked up from that size.
                Arena.ArenaSize arenaSize = Arena.GetArenaSize(arenaGameModeType, buildingManager.GetBaseBuildingQuadrantSystem());
                GoldCost goldCost = new GoldCost(Arena.GetArenaBaseGoldCostAmount(arenaSize));
                // Create DesireMapQuadrantSystem
                Arena.ArenaDesireMap arenaDesireMap = new Arena.ArenaDesireMap(pathfinding as GridPathfindingSystem.GridPathfinding, buildingManager);
                // Create Structures
                BuildingWeaponType buildingWeaponType = new BuildingWeaponType();
                DataLog dataLog = new DataLog();
                // The Arena needs the desire map, gold cost, weapon types and data log, so those
                // are built first; the visuals and the queue manager take the Arena, so they
                // follow it.
                Arena arena = new Arena(pathfinding, buildingManager.GetBuildingQuadrantSystem(), buildingManager, arenaGameModeType, arenaDesireMap, goldCost, buildingWeaponType, dataLog);
                Arena.VisualHandler visualHandler = new Arena.VisualHandler(buildingManager, buildingManager.GetBuildingQuadrantSystem(), arena);
                QueueBuildingManager queueBuildingManager = new QueueBuildingManager(null, arena);
                Arena.ArenaRiskMap arenaRiskMap = new Arena.ArenaRiskMap(pathfinding as GridPathfindingSystem.GridPathfinding, buildingManager);

                // The constructor registers the new arena, so every call to Create adds one
                // building to Park.buildingsHandler.
                return new Arena.BuildingComplete(pathfinding, buildingManager, queueBuildingManager, visualHandler, arena, arenaGameModeType, arenaRiskMap, arenaDesireMap, buildingWeaponType, dataLog);
            }

            /// <summary>
            /// Raised at the end of each CalculateArenaAttributes call.
            /// </summary>
            public event EventHandler OnArenaAttributesChanged;

            /// <summary>
            /// Places a debug "+" button left of and above the lower-left corner; clicking it opens
            /// the build window for this arena.
            /// </summary>
            private void CreateShowWindowBtn() {
                CMDebug.Button(null, buildingManager.GetBuildingQuadrantSystem().GetLowerLeftPosition() + new Vector3(-5f, 15f), "+", () => {
                    BattleRoyaleTycoon.BRT_Window_BuildArena.Show_Static(this);
                }, sortingOrder: 30);
            }


            // *** IReceiveGuests ***
            public override int GetWorkerCount() {
                return arena.workerTupleList.Count;
            }

            public override int GetGuestCountInside() {
                return arena.guestTupleList.Count;
            }

            public override GoldCost GetGoldCost() {
                return arena.goldCost;
            }

            /// <summary>
            /// All six conditions must hold: entrance, exit, at least GetPlayerCountMax spawn
            /// positions, every game-mode object placed, at least that many item slots, and at
            /// least one worker. For example, a maximum of 8 players with 6 spawn positions gives
            /// false.
            /// </summary>
            public override bool AreBuildingRequirementsFulfilled() {
                return HasEntrance() && HasExit() && arena.GetArenaSpawnPositions().GetSpawnPositionList().Count >= arena.gameMode.GetPlayerCountMax()
                    && arena.gameMode.HasAllObjectsPlaced(buildingManager) 
                    && arena.itemsHandler.GetSlotAmount() >= arena.gameMode.GetPlayerCountMax()
                    && GetWorkerCount() > 0;
            }

            /// <summary>
            /// Runs the same checks as AreBuildingRequirementsFulfilled in the same order and adds
            /// one localized line per failure, so both methods must change together. Counts show
            /// the shortfall, e.g. a maximum of 8 players and 6 spawn positions adds "x2"; the
            /// result is empty when every requirement is met.
            /// </summary>
            public override string GetMissingRequirementsString() {
                string str = string.Empty;
                if (!HasEntrance()) {
                    str += BRT_Localization.GetString(BRT_Localization.Key.Entrance) + "\n";
                }
                if (!HasExit()) {
                    str += BRT_Localization.GetString(BRT_Localization.Key.Exit) + "\n";
                }
                if (arena.GetArenaSpawnPositions().GetSpawnPositionList().Count < arena.gameMode.GetPlayerCountMax()) {
                    str += BRT_Localization.GetString(BRT_Localization.Key.SpawnPositions) + " x" + (arena.gameMode.GetPlayerCountMax() - arena.GetArenaSpawnPositions().GetSpawnPositionList().Count) + "\n";
                }
                if (!arena.gameMode.HasAllObjectsPlaced(buildingManager)) {
                    str += BRT_Localization.GetString(BRT_Localization.Key.GameModeObjects) + "\n";
                }
                if (arena.itemsHandler.GetSlotAmount() < arena.gameMode.GetPlayerCountMax()) {
                    str += BRT_Localization.GetString(BRT_Localization.Key.ItemSlots) + " x" + (arena.gameMode.GetPlayerCountMax() - arena.itemsHandler.GetSlotAmount()) + "\n";
                }
                if (GetWorkerCount() <= 0) {
                    str += BRT_Localization.GetString(BRT_Localization.Key.Worker) + "\n";
                }
                return str;
            }

            /// <summary>
            /// Tears down in order: waiting queue, build window, visuals, decorations if present,
            /// workers, items (dropped), the time-tick subscription, and finally the registration
            /// with the buildings handler.
            /// </summary>
            public override void Demolish() {
                Park.waitingQueueManager.DestroyWaitingQueue(GetWaitingQueue());
                BattleRoyaleTycoon.BRT_Window_BuildArena.Hide_Static(this);
                visualHandler.Demolish();
                if (arena.decorationsHandler != null) {
                    arena.decorationsHandler.DestroySelf();
                }
                arena.RemoveAllWorkers();
                arena.itemsHandler.DestroySelfAndDropAllItems();
                // Without this unsubscription the static tick event would keep calling the
                // demolished arena's handler.
                TimeTickSystem.OnTimeTick -= arena.TimeTickSystem_OnTimeTick;
                Park.buildingsHandler.RemoveBuilding(Park.BuildingsHandler.BuildingType.Arena, this);
            }

            /// <summary>
            /// Chooses a branch by the object's runtime type. Each branch removes the arena-side
            /// data where there is any, then frees the grid cell. Item slots are removed only when
            /// empty, and spawn-with-item markers only while the arena is closed; otherwise a
            /// warning shows and nothing is removed.
            /// </summary>
            protected override void RemoveBuilding(Park.BuildingObject buildingObject) {
                MyUtils.PosXY_Int pos = buildingObject.GetQuadrantPosition();

                if (buildingObject is ArenaWallHighBuildingObject || buildingObject is ArenaWallChestBuildingObject) {
                    // Building is a wallHigh
                    buildingManager.RemoveBuilding(pos);
                    // Restores the cell to the baseline weight 15 set in Create once the wall is
                    // gone.
                    pathfinding.SetWeight(pos.x, pos.y, PATHFINDING_DESIRE_WEIGHT_AVOID / 2);
                } else if (buildingObject is ItemSlotBuildingObject) {
                    // Finds the slot whose position lies within 1 unit of the snapped world
                    // position of the object's cell.
                    Slot slot = arena.itemsHandler.itemSlotContainer.GetSlotNear(baseBuildingManager.GetBuildingWorldPositionSnapToQuadrant(buildingObject.GetQuadrantPosition()), 1f);
                    if (slot == null) {
                        Debug.LogError("Couldnt find matching slot!");
                    }
                    // The && short-circuits, so TryRemoveSlot runs only for an empty slot; if it
                    // returns false the grid object stays and the warning shows.
                    if (slot.IsEmpty() && arena.itemsHandler.TryRemoveSlot(slot)) {
                        // Empty, can remove
                        baseBuildingManager.RemoveBuilding(buildingObject.GetQuadrantPosition());
                    } else {
                        // Not empty, cant remove
                        Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.ItemSlotIsNotEmpty), 2f, false);
                    }
                } else if (buildingObject is SpawnPositionWithItemBuildingObject) {
                    if (GetOpenState() == OpenState.Closed) {
                        SpawnPositionWithItemBuildingObject spawnPositionWithItemBuildingObject = buildingObject as SpawnPositionWithItemBuildingObject;
                        buildingManager.RemoveBuilding(buildingObject.GetQuadrantPosition());
                    } else {
                        Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.BuildingMustBeClosed), 2f, false);
                    }
                } else if (buildingObject is ArenaPlacedItemBuildingObject) {
                    // The placed item is dropped from the Arena first and then from the grid; the
                    // environment branch below follows the same order.
                    ArenaPlacedItem arenaPlacedItem = ((ArenaPlacedItemBuildingObject)buildingObject).GetArenaPlacedItem();
                    arena.RemoveArenaPlacedItem(arenaPlacedItem);
                    buildingManager.RemoveBuilding(buildingObject.GetQuadrantPosition());
                } else if (buildingObject is EnvironmentBuildingObject) {
                    EnvironmentObject environmentObject = ((EnvironmentBuildingObject)buildingObject).GetEnvironmentObject();
                    arena.RemoveEnvironmentObject(environmentObject);
                    buildingManager.RemoveBuilding(buildingObject.GetQuadrantPosition());
                } else {
                    Debug.LogError("Unknown Building Object: " + buildingObject);
                }
            }

            /// <summary>
            /// Arena items are held by arena.itemsHandler, so no simple item slot container is
            /// returned here.
            /// </summary>
            protected override SimpleItemSlotContainer GetSimpleItemSlotContainer() {
                return null;
            }
            
            /// <summary>
            /// Changes the entry cost in steps of 100 on arena.goldCost, the same object that
            /// GetGoldCost returns and that Save stores as entryGoldCost.
            /// </summary>
            public void IncreaseCost() {
                arena.goldCost.amount += 100;
            }

            public void DecreaseCost() {
                arena.goldCost.amount -= 100;
            }

            public override bool IsArena() {
                return true;
            }

            public Arena.GameMode.Type GetArenaGameModeType() {
                return arenaGameModeType;
            }

            /// <summary>
            /// Recomputed on every call from the current grid width and height, not cached.
            /// </summary>
            public ArenaSize GetArenaSize() {
                return Arena.GetArenaSize(GetArenaGameModeType(), new MyUtils.PosXY_Int(baseBuildingManager.GetWidth(), baseBuildingManager.GetHeight()));
            }

            /// <summary>
            /// Classified from the grid dimensions, average wall distance, average line-of-sight
            /// score and game mode, all read fresh on each call.
            /// </summary>
            public ArenaLayout GetArenaLayout() {
                return Arena.GetArenaLayout(buildingManager.GetBuildingQuadrantSystem().GetWidth(), buildingManager.GetBuildingQuadrantSystem().GetHeight(),
                    buildingManager.GetAvgDistanceToWall(), buildingManager.GetAvgLineOfSightScore(), 
                    GetArenaGameModeType());
            }

            public int GetArenaBaseGoldCostAmount() {
                return Arena.GetArenaBaseGoldCostAmount(GetArenaSize());
            }

            /// <summary>
            /// Collects the grid dimensions, wall distance, line of sight, spawn count, item spawn
            /// count and mode type, replaces the cache, and then notifies listeners.
            /// </summary>
            private void CalculateArenaAttributes() {
                arenaAttributes = ArenaAttributes.CalculateArenaAttributes(buildingManager.GetBuildingQuadrantSystem().GetWidth(), buildingManager.GetBuildingQuadrantSystem().GetHeight(),
                    buildingManager.GetAvgDistanceToWall(), buildingManager.GetAvgLineOfSightScore(),
                    arena.GetArenaSpawnPositions().GetSpawnPositionListCount(), arena.itemsHandler.GetItemSpawnPositionCount(), arena.gameMode.type);
                // The null check lets the method run when nothing has subscribed.
                if (OnArenaAttributesChanged != null) OnArenaAttributesChanged(this, EventArgs.Empty);
            }

            public ArenaAttributes GetArenaAttributes() {
                return arenaAttributes;
            }

            public Arena.ArenaRating GetArenaRating() {
                return arena.arenaRating;
            }

            // *** Build Mode ***
            public void TryAddSpawnPosition(Vector3 worldPosition, ArenaTeam team) {
                // The occupancy check comes first, so an occupied cell reports PositionOccupied
                // even when the spawn limit is also reached. For example, with a maximum of 4
                // players and 4 spawns on a free cell, the maximum-count popup shows.
                if (buildingManager.IsValidAndEmptyWithSize(worldPosition, new MyUtils.PosXY_Int(1, 1))) {
                    // There is space to build
                    if (arena.GetArenaSpawnPositions().GetSpawnPositionListCount() < arena.gameMode.GetPlayerCountMax()) {
                        AddSpawnPosition(worldPosition, team);
                    } else {
                        // Reached maximum amount of spawn positions
                        CMDebug.TextPopupMouse(BRT_Localization.GetString(BRT_Localization.Key.MaximumPlayerCountReached));
                    }
                } else {
                    // Not available
                    CMDebug.TextPopupMouse(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                }
            }

            /// <summary>
            /// Converting to a quadrant and back snaps any point inside a cell to that cell's world
            /// position, so the stored spawn position matches the grid object's cell.
            /// </summary>
            public void AddSpawnPosition(Vector3 worldPosition, ArenaTeam team) {
                MyUtils.PosXY_Int quadrantPosition = buildingManager.GetBuildingQuadrantSystem().GetQuadrantPositionFromWorld(worldPosition);
                worldPosition = buildingManager.GetBuildingQuadrantSystem().GetWorldPositionFromQuadrant(quadrantPosition);

                ArenaSpawnPositions.SpawnPosition spawnPosition = arena.GetArenaSpawnPositions().AddSpawnPosition(worldPosition, team);
                SpawnPositionBuildingObject spawnPositionBuildingObject = buildingManager.AddSpawnPositionBuildingObject(quadrantPosition, spawnPosition);
                
                // Recalculate Arena Size
                CalculateArenaAttributes();
            }

            /// <summary>
            /// Item spawns have no count limit; only the 1x1 cell must be valid and empty.
            /// </summary>
            public void TryAddItemSpawnPosition(Vector3 worldPosition, V_Item.Type itemType) {
                if (buildingManager.IsValidAndEmptyWithSize(worldPosition, new MyUtils.PosXY_Int(1, 1))) {
                    // There is space to build
                    AddItemSpawnPosition(worldPosition, itemType);
                } else {
                    // Not valid
                    CMDebug.TextPopupMouse(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                }
            }

            /// <summary>
            /// Unlike TryAddSpawnPosition, the limit is decided by the game mode's
            /// CanAddPlayerSpawn, which also receives the team.
            /// </summary>
            public void TryAddSpawnWithItemPosition(Vector3 worldPosition, ArenaTeam team, V_Item.Type itemType) {
                if (buildingManager.IsValidAndEmptyWithSize(worldPosition, new MyUtils.PosXY_Int(1, 1))) {
                    // There is space to build
                    if (arena.gameMode.CanAddPlayerSpawn(team, arena.GetArenaSpawnPositions())) {
                        AddSpawnWithItemPosition(worldPosition, team, itemType);
                    } else {
                        // Reached maximum amount of spawn positions
                        CMDebug.TextPopupMouse(BRT_Localization.GetString(BRT_Localization.Key.MaximumPlayerCountReached));
                    }
                } else {
                    // Not available
                    CMDebug.TextPopupMouse(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                }
            }

            /// <summary>
            /// Adds a player spawn and an item spawn at the same snapped position and links both to
            /// one grid object; RemoveBuilding removes that kind of object only while the arena is
            /// closed.
            /// </summary>
            public void AddSpawnWithItemPosition(Vector3 worldPosition, ArenaTeam team, V_Item.Type itemType) {
                MyUtils.PosXY_Int quadrantPosition = buildingManager.GetBuildingQuadrantSystem().GetQuadrantPositionFromWorld(worldPosition);
                worldPosition = buildingManager.GetBuildingQuadrantSystem().GetWorldPositionFromQuadrant(quadrantPosition);

                ArenaSpawnPositions.SpawnPosition spawnPosition = arena.GetArenaSpawnPositions().AddSpawnPosition(worldPosition, team);
                ItemsHandler.ItemSpawnPosition itemSpawnPosition = arena.AddItemSpawnPosition(worldPosition, itemType);
                SpawnPositionWithItemBuildingObject spawnPositionWithItemBuildingObject = buildingManager.AddSpawnPositionWithItemBuildingObject(quadrantPosition, spawnPosition, itemSpawnPosition);

                // Recalculate Arena Size
                CalculateArenaAttributes();
            }

            public void AddItemSpawnPosition(Vector3 worldPosition, V_Item.Type itemType) {
                MyUtils.PosXY_Int quadrantPosition = buildingManager.GetBuildingQuadrantSystem().GetQuadrantPositionFromWorld(worldPosition);
                worldPosition = buildingManager.GetBuildingQuadrantSystem().GetWorldPositionFromQuadrant(quadrantPosition);

                ItemsHandler.ItemSpawnPosition itemSpawnPosition = arena.AddItemSpawnPosition(worldPosition, itemType);
                ItemSpawnPositionBuildingObject itemSpawnPositionBuildingObject = buildingManager.AddItemSpawnPositionBuildingObject(quadrantPosition, itemSpawnPosition);

                // Recalculate Arena Size
                CalculateArenaAttributes();
            }

            /// <summary>
            /// Casts the game mode to CaptureTheFlag, which throws InvalidCastException for any
            /// other mode. At most one flag marker is kept, because any existing one is removed
            /// before the new one is added.
            /// </summary>
            public void SetFlagPosition(MyUtils.PosXY_Int posXY) {
                ((GameMode.CaptureTheFlag)arena.gameMode).SetFlagPosition(buildingManager.GetBuildingQuadrantSystem().GetWorldPositionFromQuadrant(posXY));

                // Remove Existing
                Park.BuildingObject buildingObject = buildingManager.GetBuildingObject<Arena.FlagPositionBuildingObject>();
                if (buildingObject != null) {
                    buildingManager.RemoveBuildingObject(buildingObject);
                }
                // Building Object
                FlagPositionBuildingObject flagPositionBuildingObject = buildingManager.AddFlagPositionBuildingObject(posXY);
            }

            /// <summary>
            /// Replaces only the base marker of the given team: every base object of that team is
            /// removed and one new object is added, while other teams' bases stay.
            /// </summary>
            public void SetBasePosition(MyUtils.PosXY_Int posXY, ArenaTeam arenaTeam) {
                ((GameMode.CaptureTheFlag)arena.gameMode).SetTeamBasePosition(arenaTeam, buildingManager.GetBuildingQuadrantSystem().GetWorldPositionFromQuadrant(posXY));

                // Remove Existing
                List<Park.BuildingObject> list = buildingManager.GetBuildingObjectListOfType<Arena.BasePositionBuildingObject>();
                for (int i = 0; i < list.Count; i++) {
                    if (((BasePositionBuildingObject)list[i]).GetArenaTeam() == arenaTeam) {
                        buildingManager.RemoveBuildingObject(list[i]);
                    }
                }
                // Building Object
                BasePositionBuildingObject basePositionBuildingObject = buildingManager.AddBasePositionBuildingObject(posXY, arenaTeam);
            }

            /// <summary>
            /// Occupancy is checked by world position here; when the cell is taken, nothing happens
            /// and no message is shown.
            /// </summary>
            public void TryAddArenaPlacedItem(Vector3 worldPosition, ArenaPlacedItem.Type arenaPlacedItemType) {
                MyUtils.PosXY_Int quadrantPosition = buildingManager.GetBuildingQuadrantSystem().GetQuadrantPositionFromWorld(worldPosition);
                if (!buildingManager.HasBuildingAt(worldPosition)) {
                    // There is space to build
                    AddArenaPlacedItem(worldPosition, arenaPlacedItemType);
                }
            }

            /// <summary>
            /// The Arena creates the item first, because the grid object is built with it; the item
            /// is also set on the object afterwards.
            /// </summary>
            private void AddArenaPlacedItem(Vector3 worldPosition, ArenaPlacedItem.Type arenaPlacedItemType) {
                MyUtils.PosXY_Int quadrantPosition = buildingManager.GetBuildingQuadrantSystem().GetQuadrantPositionFromWorld(worldPosition);
                worldPosition = buildingManager.GetBuildingQuadrantSystem().GetWorldPositionFromQuadrant(quadrantPosition);

                ArenaPlacedItem arenaPlacedItem = arena.AddArenaPlacedItem(quadrantPosition, arenaPlacedItemType);
                ArenaPlacedItemBuildingObject placedItemBuildingObject = buildingManager.AddArenaPlacedItemBuildingObject(quadrantPosition, arenaPlacedItem);
                placedItemBuildingObject.SetArenaPlacedItem(arenaPlacedItem);
            }

            /// <summary>
            /// Checks occupancy by quadrant cell and passes that cell on without snapping to a
            /// world position.
            /// </summary>
            public void TryAddEnvironmentObject(Vector3 worldPosition, EnvironmentObject.Type environmentObjectType) {
                MyUtils.PosXY_Int quadrantPosition = buildingManager.GetBuildingQuadrantSystem().GetQuadrantPositionFromWorld(worldPosition);
                if (!buildingManager.HasBuildingAt(quadrantPosition)) {
                    // There is space to build
                    AddEnvironmentObject(quadrantPosition, environmentObjectType);
                }
            }

            /// <summary>
            /// The Arena creates the environment object before the grid object is linked to it, so
            /// RemoveBuilding can later pass it back to RemoveEnvironmentObject.
            /// </summary>
            private void AddEnvironmentObject(MyUtils.PosXY_Int posXY, EnvironmentObject.Type environmentObjectType) {
                EnvironmentObject environmentObject = arena.AddEnvironmentObject(posXY, environmentObjectType); // Visual
                EnvironmentBuildingObject environmentBuildingObject = buildingManager.AddEnvironmentBuildingObject(posXY, environmentObjectType);
                environmentBuildingObject.SetEnvironmentObject(environmentObject);
            }

            /// <summary>
            /// The cell must be free and its row above 1, so rows 0 and 1 are refused; e.g.
            /// quadrant y = 2 is allowed. Gold is spent only after both checks pass, and the slot
            /// is added only when the spend succeeds; otherwise a warning shows the cost.
            /// </summary>
            public void TryAddItemSlot(Vector3 worldPosition) {
                MyUtils.PosXY_Int quadrantPosition = buildingManager.GetBuildingQuadrantSystem().GetQuadrantPositionFromWorld(worldPosition);
                if (!buildingManager.HasBuildingAt(worldPosition) && quadrantPosition.y > 1) {
                    // There is space to build
                    if (Bank.TrySpendGoldCost(GetBuyItemSlotCost())) {
                        AddItemSlot(worldPosition);
                    } else {
                        Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.CannotAfford, GetBuyItemSlotCost().ToString()), 2f, false);
                    }
                }
            }

            /// <summary>
            /// Snaps to the cell's world position so the slot and its grid object share the same
            /// cell.
            /// </summary>
            private void AddItemSlot(Vector3 worldPosition) {
                MyUtils.PosXY_Int quadrantPosition = buildingManager.GetBuildingQuadrantSystem().GetQuadrantPositionFromWorld(worldPosition);
                worldPosition = buildingManager.GetBuildingQuadrantSystem().GetWorldPositionFromQuadrant(quadrantPosition);

                Slot slot = arena.AddSlot(worldPosition);
                ItemSlotBuildingObject itemSlotBuilding = buildingManager.AddItemSlotBuilding(quadrantPosition, slot);
            }

            public bool CanAddBuilding(ArenaBuilding.Type buildingType, Vector3 worldPosition) {
                return buildingManager.CanAddBuilding(buildingType, worldPosition);
            }
            /// <summary>
            /// Overload that checks placement for a WallHigh piece.
            /// </summary>
            public bool CanAddBuilding(Vector3 worldPosition) {
                return buildingManager.CanAddBuilding(ArenaBuilding.Type.WallHigh, worldPosition);
            }

            public void TryAddBuilding(ArenaBuilding.Type buildingType, Vector3 worldPosition) {
                if (CanAddBuilding(buildingType, worldPosition)) {
                    // Can build
                    AddBuilding(buildingType, worldPosition);
                }
            }

            /// <summary>
            /// Adds without a placement check; TryAddBuilding checks CanAddBuilding first.
            /// </summary>
            public void AddBuilding(ArenaBuilding.Type buildingType, Vector3 worldPosition) {
                buildingManager.AddBuilding(buildingType, worldPosition);
            }

            public void AddBuildingArenaWallHigh(Vector3 worldPosition) {
                // Add WallHigh
                buildingManager.AddBuilding(ArenaBuilding.Type.WallHigh, worldPosition);
            }

            public void AddBuildingArenaWallChest(Vector3 worldPosition) {
                // Add WallChest
                buildingManager.AddBuilding(ArenaBuilding.Type.WallChest, worldPosition);
            }

            /// <summary>
            /// Static footprint of a WallHigh piece for the given direction, available before any
            /// arena exists.
            /// </summary>
            public static int[,] GetBuildingGridInfo_WallHigh(Park.BuildingObject.Dir buildingDir) {
                return ArenaWallHighBuildingObject.GetGridInfo_Static(buildingDir);
            }

            /// <summary>
            /// The desire and risk setters below pass the world position straight to the matching
            /// map, which resolves the cell.
            /// </summary>
            public void SetDesireNone(Vector3 worldPosition) {
                arenaDesireMap.SetDesireNone(worldPosition);
            }

            public void SetDesireArea(Vector3 worldPosition) {
                arenaDesireMap.SetDesire(worldPosition);
            }

            public void SetAvoidArea(Vector3 worldPosition) {
                arenaDesireMap.SetAvoid(worldPosition);
            }

            public void SetRiskNone(Vector3 worldPosition) {
                arenaRiskMap.SetRiskNone(worldPosition);
            }

            public void SetRiskLow(Vector3 worldPosition) {
                arenaRiskMap.SetRiskLow(worldPosition);
            }

            public void SetRiskMed(Vector3 worldPosition) {
                arenaRiskMap.SetRiskMed(worldPosition);
            }

            public void SetRiskHigh(Vector3 worldPosition) {
                arenaRiskMap.SetRiskHigh(worldPosition);
            }

            public void ShowRiskGrid() {
                arenaRiskMap.ShowVisual();
            }

            public void HideRiskGrid() {
                arenaRiskMap.HideVisual();
            }

            public void ShowDesireMapVisual() {
                arenaDesireMap.ShowVisual();
            }

            public void HideDesireMapVisual() {
                arenaDesireMap.HideVisual();
            }

            /// <summary>
            /// The map-usage grid belongs to the Arena itself, unlike the desire and risk maps held
            /// by this building.
            /// </summary>
            public void ShowMapUsageVisual() {
                arena.mapUsageQuadrantSystem.ShowVisual();
            }

            public void HideMapUsageVisual() {
                arena.mapUsageQuadrantSystem.HideVisual();
            }

            // *** Save / Load ***
            private SaveObject GetSaveObject() {
                // Stores the corners and mode type that Create needs, plus each subsystem's own
                // save string, so Load_Static can rebuild the arena and then restore those
                // subsystems.
                return new SaveObject {
                    lowerLeftPosition = buildingManager.GetLowerLeftPosition(),
                    upperRightPosition = buildingManager.GetUpperRightPosition(),
                    buildingManagerSave = buildingManager.Save(),
                    queueBuildingManagerSave = queueBuildingManager.Save(),
                    arenaType = arenaGameModeType,
                    arenaSave = arena.Save(),
                    workerCount = arena.GetWorkerAmount(),
                    isOpenForGuests = IsOpenForGuests(),
                    buildingWeaponTypeSave = buildingWeaponType.Save(),
                    dataLogSave = dataLog.Save(),
                    entryGoldCost = arena.goldCost // Entry Cost
                };
            }

            /// <summary>
            /// JsonUtility serializes the public fields of a type marked Serializable, so each
            /// field below is one JSON entry.
            /// </summary>
            [System.Serializable]
            private struct SaveObject {
                public Vector3 lowerLeftPosition;
                public Vector3 upperRightPosition;
                public string buildingManagerSave;
                public string queueBuildingManagerSave;
                public string arenaSave;
                public Arena.GameMode.Type arenaType;
                public int workerCount;
                public bool isOpenForGuests;
                public string buildingWeaponTypeSave;
                public string dataLogSave;
                /// <summary>
                /// Restored by Load_Static only when present with an amount above 0.
                /// </summary>
                public GoldCost entryGoldCost;
            }

            /// <summary>
            /// Static adapter with the signature MyUtils.Save_List_Json expects.
            /// </summary>
            public static string Save_Static(Arena.BuildingComplete buildingComplete) {
                return buildingComplete.Save();
            }

            public string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }

            /// <summary>
            /// Create rebuilds an empty arena of the saved size and mode and registers it. Weapon
            /// types, building manager, queue, arena and data log are then loaded, followed by the
            /// entry cost, reference linking, visuals, attributes and finally the open state.
            /// </summary>
            public static Arena.BuildingComplete Load_Static(string saveJson) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                // Create Arena
                Arena.BuildingComplete buildingComplete = Arena.BuildingComplete.Create(saveObject.lowerLeftPosition, saveObject.upperRightPosition, saveObject.arenaType);
                buildingComplete.buildingWeaponType.Load(saveObject.buildingWeaponTypeSave);

                // Shared lookup context that lets the building manager turn saved ids back into
                // arena objects while it loads.
                ObjectReferences objectReferences = new ObjectReferences() {
                    arena = buildingComplete.arena,
                    arenaBuildingComplete = buildingComplete
                };
                // Load Walls and Slots
                buildingComplete.buildingManager.Load(saveObject.buildingManagerSave, objectReferences);
                buildingComplete.queueBuildingManager.Load(saveObject.queueBuildingManagerSave);
                // Load Arena
                buildingComplete.arena.Load(saveObject.arenaSave);
                buildingComplete.dataLog.Load(saveObject.dataLogSave);
                // A missing or zero saved amount keeps the base cost that Create derived from the
                // arena size.
                if (saveObject.entryGoldCost != null && saveObject.entryGoldCost.amount > 0) {
                    // Something is saved
                    buildingComplete.arena.goldCost.SetAmount(saveObject.entryGoldCost.amount);
                }

                // Runs only after both the building manager and the arena have loaded; moving it
                // earlier would run it before arena.Load.
                objectReferences.ExecuteLinkReferences();
                buildingComplete.visualHandler.LoadComplete();

                // Recomputed once everything is loaded, so the spawn and item spawn counts
                // restored by arena.Load are included.
                buildingComplete.CalculateArenaAttributes();

                // Set open for guests at the end (needs to know if arena is filled)
                if (saveObject.isOpenForGuests) {
                    buildingComplete.SetOpenForGuests();
                }

                return buildingComplete;
            }
        }
    }
}

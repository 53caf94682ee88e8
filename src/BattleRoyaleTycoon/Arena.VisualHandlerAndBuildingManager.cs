/*
 * Builds the arena's on-screen visuals and keeps them in step with its grid of placed building
 * objects. ArenaBuildingManager turns world or quadrant positions into building objects on a
 * BuildingQuadrantSystem. It also saves and reloads them as a tagged string, and scores a layout
 * by sampling a regular grid of test points for line of sight and wall distance. VisualHandler
 * takes each added building object and picks a visual by its runtime type. Wall kinds feed wall
 * grids and refresh the shadow mesh; other kinds get a sprite-based Visual wrapped in a V_Object,
 * and some of these follow events on their building object or the arena state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using UnityEngine.EventSystems;
using static BattleRoyaleTycoon.Park;
using V_Animation;
using static MyUtils;

namespace BattleRoyaleTycoon {
    public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic, Park.IQueueBuildingManager_Building {

        private partial class VisualHandler : BaseVisualHandler {

            /// <summary>
            /// The visual is chosen only by runtime type, in the order of these branches, and the
            /// first match wins. If one building type derives from another, reordering the branches
            /// changes which visual is built. Wall kinds are not separate visuals but cells in a
            /// wall grid, so each of those branches adds the cell and then refreshes the shared
            /// shadow mesh after the grid has changed.
            /// </summary>
            protected override void BuildingManager_OnBuildingAdded(BuildingObject buildingObject) {
                // The quadrant position is read once up front, but only the three wall branches
                // use it.
                var qp = buildingObject.GetQuadrantPosition();
                if (buildingObject is WallBuildingObject) {
                    // Outer Wall
                    visualOuterWallsGridSystem.AddWallInGrid(qp);
                    wallShadowMesh.Refresh();
                } else if (buildingObject is ArenaWallHighBuildingObject) {
                    // Wall High
                    visualWallHighGridSystem.AddWallInGrid(qp);
                    wallShadowMesh.Refresh();
                } else if (buildingObject is ArenaWallChestBuildingObject) {
                    // Wall Chest
                    visualWallChestGridSystem.AddWallInGrid(qp);
                    wallShadowMesh.Refresh();
                } else if (buildingObject is SpawnPositionBuildingObject) {
                    // Each marker or item kind becomes its own Visual in visualList. The as casts
                    // cannot give null here, because the matching is check has just passed.
                    visualList.Add(
                        new SpawnPosition(
                            buildingObject as SpawnPositionBuildingObject));
                } else if (buildingObject is ItemSpawnPositionBuildingObject) {
                    visualList.Add(
                        new ItemSpawnPosition(
                            buildingObject as ItemSpawnPositionBuildingObject));
                } else if (buildingObject is SpawnPositionWithItemBuildingObject) {
                    visualList.Add(
                        new SpawnPositionWithItem(
                            buildingObject as SpawnPositionWithItemBuildingObject));
                } else if (buildingObject is FlagPositionBuildingObject) {
                    visualList.Add(
                        new FlagPosition(
                            buildingObject as FlagPositionBuildingObject));
                } else if (buildingObject is BasePositionBuildingObject) {
                    visualList.Add(
                        new BasePosition(
                            buildingObject as BasePositionBuildingObject));
                } else if (buildingObject is ArenaPlacedItemBuildingObject) {
                    visualList.Add(
                        new ArenaPlacedItem(
                            buildingObject as ArenaPlacedItemBuildingObject));
                } else if (buildingObject is EnvironmentBuildingObject) {
                    visualList.Add(
                        new EnvironmentObject(
                            buildingObject as EnvironmentBuildingObject));
                } else if (buildingObject is ItemSlotBuildingObject) {
                    // Item slots use a generic visual that takes the base BuildingObject, so no
                    // cast is needed.
                    visualList.Add(new ItemSlotVisualGeneric(buildingObject));
                } else {
                    // An unrecognised type is only logged: no visual is created and nothing
                    // throws, so that object stays invisible.
                    Debug.Log("#### Unknown Building Object: " + buildingObject);
                }
            }
            
            protected override void PrintWalls() {
                // The grid is sized from the quadrant system and indexed [x, y]. Cells holding a
                // high wall are marked "1" and all other cells stay null. A quadrant position
                // outside width or height would throw IndexOutOfRangeException on the assignment.
                string[,] wallGrid = new string[buildingQuadrantSystem.GetWidth(), buildingQuadrantSystem.GetHeight()];
                var list = buildingManager.GetBuildingObjectList();
                foreach (var buildingObject in list) {
                    if (buildingObject is ArenaWallHighBuildingObject) {
                        var qp = buildingObject.GetQuadrantPosition();
                        wallGrid[qp.x, qp.y] = "1";
                    }
                }
                visualWallHighGridSystem.PrintWallGrid(wallGrid);
                
                // A fresh grid is allocated, so the chest wall pass starts with none of the marks
                // from the high wall pass.
                wallGrid = new string[buildingQuadrantSystem.GetWidth(), buildingQuadrantSystem.GetHeight()];
                list = buildingManager.GetBuildingObjectList();
                foreach (var buildingObject in list) {
                    if (buildingObject is ArenaWallChestBuildingObject) {
                        var qp = buildingObject.GetQuadrantPosition();
                        wallGrid[qp.x, qp.y] = "1";
                    }
                }
                visualWallChestGridSystem.PrintWallGrid(wallGrid);
            }
            
            /// <summary>
            /// Uses the same marking as PrintWalls, but only for outer WallBuildingObject cells,
            /// and feeds the outer wall grid system.
            /// </summary>
            private void PrintOuterWalls() {
                string[,] wallGrid = new string[buildingQuadrantSystem.GetWidth(), buildingQuadrantSystem.GetHeight()];
                var list = buildingManager.GetBuildingObjectList();
                foreach (var buildingObject in list) {
                    if (buildingObject is WallBuildingObject) {
                        var qp = buildingObject.GetQuadrantPosition();
                        wallGrid[qp.x, qp.y] = "1";
                    }
                }
                visualOuterWallsGridSystem.PrintWallGrid(wallGrid);
            }

            /// <summary>
            /// Marks an item spawn point with a plain green sprite at 1.4 scale, placed at the
            /// building object's world position.
            /// </summary>
            public class ItemSpawnPosition : Visual {
                ItemSpawnPositionBuildingObject itemSpawnPositionBuildingObject;
                
                public ItemSpawnPosition(ItemSpawnPositionBuildingObject itemSpawnPositionBuildingObject) {
                    this.itemSpawnPositionBuildingObject = itemSpawnPositionBuildingObject;

                    World_Sprite worldSprite = World_Sprite.Create(
                        itemSpawnPositionBuildingObject.GetPosition(),
                        Vector3.one * 1.4f,
                        Color.green);

                    V_Object vObject = V_Object.CreateObjectGameObject(worldSprite.gameObject);
                    
                    Setup(itemSpawnPositionBuildingObject, vObject);
                }
            }

            /// <summary>
            /// Marks a spawn point the same way as ItemSpawnPosition, but in magenta, so the two
            /// kinds can be told apart.
            /// </summary>
            public class SpawnPosition : Visual {
                SpawnPositionBuildingObject spawnPositionBuildingObject;
                
                public SpawnPosition(SpawnPositionBuildingObject spawnPositionBuildingObject) {
                    this.spawnPositionBuildingObject = spawnPositionBuildingObject;

                    World_Sprite worldSprite = World_Sprite.Create(
                        spawnPositionBuildingObject.GetPosition(),
                        Vector3.one * 1.4f,
                        Color.magenta);

                    V_Object vObject = V_Object.CreateObjectGameObject(worldSprite.gameObject);
                    
                    Setup(spawnPositionBuildingObject, vObject);
                }
            }

            /// <summary>
            /// Shows a painted cross at 4x scale whose colour follows the team of the attached
            /// spawn position.
            /// </summary>
            public class SpawnPositionWithItem : Visual {
                SpawnPositionWithItemBuildingObject spawnPositionWithItemBuildingObject;
                private World_Sprite crossWorldSprite;

                public SpawnPositionWithItem(SpawnPositionWithItemBuildingObject spawnPositionWithItemBuildingObject) {
                    this.spawnPositionWithItemBuildingObject = spawnPositionWithItemBuildingObject;

                    // The sprite is parented to this new GameObject, and the GameObject, not the
                    // sprite, is what gets wrapped in the V_Object.
                    GameObject gameObject = new GameObject();

                    crossWorldSprite = World_Sprite.Create(
                        gameObject.transform,
                        spawnPositionWithItemBuildingObject.GetPosition(),
                        Vector3.one * 4f,
                        Assets.i.s_Cross_Painted,
                        Color.white, 0);

                    // The handler is subscribed first and then called once directly, so the team
                    // colour already set at construction is applied without waiting for an event.
                    // The handler ignores sender and e, so passing null and EventArgs.Empty is
                    // enough.
                    spawnPositionWithItemBuildingObject.OnSetSpawnPosition += SpawnPositionWithItemBuildingObject_OnSetSpawnPosition;
                    SpawnPositionWithItemBuildingObject_OnSetSpawnPosition(null, EventArgs.Empty);

                    V_Object vObject = V_Object.CreateObjectGameObject(gameObject);
                    
                    Setup(spawnPositionWithItemBuildingObject, vObject);
                }

                /// <summary>
                /// If there is no spawn position yet, the colour is left as it is, and the cross
                /// keeps the white it was created with. Red and Blue map to fixed hex colours, and
                /// any other team sets white.
                /// </summary>
                private void SpawnPositionWithItemBuildingObject_OnSetSpawnPosition(object sender, EventArgs e) {
                    ArenaSpawnPositions.SpawnPosition spawnPosition = spawnPositionWithItemBuildingObject.GetSpawnPosition();
                    if (spawnPosition != null) {
                        Color color = Color.white;
                        switch (spawnPosition.team) {
                            case ArenaTeam.Red:  color = UtilsClass.GetColorFromString("9A2626"); break;
                            case ArenaTeam.Blue: color = UtilsClass.GetColorFromString("304767"); break;
                        }
                        crossWorldSprite.SetColor(color);
                    }
                }
            }

            /// <summary>
            /// Shows a 7x flag sprite at the flag position and hides it while the arena is running.
            /// </summary>
            public class FlagPosition : Visual, IArenaEvents {
                FlagPositionBuildingObject flagPositionBuildingObject;
                private World_Sprite flagWorldSprite;
                
                public FlagPosition(FlagPositionBuildingObject flagPositionBuildingObject) {
                    this.flagPositionBuildingObject = flagPositionBuildingObject;

                    GameObject gameObject = new GameObject("FlagPosition");
                    flagWorldSprite = World_Sprite.Create(
                        gameObject.transform,
                        flagPositionBuildingObject.GetPosition(),
                        Vector3.one * 7f,
                        Assets.i.s_ArenaFlag,
                        Color.white, 0);
                    
                    V_Object vObject = V_Object.CreateObjectGameObject(gameObject);
                    
                    Setup(flagPositionBuildingObject, vObject);
                }

                public void ArenaStateChanged(Arena arena) {
                    // The flag is hidden only while the state is Active and shown in every other
                    // state.
                    flagWorldSprite.SetActive(arena.state != State.Active);
                }
            }

            /// <summary>
            /// Draws a 20x base sprite tinted by GetTeamColor for the base's team. The team is read
            /// once here with no event subscription, so a later team change is not reflected.
            /// </summary>
            public class BasePosition : Visual {
                BasePositionBuildingObject basePositionBuildingObject;
                
                public BasePosition(BasePositionBuildingObject basePositionBuildingObject) {
                    this.basePositionBuildingObject = basePositionBuildingObject;

                    GameObject gameObject = new GameObject("ArenaBasePosition");
                    World_Sprite worldSprite = World_Sprite.Create(
                        gameObject.transform,
                        basePositionBuildingObject.GetPosition(),
                        Vector3.one * 20f,
                        Assets.i.s_ArenaBase,
                        GetTeamColor(basePositionBuildingObject.GetArenaTeam()),
                        0);

                    V_Object vObject = V_Object.CreateObjectGameObject(gameObject);
                    
                    Setup(basePositionBuildingObject, vObject);
                }
            }

            /// <summary>
            /// Shows the sprite for whatever item is placed at this spot, and hides the whole
            /// object while the arena is Active.
            /// </summary>
            public class ArenaPlacedItem : Visual, IArenaEvents {
                ArenaPlacedItemBuildingObject arenaPlacedItemBuildingObject;
                private GameObject gameObject;
                
                public ArenaPlacedItem(ArenaPlacedItemBuildingObject arenaPlacedItemBuildingObject) {
                    this.arenaPlacedItemBuildingObject = arenaPlacedItemBuildingObject;

                    // The container must exist before the handler runs below, because the handler
                    // parents the item sprite to it.
                    gameObject = new GameObject("ArenaPlacedItem");
                    
                    // As with the spawn cross, the handler is subscribed and then called once, so
                    // an item that is already set gets its sprite straight away.
                    arenaPlacedItemBuildingObject.OnSetArenaPlacedItem += ArenaPlacedItemBuildingObject_OnSetArenaPlacedItem;
                    ArenaPlacedItemBuildingObject_OnSetArenaPlacedItem(null, EventArgs.Empty);
                    
                    V_Object vObject = V_Object.CreateObjectGameObject(gameObject);
                    
                    Setup(arenaPlacedItemBuildingObject, vObject);
                }
                
                /// <summary>
                /// Nothing happens while the item is null, and the subscription stays in place
                /// until an item arrives. The sprite is picked by item type, and the default label
                /// shares the HealthPack branch, so an unlisted type shows a health pack. After the
                /// first sprite is created, the handler unsubscribes itself, so later item changes
                /// neither add more sprites nor update this one.
                /// </summary>
                private void ArenaPlacedItemBuildingObject_OnSetArenaPlacedItem(object sender, EventArgs e) {
                    Arena.ArenaPlacedItem arenaPlacedItem = arenaPlacedItemBuildingObject.GetArenaPlacedItem();
                    if (arenaPlacedItem != null) {
                        switch (arenaPlacedItem.GetArenaPlacedItemType()) {
                            default:
                            case Arena.ArenaPlacedItem.Type.HealthPack:
                                World_Sprite.Create(
                                    gameObject.transform,
                                    arenaPlacedItemBuildingObject.GetPosition(),
                                    Vector3.one * 5f,
                                    Assets.i.s_HealthPack,
                                    Color.white, 0);
                                break;
                            case Arena.ArenaPlacedItem.Type.Flashbang:
                                World_Sprite.Create(gameObject.transform, arenaPlacedItemBuildingObject.GetPosition(), Vector3.one * 5f, Assets.i.s_Flashbang, Color.white, 0);
                                break;
                            case Arena.ArenaPlacedItem.Type.FragGrenade:
                                World_Sprite.Create(gameObject.transform, arenaPlacedItemBuildingObject.GetPosition(), Vector3.one * 5f, Assets.i.s_FragGrenade, Color.white, 0);
                                break;
                        }
                        arenaPlacedItemBuildingObject.OnSetArenaPlacedItem -= ArenaPlacedItemBuildingObject_OnSetArenaPlacedItem;
                    }
                }
                
                public void ArenaStateChanged(Arena arena) {
                    // The root GameObject of the V_Object's transform is deactivated while the
                    // state is Active and reactivated in any other state, which hides every child
                    // sprite together.
                    vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.SetActive(arena.state != State.Active);
                }
            }

            /// <summary>
            /// Shows one decorative environment sprite chosen by the object's type. Unlike the flag
            /// and placed item, it ignores arena state changes.
            /// </summary>
            public class EnvironmentObject : Visual, IArenaEvents {
                EnvironmentBuildingObject environmentBuildingObject;
                private GameObject gameObject;

                public EnvironmentObject(EnvironmentBuildingObject environmentBuildingObject) {
                    this.environmentBuildingObject = environmentBuildingObject;

                    // The container is created before RefreshVisual, because RefreshVisual parents
                    // the sprite to it.
                    gameObject = new GameObject("EnvironmentObject");
                    RefreshVisual();

                    V_Object vObject = V_Object.CreateObjectGameObject(gameObject);
                    
                    Setup(environmentBuildingObject, vObject);
                }

                /// <summary>
                /// The type is read from the building object, and the default label shares the Cone
                /// case, so an unlisted type is drawn as a cone.
                /// </summary>
                private void RefreshVisual() {
                    Arena.EnvironmentObject.Type environmentObjectType = environmentBuildingObject.GetEnvironmentObjectType();
                    
                    // Vector3.one * 5 * .5 * -1 is (-2.5, -2.5, -2.5), which shifts the sprite
                    // back by half of a 5-unit cell on every axis, z included.
                    Vector3 offset = Vector3.one * 5f * .5f * -1f;
                    Sprite sprite;
                    switch (environmentObjectType) {
                        default:
                        case Arena.EnvironmentObject.Type.Cone: sprite = Assets.i.environmentObjects.s_Cone; break;
                        case Arena.EnvironmentObject.Type.Bottle: sprite = Assets.i.environmentObjects.s_Bottle; break;
                        case Arena.EnvironmentObject.Type.Pole: sprite = Assets.i.environmentObjects.s_Pole; break;
                        case Arena.EnvironmentObject.Type.Pole_2: sprite = Assets.i.environmentObjects.s_Pole_2; break;
                        case Arena.EnvironmentObject.Type.Crate: sprite = Assets.i.environmentObjects.s_Crate; break;
                        case Arena.EnvironmentObject.Type.Barrel: sprite = Assets.i.environmentObjects.s_Barrel; break;
                        case Arena.EnvironmentObject.Type.Flag: sprite = Assets.i.environmentObjects.s_Flag; break;
                        case Arena.EnvironmentObject.Type.Flag_2: sprite = Assets.i.environmentObjects.s_Flag_2; break;
                    }
                    // The scale Vector3.one * 1 * 5 / 5 works out to (1, 1, 1). Each call creates
                    // a new sprite under gameObject, and nothing here removes an earlier one.
                    World_Sprite.Create(gameObject.transform, environmentBuildingObject.GetPosition() + offset, Vector3.one * 1f * 5f / 5f, sprite, Color.white, 0);
                }
                
                /// <summary>
                /// Left empty, so environment objects stay visible whatever the arena state is.
                /// </summary>
                public void ArenaStateChanged(Arena arena) {
                }
            }
            
            /// <summary>
            /// Implemented by the visuals that react to an arena state change. Each one reads the
            /// state from the Arena it is given.
            /// </summary>
            interface IArenaEvents {
                void ArenaStateChanged(Arena arena);
            }
        }

        private partial class ArenaBuildingManager : BaseBuildingManager {
            /// <summary>
            /// Created in the constructor and shared with every building object this manager
            /// constructs. It holds the occupancy that CanAddBuilding and HasBuildingAt query.
            /// </summary>
            private BuildingQuadrantSystem buildingQuadrantSystem;
            /// <summary>
            /// Passed into every marker, item and environment building object. It stays null until
            /// SetArenaBuildingComplete is called, so those Add methods called earlier hand null to
            /// the new object.
            /// </summary>
            private BuildingComplete arenaBuildingComplete;

            public ArenaBuildingManager(V_IPathfinding pathfinding, float quadrantSize, Vector3 minXY, Vector3 maxXY) {
                buildingQuadrantSystem = new BuildingQuadrantSystem(quadrantSize, minXY, maxXY);

                Setup(pathfinding, buildingQuadrantSystem, true);
            }

            public BuildingQuadrantSystem GetBuildingQuadrantSystem() {
                return buildingQuadrantSystem;
            }

            public void SetArenaBuildingComplete(BuildingComplete arenaBuildingComplete) {
                this.arenaBuildingComplete = arenaBuildingComplete;
            }

            /// <summary>
            /// Converts the world position to its quadrant, then checks the same way as the
            /// quadrant overload.
            /// </summary>
            public bool CanAddBuilding(ArenaBuilding.Type buildingType, Vector3 position) {
                return CanAddBuilding(buildingType, buildingQuadrantSystem.GetQuadrantPositionFromWorld(position));
            }

            /// <summary>
            /// The building type's quadrant size is checked from the given lower-left quadrant, so
            /// the whole footprint must be valid and empty, not just the origin cell.
            /// </summary>
            public bool CanAddBuilding(ArenaBuilding.Type buildingType, PosXY_Int quadrantSystemLowerLeftPosition) {
                PosXY_Int size = ArenaBuilding.GetQuadrantSize(buildingType);
                return buildingQuadrantSystem.IsValidAndEmptyWithSize(quadrantSystemLowerLeftPosition, size);
            }

            public void AddBuilding(ArenaBuilding.Type buildingType, Vector3 position) {
                AddBuilding(buildingType, buildingQuadrantSystem.GetQuadrantPositionFromWorld(position));
            }
            
            /// <summary>
            /// Only WallHigh and WallChest are handled. Every other type falls through the switch
            /// and adds nothing. This method does not call CanAddBuilding itself, so it places the
            /// wall without checking occupancy.
            /// </summary>
            public void AddBuilding(ArenaBuilding.Type buildingType, PosXY_Int quadrantSystemLowerLeftPosition) {
                switch (buildingType) {
                    case ArenaBuilding.Type.WallHigh:
                        ArenaWallHighBuildingObject arenaWallHighBuildingObject = new ArenaWallHighBuildingObject(buildingQuadrantSystem, pathfinding, buildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemLowerLeftPosition));
                        AddBuildingObject(arenaWallHighBuildingObject);

                        break;
                    case ArenaBuilding.Type.WallChest:
                        ArenaWallChestBuildingObject arenaWallChestBuildingObject = new ArenaWallChestBuildingObject(buildingQuadrantSystem, pathfinding, buildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemLowerLeftPosition));
                        AddBuildingObject(arenaWallChestBuildingObject);
                        break;
                }
            }

            public bool HasBuildingAt(Vector3 position) {
                return HasBuildingAt(buildingQuadrantSystem.GetQuadrantPositionFromWorld(position));
            }

            /// <summary>
            /// Asks the quadrant system directly for the building at that cell.
            /// </summary>
            public bool HasBuildingAt(PosXY_Int quadrantSystemPosition) {
                return buildingQuadrantSystem.HasBuildingAt(quadrantSystemPosition);
            }

            /// <summary>
            /// Unlike the marker objects below, an item slot is built without
            /// arenaBuildingComplete.
            /// </summary>
            public ItemSlotBuildingObject AddItemSlotBuilding(PosXY_Int quadrantSystemPosition, Slot slot) {
                ItemSlotBuildingObject itemSlotBuildingObject = new ItemSlotBuildingObject(buildingQuadrantSystem, pathfinding, buildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition), slot);
                AddBuildingObject(itemSlotBuildingObject);
                return itemSlotBuildingObject;
            }

            /// <summary>
            /// Every Add method here follows the same pattern. It converts the quadrant to a world
            /// position, constructs the object on the shared grid and pathfinding, and registers it
            /// with AddBuildingObject. It then returns the object so the caller can keep a
            /// reference.
            /// </summary>
            public SpawnPositionBuildingObject AddSpawnPositionBuildingObject(PosXY_Int quadrantSystemPosition, ArenaSpawnPositions.SpawnPosition spawnPosition) {
                SpawnPositionBuildingObject spawnPositionBuildingObject = new SpawnPositionBuildingObject(arenaBuildingComplete, buildingQuadrantSystem, pathfinding, buildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition), spawnPosition);
                AddBuildingObject(spawnPositionBuildingObject);
                return spawnPositionBuildingObject;
            }

            public ItemSpawnPositionBuildingObject AddItemSpawnPositionBuildingObject(PosXY_Int quadrantSystemPosition, ItemsHandler.ItemSpawnPosition itemSpawnPosition) {
                ItemSpawnPositionBuildingObject itemSpawnPositionBuildingObject = new ItemSpawnPositionBuildingObject(
                    arenaBuildingComplete,
                    buildingQuadrantSystem,
                    pathfinding,
                    buildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition),
                    itemSpawnPosition);
                AddBuildingObject(itemSpawnPositionBuildingObject);
                return itemSpawnPositionBuildingObject;
            }

            public SpawnPositionWithItemBuildingObject AddSpawnPositionWithItemBuildingObject(PosXY_Int quadrantSystemPosition, ArenaSpawnPositions.SpawnPosition spawnPosition, ItemsHandler.ItemSpawnPosition itemSpawnPosition) {
                SpawnPositionWithItemBuildingObject spawnPositionWithItemBuildingObject = new SpawnPositionWithItemBuildingObject(
                    arenaBuildingComplete,
                    buildingQuadrantSystem,
                    pathfinding,
                    buildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition),
                    spawnPosition,
                    itemSpawnPosition);
                AddBuildingObject(spawnPositionWithItemBuildingObject);
                return spawnPositionWithItemBuildingObject;
            }
            
            public FlagPositionBuildingObject AddFlagPositionBuildingObject(PosXY_Int quadrantSystemPosition) {
                FlagPositionBuildingObject flagPositionBuildingObject = new FlagPositionBuildingObject(arenaBuildingComplete, buildingQuadrantSystem, pathfinding, buildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition));
                AddBuildingObject(flagPositionBuildingObject);
                return flagPositionBuildingObject;
            }

            public BasePositionBuildingObject AddBasePositionBuildingObject(PosXY_Int quadrantSystemPosition, ArenaTeam arenaTeam) {
                BasePositionBuildingObject basePositionBuildingObject = new BasePositionBuildingObject(arenaBuildingComplete, buildingQuadrantSystem, pathfinding, buildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition), arenaTeam);
                AddBuildingObject(basePositionBuildingObject);
                return basePositionBuildingObject;
            }

            public ArenaPlacedItemBuildingObject AddArenaPlacedItemBuildingObject(PosXY_Int quadrantSystemPosition, ArenaPlacedItem arenaPlacedItem) {
                ArenaPlacedItemBuildingObject arenaPlacedItemBuildingObject = new ArenaPlacedItemBuildingObject(arenaBuildingComplete, buildingQuadrantSystem, pathfinding, buildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition), arenaPlacedItem);
                AddBuildingObject(arenaPlacedItemBuildingObject);
                return arenaPlacedItemBuildingObject;
            }

            public EnvironmentBuildingObject AddEnvironmentBuildingObject(PosXY_Int quadrantSystemPosition, EnvironmentObject.Type environmentObjectType) {
                EnvironmentBuildingObject environmentBuildingObject = new EnvironmentBuildingObject(arenaBuildingComplete, buildingQuadrantSystem, pathfinding, buildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition), environmentObjectType);
                AddBuildingObject(environmentBuildingObject);
                return environmentBuildingObject;
            }

            /// <summary>
            /// Delegates to the generic base helper restricted to ItemSlotBuildingObject and passes
            /// minimumPositionAmount through unchanged.
            /// </summary>
            public List<Vector3> GetNeighbourPositionsToItemSlots(int minimumPositionAmount) {
                return GetNeighbourPositionsToBuildingType<ItemSlotBuildingObject>(minimumPositionAmount);
            }

            /// <summary>
            /// The building list is stored at index 1 under its own tag, and the whole array is
            /// wrapped with the ARENABUILDINGMANAGER endpoints. Load reads loadList[1] with the
            /// same tags, so the two methods must keep the same positions and tag strings.
            /// </summary>
            public virtual string Save() {
                string[] saveData = {
                    "",
                    MyUtils.Save_List(buildingObjectList, BuildingObject.Save_Static, "#BUILDINGOBJECTLIST#"),
                };
                return SaveStringWithEndpoints(saveData, "ARENABUILDINGMANAGER");
            }

            public void Load(string save, ObjectReferences objectReferences) {
                string[] loadList = LoadStringWithEndpoints(save, "ARENABUILDINGMANAGER");
                
                // The grid, the list, and the entrance and exit are all reset before rebuilding. A
                // save with no entrance or exit then leaves them null instead of still pointing at
                // objects from the previous layout.
                buildingQuadrantSystem.Clear();

                buildingObjectList.Clear();
                SetEntranceBuildingObject(null);
                SetExitBuildingObject(null);
                // Each entry is rebuilt by LoadBuildingObject with objectReferences to resolve
                // links. Entries that come back null are removed further down.
                buildingObjectList = MyUtils.Load_List<BuildingObject>(loadList[1], (string saveJson) => { return LoadBuildingObject(saveJson, objectReferences); }, "#BUILDINGOBJECTLIST#");
                // If the list holds more than one entrance or exit, the last one in list order is
                // the one that is kept.
                foreach (var buildingObject in buildingObjectList) {
                    if (buildingObject is EntranceBuildingObject) {
                        SetEntranceBuildingObject(buildingObject as EntranceBuildingObject);
                    }
                    if (buildingObject is ExitBuildingObject) {
                        SetExitBuildingObject(buildingObject as ExitBuildingObject);
                    }
                }
                // The index steps back after RemoveAt, so the element that shifts into slot i is
                // checked as well. For [A, null, null, B]: at i=1 the first null is removed and i
                // drops to 0, so the next pass checks the second null, now at index 1.
                for (int i = 0; i < buildingObjectList.Count; i++) {
                    if (buildingObjectList[i] == null) {
                        Debug.LogError("Building Object is null!");
                        buildingObjectList.RemoveAt(i);
                        i--;
                    }
                }
                // Fired only after the list is free of nulls and the entrance and exit are set.
                TriggerOnLoad();

                // Three local lists of empty cells around the loaded walls are built from the grid
                // as it stands after loading.
                List<PosXY_Int> wallPeakWestList = new List<PosXY_Int>();
                List<PosXY_Int> wallChestExitList = new List<PosXY_Int>();
                List<PosXY_Int> wallHighNorthList = new List<PosXY_Int>();
                foreach (var buildingObject in buildingObjectList) {
                    // For each chest wall, every empty orthogonal neighbour (north, south, west,
                    // east) goes into wallChestExitList.
                    if (buildingObject is ArenaWallChestBuildingObject) {
                        PosXY_Int p = buildingObject.GetQuadrantPosition();
                        PosXY_Int pCheck = new PosXY_Int(p.x, p.y + 1);
                        if (buildingQuadrantSystem.IsSingleEmpty(pCheck)) {
                            wallChestExitList.Add(pCheck);
                        }
                        pCheck = new PosXY_Int(p.x, p.y - 1);
                        if (buildingQuadrantSystem.IsSingleEmpty(pCheck)) {
                            wallChestExitList.Add(pCheck);
                        }
                        pCheck = new PosXY_Int(p.x - 1, p.y);
                        if (buildingQuadrantSystem.IsSingleEmpty(pCheck)) {
                            wallChestExitList.Add(pCheck);
                        }
                        pCheck = new PosXY_Int(p.x + 1, p.y);
                        if (buildingQuadrantSystem.IsSingleEmpty(pCheck)) {
                            wallChestExitList.Add(pCheck);
                        }
                    }
                    // Chest and high walls both add their empty orthogonal neighbours to
                    // wallHighNorthList, so chest walls count in both lists. A cell that borders
                    // two walls is added once per wall, and nothing removes the duplicates.
                    if (buildingObject is ArenaWallChestBuildingObject || buildingObject is ArenaWallHighBuildingObject) {
                        PosXY_Int p = buildingObject.GetQuadrantPosition();
                        PosXY_Int pCheck = new PosXY_Int(p.x, p.y + 1);
                        if (buildingQuadrantSystem.IsSingleEmpty(pCheck)) {
                            wallHighNorthList.Add(pCheck);
                        }
                        pCheck = new PosXY_Int(p.x, p.y - 1);
                        if (buildingQuadrantSystem.IsSingleEmpty(pCheck)) {
                            wallHighNorthList.Add(pCheck);
                        }
                        pCheck = new PosXY_Int(p.x - 1, p.y);
                        if (buildingQuadrantSystem.IsSingleEmpty(pCheck)) {
                            wallHighNorthList.Add(pCheck);
                        }
                        pCheck = new PosXY_Int(p.x + 1, p.y);
                        if (buildingQuadrantSystem.IsSingleEmpty(pCheck)) {
                            wallHighNorthList.Add(pCheck);
                        }
                        
                        // Corner checks, one per diagonal. When both orthogonal neighbours toward
                        // a corner are empty, both are added. For example, a wall at (5,5) with
                        // (6,5) and (5,6) empty adds those two, and a single neighbour can be
                        // added by two corners of the same wall.
                        if (buildingQuadrantSystem.IsSingleEmpty(p + new PosXY_Int(+1, 0)) && buildingQuadrantSystem.IsSingleEmpty(p + new PosXY_Int(0, +1))) {
                            wallPeakWestList.Add(p + new PosXY_Int(+1, 0));
                            wallPeakWestList.Add(p + new PosXY_Int(0, +1));
                        }
                        if (buildingQuadrantSystem.IsSingleEmpty(p + new PosXY_Int(-1, 0)) && buildingQuadrantSystem.IsSingleEmpty(p + new PosXY_Int(0, +1))) {
                            wallPeakWestList.Add(p + new PosXY_Int(-1, 0));
                            wallPeakWestList.Add(p + new PosXY_Int(0, +1));
                        }
                        if (buildingQuadrantSystem.IsSingleEmpty(p + new PosXY_Int(-1, 0)) && buildingQuadrantSystem.IsSingleEmpty(p + new PosXY_Int(0, -1))) {
                            wallPeakWestList.Add(p + new PosXY_Int(-1, 0));
                            wallPeakWestList.Add(p + new PosXY_Int(0, -1));
                        }
                        if (buildingQuadrantSystem.IsSingleEmpty(p + new PosXY_Int(+1, 0)) && buildingQuadrantSystem.IsSingleEmpty(p + new PosXY_Int(0, -1))) {
                            wallPeakWestList.Add(p + new PosXY_Int(+1, 0));
                            wallPeakWestList.Add(p + new PosXY_Int(0, -1));
                        }
                    }
                }



            }

            /// <summary>
            /// For each test point, the line-of-sight distances in 8 directions are averaged, and
            /// then those averages are averaged over all test points.
            /// </summary>
            public float GetAvgLineOfSightScore() {
                float score = 0;
                foreach (Vector3 position in GetTestPositionVectorList()) {
                    Vector3 direction = new Vector3(1, 0);
                    float directionScore = 0;
                    int directionCount = 0;
                    // 360 / 8 is integer division giving 45, so steps runs 0, 45, …, 315. That is
                    // 8 directions, and directionCount is always 8.
                    for (int steps = 0; steps < 360; steps += Mathf.RoundToInt(360 / 8)) {
                        // The unit vector (1, 0) is rotated by steps degrees to get each sampling
                        // direction.
                        Vector3 dir = UtilsClass.ApplyRotationToVector(direction, steps);
                        float distance = buildingQuadrantSystem.GetLineOfSightDistance(position, dir);
                        directionScore += distance;
                        directionCount++;
                    }
                    float avgScore = directionScore / directionCount;
                    score += avgScore;
                }
                // The test list is rebuilt for Count. If the grid is too small to give any test
                // point, this is 0f / 0 and returns NaN.
                float avgOverAllScore = score / GetTestPositionVectorList().Count;
                return avgOverAllScore;
            }

            /// <summary>
            /// For each test point, finds the straight-line world distance to the nearest chest or
            /// high wall and averages these over all test points. Outer walls are not counted.
            /// </summary>
            public float GetAvgDistanceToWall() {
                float score = 0;
                foreach (Vector3 position in GetTestPositionVectorList()) {
                    // This starting value stands in for no wall found. With no chest or high walls
                    // at all, every point contributes 1000, so the average is 1000.
                    float distToClosestWall = 1000;
                    foreach (BuildingObject buildingObject in buildingObjectList) {
                        if (buildingObject is ArenaWallChestBuildingObject || buildingObject is ArenaWallHighBuildingObject) {
                            float dist = Vector3.Distance(position, buildingObject.GetPosition());
                            if (dist < distToClosestWall) {
                                distToClosestWall = dist;
                            }
                        }
                    }
                    score += distToClosestWall;
                }
                float avgOverAllScore = score / GetTestPositionVectorList().Count;
                return avgOverAllScore;
            }

            /// <summary>
            /// Samples every 5th quadrant, starting 3 in from the low edges and stopping before 3
            /// from the high edges. For width 20, x takes 3, 8 and 13. A width or height of 6 or
            /// less gives no points at all.
            /// </summary>
            List<PosXY_Int> GetTestPositionList() {
                List<PosXY_Int> testList = new List<PosXY_Int>();
                for (int x = 3; x < buildingQuadrantSystem.GetWidth() - 3; x += 5) {
                    for (int y = 3; y < buildingQuadrantSystem.GetHeight() - 3; y += 5) {
                        testList.Add(new PosXY_Int(x, y));
                    }
                }
                return testList;
            }

            /// <summary>
            /// Converts the sampled quadrants to world positions. The list is rebuilt on every
            /// call, so the callers above compute it twice and get the same result as long as the
            /// grid size does not change.
            /// </summary>
            List<Vector3> GetTestPositionVectorList() {
                List<PosXY_Int> positionList = GetTestPositionList();
                List<Vector3> testList = new List<Vector3>();
                foreach (PosXY_Int positionXY in positionList) {
                    testList.Add(buildingQuadrantSystem.GetWorldPositionFromQuadrant(positionXY));
                }
                return testList;
            }

        }

    }

}

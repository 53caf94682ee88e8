/*
 * Defines the objects that can be placed on an arena's grid, and a spatial index that answers
 * questions about line of fire and movement. Each object type runs Setup with Dir.Right at the
 * quadrant computed from its world position, then adds itself to BuildingQuadrantSystem inside its
 * constructor. The two wall types also write their grid into pathfinding and remove it again in
 * RemoveObject. Saving writes JSON whose type field is the runtime class name, and
 * ArenaBuildingManager.LoadBuildingObject matches that field to choose which static Load to call.
 * Markers that point at other arena objects are built with nulls, and a link action registered
 * with ObjectReferences fills them in later from saved integer ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BattleRoyaleTycoon {
    public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic {

        private partial class ArenaBuildingManager : BaseBuildingManager {

            /// <summary>
            /// Rebuilds one saved object from its JSON. The JSON is parsed twice: first only into
            /// BuildingObjectTypeIdentifier to read the type string, then again by the chosen Load
            /// into its own SaveObject. The type string is what each Save wrote from
            /// GetType().Name. typeof(...).Name gives the bare class name with no namespace or
            /// outer class, so renaming any of these classes stops earlier saves from matching. An
            /// unmatched string is logged and null is returned, so callers have to handle a null
            /// result.
            /// </summary>
            private Park.BuildingObject LoadBuildingObject(string saveJson, ObjectReferences objectReferences) {
                BaseBuildingManager.BuildingObjectTypeIdentifier buildingObjectTypeIdentifier = JsonUtility.FromJson<BaseBuildingManager.BuildingObjectTypeIdentifier>(saveJson);

                // The Park types and the two arena walls are loaded without ObjectReferences. The
                // arena marker types below receive it so that they can resolve references to other
                // objects after they are constructed.
                if (typeof(Park.WallBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return Park.WallBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding);
                } else if (typeof(ArenaWallHighBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return ArenaWallHighBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding);
                } else if (typeof(ArenaWallChestBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return ArenaWallChestBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding);
                } else if (typeof(ItemSlotBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return ItemSlotBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding, objectReferences);

                } else if (typeof(SpawnPositionBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return SpawnPositionBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding, objectReferences);
                } else if (typeof(ItemSpawnPositionBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return ItemSpawnPositionBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding, objectReferences);
                } else if (typeof(SpawnPositionWithItemBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return SpawnPositionWithItemBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding, objectReferences);

                } else if (typeof(FlagPositionBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return FlagPositionBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding, objectReferences);
                } else if (typeof(BasePositionBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return BasePositionBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding, objectReferences);

                } else if (typeof(ArenaPlacedItemBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return ArenaPlacedItemBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding, objectReferences);

                } else if (typeof(EnvironmentBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return EnvironmentBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding, objectReferences);

                } else if (typeof(Park.EntranceBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return Park.EntranceBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding);
                } else if (typeof(Park.ExitBuildingObject).Name == buildingObjectTypeIdentifier.type) {
                    return Park.ExitBuildingObject.Load(saveJson, buildingQuadrantSystem, pathfinding);
                }
                Debug.LogError("Unknown BuildingObject Type: " + buildingObjectTypeIdentifier.type);
                return null;
            }
        }

        /// <summary>
        /// The arena's version of the park quadrant grid. It makes its cells arena BuildingSingle
        /// instances and adds queries for shooting lines, line-of-sight range and walkability. The
        /// constructor passes quadrantSize and the min/max bounds straight to the base.
        /// </summary>
        private class BuildingQuadrantSystem : Park.BuildingQuadrantSystem {

            public BuildingQuadrantSystem(float quadrantSize, Vector3 minXY, Vector3 maxXY) : base(quadrantSize, minXY, maxXY) {
            }

            /// <summary>
            /// Factory for cells. The casts to BuildingSingle in CanShootOver, CanShootCrouch,
            /// IsWalkable and GetLineOfSightDistance depend on the cells having been created here;
            /// a cell of any other type would make those casts throw.
            /// </summary>
            public override Park.BuildingSingle CreateSingle() {
                return new BuildingSingle();
            }

            /// <summary>
            /// True when the cell at posXY holds any object, whether or not it is an arena
            /// building.
            /// </summary>
            public bool HasBuildingAt(MyUtils.PosXY_Int posXY) {
                return !IsSingleEmpty(posXY);
            }
            /// <summary>
            /// Returns the object stored in the cell at posXY as a Park.BuildingObject. No check is
            /// made that it is one of the arena types.
            /// </summary>
            public Park.BuildingObject GetArenaBuildingAt(MyUtils.PosXY_Int posXY) {
                Park.BuildingObject arenaBuildingAt = GetSingleObject(posXY);
                return arenaBuildingAt;
            }

            /// <summary>
            /// Walks the cells along the segment from 'from' to 'to' and returns false at the first
            /// occupied cell that blocks a shot over it. Empty cells and an empty list give true.
            /// Example: a line that crosses a spawn marker and then a chest wall passes both,
            /// because the marker is not an IArenaBuilding and the chest overrides CanShootOver to
            /// return true.
            /// </summary>
            public bool CanShootOver(Vector3 from, Vector3 to) {
                List<Park.BuildingSingle> buildingSingleList = GetSingleListLine(from, to);
                foreach (Park.BuildingSingle buildingSingle in buildingSingleList) {
                    if (!buildingSingle.IsEmpty()) {
                        if (!((BuildingSingle)buildingSingle).CanShootOver()) {
                            return false;
                        }
                    }
                }
                return true;
            }
            /// <summary>
            /// Same walk as CanShootOver, but it asks each cell CanShootCrouch. Neither wall type
            /// overrides ArenaBuilding's false for this check, so any arena wall on the line blocks
            /// it.
            /// </summary>
            public bool CanShootCrouch(Vector3 from, Vector3 to) {
                List<Park.BuildingSingle> buildingSingleList = GetSingleListLine(from, to);
                foreach (Park.BuildingSingle buildingSingle in buildingSingleList) {
                    if (!buildingSingle.IsEmpty()) {
                        if (!((BuildingSingle)buildingSingle).CanShootCrouch()) {
                            return false;
                        }
                    }
                }
                return true;
            }
            /// <summary>
            /// Looks up the cell that contains position and applies BuildingSingle.IsWalkable.
            /// Under that rule a Park wall blocks movement even though it is not an arena building.
            /// </summary>
            public bool IsWalkable(Vector3 position) {
                Park.BuildingSingle single = GetSingle(position);
                return ((BuildingSingle)single).IsWalkable();
            }
            /// <summary>
            /// Steps through the cells along dir from 'from' and returns the distance to the centre
            /// of the first occupied cell that cannot be shot over. If no cell blocks, it returns
            /// the distance to the last cell's centre, so the range is capped by how far
            /// GetSingleListLineDir reaches. Example: with cell centres 1, 2 and 3 units away and a
            /// high wall in the second cell, the result is 2.
            /// </summary>
            public float GetLineOfSightDistance(Vector3 from, Vector3 dir) {
                List<Park.BuildingSingle> buildingSingletList = GetSingleListLineDir(from, dir);
                for (int i = 0; i < buildingSingletList.Count; i++) {
                    Park.BuildingSingle buildingSingle = buildingSingletList[i];
                    if (!buildingSingle.IsEmpty()) {
                        if (!((BuildingSingle)buildingSingle).CanShootOver()) {
                            // This building block is in line of sight
                            return Vector3.Distance(from, buildingSingle.GetCenterPosition());
                        }
                    }
                }
                return Vector3.Distance(from, buildingSingletList[buildingSingletList.Count - 1].GetCenterPosition());
            }

            /// <summary>
            /// An arena cell that answers the fire and movement questions from whatever object it
            /// holds.
            /// </summary>
            public class BuildingSingle : Park.BuildingSingle {
                public BuildingSingle() {
                }

                public override void Start() {
                    // no need to subscribe
                }

                /// <summary>
                /// An empty cell, or one holding a non-arena object, never blocks fire. Past that
                /// guard the cell is known to hold an IArenaBuilding, so the result is that
                /// building's own answer.
                /// </summary>
                public bool CanShootOver() {
                    if (IsEmpty() || !(GetObject() is IArenaBuilding)) {
                        return true;
                    }
                    return IsEmpty() || (GetObject() is IArenaBuilding arenaBuilding && arenaBuilding.CanShootOver());
                }
                /// <summary>
                /// Same rule as CanShootOver, applied to the crouch check. A chest wall lets a shot
                /// over it pass, yet still returns false here through ArenaBuilding's default.
                /// </summary>
                public bool CanShootCrouch() {
                    if (IsEmpty() || !(GetObject() is IArenaBuilding)) {
                        return true;
                    }
                    return IsEmpty() || (GetObject() is IArenaBuilding arenaBuilding && arenaBuilding.CanShootCrouch());
                }
                /// <summary>
                /// Non-arena objects count as walkable, except a Park.WallBuildingObject, which
                /// would otherwise fall through as walkable. Spawn, item and flag markers therefore
                /// never block movement, while arena walls defer to their own IsWalkable.
                /// </summary>
                public bool IsWalkable() {
                    if (IsEmpty() || !(GetObject() is IArenaBuilding)) {
                        if (!IsEmpty() && GetObject() is Park.WallBuildingObject) {
                            return false;
                        }
                        return true;
                    }
                    return IsEmpty() || (GetObject() is IArenaBuilding arenaBuilding && arenaBuilding.IsWalkable());
                }
            }
        }

        /// <summary>
        /// Base for the arena walls. By default it blocks shooting over, crouched shooting and
        /// walking, and subclasses override only what differs. IsWalkable is not virtual, so no
        /// subclass can change that answer through it.
        /// </summary>
        public class ArenaBuilding : Park.BuildingObject {

            /// <summary>
            /// These kinds are used only to look up a footprint size in GetQuadrantSize.
            /// </summary>
            public enum Type {
                WallHigh,
                WallChest,
            }

            /// <summary>
            /// Base type code. Each concrete wall overrides it with its own
            /// Park.BuildingObject.Type value.
            /// </summary>
            public override Park.BuildingObject.Type GetBuildingObjectType() => Park.BuildingObject.Type.Arena_None;

            /// <summary>
            /// Returns a wall kind's footprint by building its grid for Dir.Right and measuring it
            /// with GetSize. A value outside the enum falls to the default label and gets the high
            /// wall's size.
            /// </summary>
            public static MyUtils.PosXY_Int GetQuadrantSize(Type type) {
                switch (type) {
                    default:
                    case Type.WallHigh: return GetSize(ArenaWallHighBuildingObject.GetGridInfo_Static(Dir.Right));
                    case Type.WallChest: return GetSize(ArenaWallChestBuildingObject.GetGridInfo_Static(Dir.Right));
                }
            }

            public virtual bool CanShootOver() => false;
            public virtual bool CanShootCrouch() => false;
            public bool IsWalkable() => false;
        }

        /// <summary>
        /// Full-height arena wall. It keeps every ArenaBuilding default, so it blocks both kinds of
        /// fire and walking, and it also writes itself into pathfinding.
        /// </summary>
        private class ArenaWallHighBuildingObject : ArenaBuilding, Arena.IArenaBuilding {

            /// <summary>
            /// Kept so that RemoveObject undoes the walls on the same pathfinding instance the
            /// constructor changed.
            /// </summary>
            private V_IPathfinding pathfinding;

            /// <summary>
            /// Setup runs first, with Dir.Right and the quadrant derived from worldPosition,
            /// because GetGridInfo and the pathfinding call then read dir and quadrantPosition. The
            /// object is then added to the quadrant system with its size, and its walls are applied
            /// at quadrantPosition.
            /// </summary>
            public ArenaWallHighBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition) {
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, Dir.Right);
                this.pathfinding = pathfinding;
                int[,] gridInfo = GetGridInfo();
                // Add to QuadrantSystem
                AddObjectWithSizeToQuadrantSystem(buildingQuadrantSystem);
                // Apply to Pathfinding
                Park.BuildingObject.ApplyPathfindingWalls(pathfinding, quadrantPosition, GetPathfindingWalls(gridInfo));
            }

            public override Park.BuildingObject.Type GetBuildingObjectType() => Park.BuildingObject.Type.Arena_WallHigh;

            /// <summary>
            /// Takes the walls out of pathfinding using the same quadrantPosition and a grid
            /// rebuilt from dir, which matches what the constructor applied. The base removal runs
            /// after that.
            /// </summary>
            public override void RemoveObject() {
                // Remove from Pathfinding
                Park.BuildingObject.RemovePathfindingWalls(pathfinding, quadrantPosition, GetPathfindingWalls(GetGridInfo()));
                base.RemoveObject();
            }

            public override int[,] GetGridInfo() => GetGridInfo_Static(dir);
            public override int[,] GetGridInfo(Dir dir) => GetGridInfo_Static(dir);
            /// <summary>
            /// Builds a single-cell grid with its cell set to 1 and passes it through RotateGrid
            /// for dir. The wall's pathfinding walls are derived from this grid.
            /// </summary>
            public static int[,] GetGridInfo_Static(Dir dir) {
                int[,] grid = new int[1, 1] { { 1 } };
                return RotateGrid(grid, dir);
            }

            /// <summary>
            /// Only the type name and the base data are saved. Load rebuilds the wall from
            /// baseSaveObject.worldPosition alone, so a loaded wall always faces Dir.Right.
            /// </summary>
            private SaveObject GetSaveObject() {
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject(),
                };
            }
            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            /// <summary>
            /// Constructing the wall adds it back to the quadrant system and to pathfinding, so
            /// loading alone restores its effect on movement.
            /// </summary>
            public static ArenaWallHighBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                return new ArenaWallHighBuildingObject(buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition);
            }
            /// <summary>
            /// These field names form the JSON layout. The type field must keep its name so that
            /// LoadBuildingObject can read it through BuildingObjectTypeIdentifier.
            /// </summary>
            [System.Serializable]
            private struct SaveObject {
                public string type;
                public Park.BuildingObject.BaseSaveObject baseSaveObject;
            }
        }

        /// <summary>
        /// Low wall. Placement, pathfinding and saving work as for the high wall, but CanShootOver
        /// is overridden to true. Shots over it pass, while crouched fire and walking stay blocked.
        /// </summary>
        private class ArenaWallChestBuildingObject : ArenaBuilding, Arena.IArenaBuilding {

            private V_IPathfinding pathfinding;

            public ArenaWallChestBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition) {
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, Dir.Right);
                this.pathfinding = pathfinding;
                int[,] gridInfo = GetGridInfo();
                // Add to QuadrantSystem
                AddObjectWithSizeToQuadrantSystem(buildingQuadrantSystem);
                // Apply to Pathfinding
                Park.BuildingObject.ApplyPathfindingWalls(pathfinding, quadrantPosition, GetPathfindingWalls(gridInfo));
            }

            public override Park.BuildingObject.Type GetBuildingObjectType() => Park.BuildingObject.Type.Arena_WallChest;

            public override void RemoveObject() {
                // Remove from Pathfinding
                Park.BuildingObject.RemovePathfindingWalls(pathfinding, quadrantPosition, GetPathfindingWalls(GetGridInfo()));
                base.RemoveObject();
            }

            public override int[,] GetGridInfo() => GetGridInfo_Static(dir);
            public override int[,] GetGridInfo(Dir dir) => GetGridInfo_Static(dir);
            public static int[,] GetGridInfo_Static(Dir dir) {
                int[,] grid = new int[1, 1] { { 1 } };
                return RotateGrid(grid, dir);
            }

            public override bool CanShootOver() => true;

            private SaveObject GetSaveObject() {
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject(),
                };
            }
            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            /// <summary>
            /// As with the high wall, only the position is restored, and the constructor
            /// re-registers the wall with the grid and with pathfinding.
            /// </summary>
            public static ArenaWallChestBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                return new ArenaWallChestBuildingObject(buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition);
            }
            [System.Serializable]
            private struct SaveObject {
                public string type;
                public Park.BuildingObject.BaseSaveObject baseSaveObject;
            }
        }

        /// <summary>
        /// A marker that ties a grid cell to a Slot. Unlike the walls it does not touch
        /// pathfinding, and because it is not an IArenaBuilding its cell stays walkable and open to
        /// fire.
        /// </summary>
        private class ItemSlotBuildingObject : Park.BuildingObject {

            private Slot slot;

            /// <summary>
            /// slot may be null here; Load passes null and fills it in afterwards.
            /// </summary>
            public ItemSlotBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, Slot slot) {
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, Dir.Right);
                SetSlot(slot);
                int[,] gridInfo = GetGridInfo(dir);
                // Add to QuadrantSystem
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, GetSize(gridInfo));
            }

            public override Type GetBuildingObjectType() => Type.Arena_ItemSlot;

            private void SetSlot(Slot slot) {
                this.slot = slot;
            }

            public override int[,] GetGridInfo() => GetGridInfo_Static(dir);
            public override int[,] GetGridInfo(Dir dir) => GetGridInfo_Static(dir);
            /// <summary>
            /// Zero-filled single-cell grid, used in the constructor for the size passed to
            /// AddObjectWithSize.
            /// </summary>
            public static int[,] GetGridInfo_Static(Dir dir) {
                int[,] grid = new int[1, 1];
                return RotateGrid(grid, dir);
            }

            private SaveObject GetSaveObject() {
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject(),
                    slotId = 0,
                };
            }
            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            /// <summary>
            /// Two-phase load. The object is placed on the grid at once with a null slot. The slot
            /// is set by the action handed to objectReferences.AddLinkReferenceAction, which looks
            /// it up by saveObject.slotId, so slot stays null until that action is invoked. The
            /// lambda captures saveObject and the new instance, so it needs nothing else from this
            /// call.
            /// </summary>
            public static ItemSlotBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Arena.ObjectReferences objectReferences) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                ItemSlotBuildingObject itemSlotBuildingObject = new ItemSlotBuildingObject(buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition, null);
                objectReferences.AddLinkReferenceAction(() => {
                    itemSlotBuildingObject.SetSlot(objectReferences.GetSlot(saveObject.slotId));
                });
                return itemSlotBuildingObject;
            }
            [System.Serializable]
            private struct SaveObject {
                public string type;
                public Park.BuildingObject.BaseSaveObject baseSaveObject;
                public int slotId;
            }
        }

        /// <summary>
        /// A marker for an item spawn point. It holds the ItemsHandler entry it stands for and
        /// takes that entry out of the arena's items handler when it is removed from the grid.
        /// </summary>
        private class ItemSpawnPositionBuildingObject : Park.BuildingObject {

            /// <summary>
            /// Gives RemoveObject a way to reach arena.itemsHandler. Load takes this value from
            /// objectReferences.
            /// </summary>
            private BuildingComplete arenaBuildingComplete;
            private ItemsHandler.ItemSpawnPosition itemSpawnPosition;

            public ItemSpawnPositionBuildingObject(BuildingComplete arenaBuildingComplete, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, ItemsHandler.ItemSpawnPosition itemSpawnPosition) {
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, Dir.Right);
                this.arenaBuildingComplete = arenaBuildingComplete;
                SetItemSpawnPosition(itemSpawnPosition);
                int[,] gridInfo = GetGridInfo(dir);
                // Add to QuadrantSystem
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, GetSize(gridInfo));
            }

            public override Type GetBuildingObjectType() => Type.Arena_ItemSpawnPosition;

            private void SetItemSpawnPosition(ItemsHandler.ItemSpawnPosition itemSpawnPosition) {
                this.itemSpawnPosition = itemSpawnPosition;
            }

            /// <summary>
            /// Unregisters the held item spawn point from the arena's itemsHandler, then runs the
            /// base removal.
            /// </summary>
            public override void RemoveObject() {
                arenaBuildingComplete.arena.itemsHandler.RemoveItemSpawnPosition(itemSpawnPosition);
                base.RemoveObject();
            }

            public override int[,] GetGridInfo() => GetGridInfo_Static(dir);
            public override int[,] GetGridInfo(Dir dir) => GetGridInfo_Static(dir);
            public static int[,] GetGridInfo_Static(Dir dir) {
                int[,] grid = new int[1, 1];
                return RotateGrid(grid, dir);
            }

            /// <summary>
            /// The reference is saved as the int that ObjectReferences.SaveId returns for it; Load
            /// turns that int back into an object with GetItemSpawnPosition.
            /// </summary>
            private SaveObject GetSaveObject() {
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject(),
                    itemSpawnPositionId = ObjectReferences.SaveId(itemSpawnPosition),
                };
            }
            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            /// <summary>
            /// Same two-phase pattern as the slot marker. The object is constructed with a null
            /// spawn point and the arena's BuildingComplete taken from objectReferences, then
            /// linked by id in the action registered with objectReferences.
            /// </summary>
            public static ItemSpawnPositionBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Arena.ObjectReferences objectReferences) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                ItemSpawnPositionBuildingObject itemSpawnPositionBuildingObject = new ItemSpawnPositionBuildingObject(objectReferences.arenaBuildingComplete, buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition, null);
                objectReferences.AddLinkReferenceAction(() => {
                    itemSpawnPositionBuildingObject.SetItemSpawnPosition(objectReferences.GetItemSpawnPosition(saveObject.itemSpawnPositionId));
                });
                return itemSpawnPositionBuildingObject;
            }
            [System.Serializable]
            private struct SaveObject {
                public string type;
                public Park.BuildingObject.BaseSaveObject baseSaveObject;
                public int itemSpawnPositionId;
            }
        }

        /// <summary>
        /// A marker for a spawn point. Removing it also removes its SpawnPosition from the arena's
        /// ArenaSpawnPositions.
        /// </summary>
        private class SpawnPositionBuildingObject : Park.BuildingObject {

            private BuildingComplete arenaBuildingComplete;
            private ArenaSpawnPositions.SpawnPosition spawnPosition;

            public SpawnPositionBuildingObject(BuildingComplete arenaBuildingComplete, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, ArenaSpawnPositions.SpawnPosition spawnPosition) {
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, Dir.Right);
                this.arenaBuildingComplete = arenaBuildingComplete;
                SetSpawnPosition(spawnPosition);
                int[,] gridInfo = GetGridInfo(dir);
                // Add to QuadrantSystem
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, GetSize(gridInfo));
            }

            public override Type GetBuildingObjectType() => Type.Arena_SpawnPosition;

            private void SetSpawnPosition(ArenaSpawnPositions.SpawnPosition spawnPosition) {
                this.spawnPosition = spawnPosition;
            }

            public override void RemoveObject() {
                arenaBuildingComplete.arena.GetArenaSpawnPositions().RemoveSpawnPosition(spawnPosition);
                base.RemoveObject();
            }

            public override int[,] GetGridInfo() => GetGridInfo_Static(dir);
            public override int[,] GetGridInfo(Dir dir) => GetGridInfo_Static(dir);
            public static int[,] GetGridInfo_Static(Dir dir) {
                int[,] grid = new int[1, 1];
                return RotateGrid(grid, dir);
            }

            /// <summary>
            /// spawnPositionId comes from ObjectReferences.SaveId, and Load turns it back into an
            /// object with objectReferences.GetSpawnPosition.
            /// </summary>
            private SaveObject GetSaveObject() {
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject(),
                    spawnPositionId = ObjectReferences.SaveId(spawnPosition),
                };
            }
            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            /// <summary>
            /// Placed on the grid immediately with a null spawn position; the registered action
            /// sets the real one from the saved id.
            /// </summary>
            public static SpawnPositionBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Arena.ObjectReferences objectReferences) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                SpawnPositionBuildingObject spawnPositionBuildingObject = new SpawnPositionBuildingObject(objectReferences.arenaBuildingComplete, buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition, null);
                objectReferences.AddLinkReferenceAction(() => {
                    spawnPositionBuildingObject.SetSpawnPosition(objectReferences.GetSpawnPosition(saveObject.spawnPositionId));
                });
                return spawnPositionBuildingObject;
            }
            [System.Serializable]
            private struct SaveObject {
                public string type;
                public Park.BuildingObject.BaseSaveObject baseSaveObject;
                public int spawnPositionId;
            }
        }

        /// <summary>
        /// A marker that stands for both a spawn point and an item spawn point. It keeps both
        /// references, removes both from their arena owners when it is removed, and raises an event
        /// when its spawn position is set.
        /// </summary>
        private class SpawnPositionWithItemBuildingObject : Park.BuildingObject {

            private BuildingComplete arenaBuildingComplete;
            private ArenaSpawnPositions.SpawnPosition spawnPosition;
            private ItemsHandler.ItemSpawnPosition itemSpawnPosition;

            public SpawnPositionWithItemBuildingObject(BuildingComplete arenaBuildingComplete, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, ArenaSpawnPositions.SpawnPosition spawnPosition, ItemsHandler.ItemSpawnPosition itemSpawnPosition) {
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, Dir.Right);
                this.arenaBuildingComplete = arenaBuildingComplete;
                SetSpawnPosition(spawnPosition);
                SetItemSpawnPosition(itemSpawnPosition);
                int[,] gridInfo = GetGridInfo(dir);
                // Add to QuadrantSystem
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, GetSize(gridInfo));
            }

            public override Type GetBuildingObjectType() => Type.Arena_SpawnPositionWithItem;

            /// <summary>
            /// Raised by every SetSpawnPosition call. The call made in the constructor cannot reach
            /// anyone, since no handler can attach before construction ends. For a loaded marker,
            /// the first notification therefore comes from the link action that sets the real spawn
            /// position.
            /// </summary>
            public event EventHandler OnSetSpawnPosition;

            private void SetSpawnPosition(ArenaSpawnPositions.SpawnPosition spawnPosition) {
                this.spawnPosition = spawnPosition;

                OnSetSpawnPosition?.Invoke(this, EventArgs.Empty);
            }

            private void SetItemSpawnPosition(ItemsHandler.ItemSpawnPosition itemSpawnPosition) {
                this.itemSpawnPosition = itemSpawnPosition;
            }

            /// <summary>
            /// Returns the current spawn position, which for a loaded marker is null until its link
            /// action has run.
            /// </summary>
            public ArenaSpawnPositions.SpawnPosition GetSpawnPosition() {
                return spawnPosition;
            }

            /// <summary>
            /// Both owners are told in turn, spawn positions first, before the base removal.
            /// </summary>
            public override void RemoveObject() {
                arenaBuildingComplete.arena.GetArenaSpawnPositions().RemoveSpawnPosition(spawnPosition);
                arenaBuildingComplete.arena.itemsHandler.RemoveItemSpawnPosition(itemSpawnPosition);
                base.RemoveObject();
            }

            public override int[,] GetGridInfo() => GetGridInfo_Static(dir);
            public override int[,] GetGridInfo(Dir dir) => GetGridInfo_Static(dir);
            public static int[,] GetGridInfo_Static(Dir dir) {
                int[,] grid = new int[1, 1];
                return RotateGrid(grid, dir);
            }


            /// <summary>
            /// Both references are saved as ids obtained from ObjectReferences.SaveId.
            /// </summary>
            private SaveObject GetSaveObject() {
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject(),
                    spawnPositionId = ObjectReferences.SaveId(spawnPosition),
                    itemSpawnPositionId = ObjectReferences.SaveId(itemSpawnPosition),
                };
            }
            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            /// <summary>
            /// Built with both references null. The single registered action sets the spawn
            /// position first, which raises OnSetSpawnPosition, and then the item spawn position. A
            /// handler of that event therefore sees the item spawn position not yet set on a loaded
            /// marker.
            /// </summary>
            public static SpawnPositionWithItemBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Arena.ObjectReferences objectReferences) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                SpawnPositionWithItemBuildingObject spawnPositionWithItemBuildingObject = new SpawnPositionWithItemBuildingObject(objectReferences.arenaBuildingComplete, buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition, null, null);
                objectReferences.AddLinkReferenceAction(() => {
                    spawnPositionWithItemBuildingObject.SetSpawnPosition(objectReferences.GetSpawnPosition(saveObject.spawnPositionId));
                    spawnPositionWithItemBuildingObject.SetItemSpawnPosition(objectReferences.GetItemSpawnPosition(saveObject.itemSpawnPositionId));
                });
                return spawnPositionWithItemBuildingObject;
            }
            [System.Serializable]
            private struct SaveObject {
                public string type;
                public Park.BuildingObject.BaseSaveObject baseSaveObject;
                public int spawnPositionId;
                public int itemSpawnPositionId;
            }
        }

        /// <summary>
        /// A flag marker. It holds no reference to other arena objects, saves only its type and
        /// base data, and on removal runs only the base removal.
        /// </summary>
        private class FlagPositionBuildingObject : Park.BuildingObject {

            private BuildingComplete arenaBuildingComplete;

            public FlagPositionBuildingObject(BuildingComplete arenaBuildingComplete, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition) {
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, Dir.Right);
                this.arenaBuildingComplete = arenaBuildingComplete;
                int[,] gridInfo = GetGridInfo(dir);
                // Add to QuadrantSystem
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, GetSize(gridInfo));
            }

            public override Type GetBuildingObjectType() => Type.Arena_Flag;

            public override void RemoveObject() {
                base.RemoveObject();
            }

            public override int[,] GetGridInfo() => GetGridInfo_Static(dir);
            public override int[,] GetGridInfo(Dir dir) => GetGridInfo_Static(dir);
            public static int[,] GetGridInfo_Static(Dir dir) {
                int[,] grid = new int[1, 1];
                return RotateGrid(grid, dir);
            }

            private SaveObject GetSaveObject() {
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject(),
                };
            }
            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            /// <summary>
            /// The registered link action is empty, so nothing is linked after construction; the
            /// constructor alone sets the object up.
            /// </summary>
            public static FlagPositionBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Arena.ObjectReferences objectReferences) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                FlagPositionBuildingObject flagPositionBuildingObject = new FlagPositionBuildingObject(objectReferences.arenaBuildingComplete, buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition);
                objectReferences.AddLinkReferenceAction(() => {
                });
                return flagPositionBuildingObject;
            }
            [System.Serializable]
            private struct SaveObject {
                public string type;
                public Park.BuildingObject.BaseSaveObject baseSaveObject;
            }
        }
        private partial class BasePositionBuildingObject : Park.BuildingObject {

            private ArenaTeam arenaTeam;
        }
    }

}

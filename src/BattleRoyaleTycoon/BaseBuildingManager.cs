/*
 * Tracks every placed building in three places at once: a list, a grid quadrant system and a
 * pathfinding grid. It also saves and loads those buildings and any links between them and other
 * logic objects as nested JSON. BaseBuildingManager adds buildings through AddBuildingObject,
 * which places their external walls and raises events. It removes them through RemoveBuilding,
 * which clears grid and pathfinding cells, takes down external walls and puts automatic walls
 * back. Saved links store list indices instead of references. Loading queues actions on
 * BaseObjectReferences that turn those indices back into objects, and they only run when
 * ExecuteLinkReferences is called after everything has loaded.
 */
using static BattleRoyaleTycoon.Park;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon {
    /*
     * Base object for all Logic Object References
     * 
     */
    public class BaseObjectReferences {

        /// <summary>
        /// Must be assigned before GetBuildingObjectId or GetBuildingObjectWithId is called, since
        /// both dereference it directly.
        /// </summary>
        public BaseBuildingManager baseBuildingManager;

        private Action linkReferences;
        private Action linkReferencesLate;

        /// <summary>
        /// Both delegates start as empty lambdas, so ExecuteLinkReferences can invoke them without
        /// a null check even when no action was ever added.
        /// </summary>
        public BaseObjectReferences() {
            linkReferences = () => {
            };
            linkReferencesLate = () => {
            };
        }

        /// <summary>
        /// Actions are combined into one multicast delegate and run in the order they were added.
        /// Nothing removes them, so each later call to ExecuteLinkReferences runs all of them
        /// again.
        /// </summary>
        public void AddLinkReferenceAction(Action linkReferenceAction) {
            linkReferences += linkReferenceAction;
        }
        /// <summary>
        /// Late actions run only after every normal link action has finished, so they can rely on
        /// links resolved in the first pass.
        /// </summary>
        public void AddLinkReferenceLateAction(Action linkReferenceLateAction) {
            linkReferencesLate += linkReferenceLateAction;
        }

        /// <summary>
        /// Call this once every object that saved ids can point to exists.
        /// LogicBuildingLink.Load_Static queues its id resolution here, so links stay null until
        /// this runs.
        /// </summary>
        public void ExecuteLinkReferences() {
            linkReferences();
            linkReferencesLate();
        }

        /// <summary>
        /// The id is the building's position in the manager's list, or -1 if the building is not in
        /// it. A saved id only finds the same building if the list order is the same at load time.
        /// </summary>
        public int GetBuildingObjectId(Park.BuildingObject buildingObject) {
            return baseBuildingManager.GetBuildingObjectIndex(buildingObject);
        }
        /// <summary>
        /// Indexes the list directly, so an id of -1 or any other out-of-range value throws instead
        /// of returning null.
        /// </summary>
        public Park.BuildingObject GetBuildingObjectWithId(int index) {
            return baseBuildingManager.GetBuildingObjectWithIndex(index);
        }
        /// <summary>
        /// The base version logs an error and returns -1. Subclasses override it to give logic
        /// objects the ids that link saves store.
        /// </summary>
        public virtual int GetLogicObjectId(object obj) {
            Debug.LogError("BaseObjectReferences.GetLogicObjectId");
            return -1;
        }
    }

    /*
     * Used to save links between any LogicObject and any BuildingObject
     */
    public class LogicBuildingLinkList<T, TBuildingObject> where T : class where TBuildingObject : Park.BuildingObject {
        /// <summary>
        /// Pairs are kept in insertion order and duplicates are allowed. Both lookups return the
        /// first pair that matches.
        /// </summary>
        List<LogicBuildingLink<T, TBuildingObject>> logicBuildingLinkList;
        public LogicBuildingLinkList() {
            logicBuildingLinkList = new List<LogicBuildingLink<T, TBuildingObject>>();
        }
        public void AddLogicBuildingLink(T obj, TBuildingObject buildingObject) {
            logicBuildingLinkList.Add(new LogicBuildingLink<T, TBuildingObject> { obj = obj, buildingObject = buildingObject });
        }
        /// <summary>
        /// Linear search by reference, since T is constrained to a class. Returns null if the
        /// object has no link.
        /// </summary>
        public TBuildingObject GetBuildingObjectWithLogicObject(T obj) {
            foreach (LogicBuildingLink<T, TBuildingObject> logicBuildingLink in logicBuildingLinkList) {
                if (logicBuildingLink.obj == obj) {
                    return logicBuildingLink.buildingObject;
                }
            }
            return null;
        }
        /// <summary>
        /// Same linear reference search in the other direction, returning null when the building
        /// has no link.
        /// </summary>
        public T GetLogicObjectWithBuildingObject(TBuildingObject buildingObject) {
            foreach (LogicBuildingLink<T, TBuildingObject> logicBuildingLink in logicBuildingLinkList) {
                if (logicBuildingLink.buildingObject == buildingObject) {
                    return logicBuildingLink.obj;
                }
            }
            return null;
        }

        /// <summary>
        /// Each link is serialized by its own Save using the given references, and
        /// MyUtils.Save_List_Json packs the resulting strings into one value.
        /// </summary>
        private LogicBuildingLinkList<T, TBuildingObject>.SaveObject GetSaveObject(BaseObjectReferences objectReferences) {
            return new LogicBuildingLinkList<T, TBuildingObject>.SaveObject {
                logicBuildingLinkListSave = MyUtils.Save_List_Json<LogicBuildingLink<T, TBuildingObject>>(logicBuildingLinkList, (LogicBuildingLink<T, TBuildingObject> t) => t.Save(objectReferences)),
            };
        }
        public string Save(BaseObjectReferences objectReferences) {
            return JsonUtility.ToJson(GetSaveObject(objectReferences));
        }
        /// <summary>
        /// The returned links have null obj and buildingObject until
        /// objectReferences.ExecuteLinkReferences runs the actions queued while they were parsed.
        /// </summary>
        public static LogicBuildingLinkList<T, TBuildingObject> Load_Static(string saveJson, BaseObjectReferences objectReferences, Func<int, T> getObjectWithIdFunc) {
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

            LogicBuildingLinkList<T, TBuildingObject> logicBuildingLinkList = new LogicBuildingLinkList<T, TBuildingObject> {
                logicBuildingLinkList = MyUtils.Load_List_Json<LogicBuildingLink<T, TBuildingObject>>(
                    saveObject.logicBuildingLinkListSave, (string str) => LogicBuildingLink<T, TBuildingObject>.Load_Static(str, objectReferences, getObjectWithIdFunc)
                )
            };
            return logicBuildingLinkList;
        }

        /// <summary>
        /// JsonUtility writes the fields of a serializable type, so the nested list string is
        /// wrapped in this struct to become a JSON object.
        /// </summary>
        [Serializable]
        private struct SaveObject {
            public string logicBuildingLinkListSave;
        }
    }

    /*
     * A link between any LogicObject and any BuildingObject
     */
    public class LogicBuildingLink<T, TBuildingObject> where T : class where TBuildingObject : Park.BuildingObject {
        public T obj;
        public TBuildingObject buildingObject;

        public LogicBuildingLink() { }

        /// <summary>
        /// The logic object is stored as the id from the virtual GetLogicObjectId, and the building
        /// as its index in the manager list. With the base references class, objectId is therefore
        /// always -1.
        /// </summary>
        private SaveObject GetSaveObject(BaseObjectReferences objectReferences) {
            return new SaveObject {
                objectId = objectReferences.GetLogicObjectId(obj),
                buildingObjectId = objectReferences.GetBuildingObjectId(buildingObject),
            };
        }
        public string Save(BaseObjectReferences objectReferences) {
            return JsonUtility.ToJson(GetSaveObject(objectReferences));
        }
        /// <summary>
        /// The link is returned empty and filled in later, because the objects its ids point to may
        /// not be loaded yet when this string is parsed.
        /// </summary>
        public static LogicBuildingLink<T, TBuildingObject> Load_Static(string saveJson, BaseObjectReferences objectReferences, Func<int, T> getObjectWithIdFunc) {
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

            LogicBuildingLink<T, TBuildingObject> logicBuildingLink = new LogicBuildingLink<T, TBuildingObject>();
            // The closure captures the parsed ids and the new link. The "as" cast yields null if
            // the building at that index is not a TBuildingObject.
            objectReferences.AddLinkReferenceAction(() => {
                logicBuildingLink.obj = getObjectWithIdFunc(saveObject.objectId);
                logicBuildingLink.buildingObject = objectReferences.GetBuildingObjectWithId(saveObject.buildingObjectId) as TBuildingObject;
            });
            return logicBuildingLink;
        }

        [Serializable]
        private struct SaveObject {
            public int objectId;
            public int buildingObjectId;
        }

    }

    /*
     * Manages BuildingObject instances and related stuff
     */
    public abstract class BaseBuildingManager {

        /// <summary>
        /// A static event, so it fires for buildings added to any manager instance. Its subscribers
        /// outlive instances until CleanUp clears them.
        /// </summary>
        public static event EventHandler OnAnyBuildingAdded;
        /// <summary>
        /// Wraps subscribing and unsubscribing to the static event. It stays null until Init runs.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnAnyBuildingAdded_SubUnsub;
        static void InitSubUnsub_Static() {
            OnAnyBuildingAdded_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                (EventHandler h) => { OnAnyBuildingAdded += h; },
                (EventHandler h) => { OnAnyBuildingAdded -= h; }
            );
        }
        /// <summary>
        /// Drops every static subscriber and the handler, so handlers from an earlier session do
        /// not keep firing.
        /// </summary>
        public static void CleanUp() {
            OnAnyBuildingAdded_SubUnsub = null;
            OnAnyBuildingAdded = null;
        }
        /// <summary>
        /// Clears before rebuilding, so calling Init again also removes all existing static
        /// subscribers.
        /// </summary>
        public static void Init() {
            CleanUp();
            InitSubUnsub_Static();
        }
        /// <summary>
        /// OnLoad passes the manager as sender. OnBuildingAdded and OnBuildingRemoved pass the
        /// building object itself, with empty args.
        /// </summary>
        public event EventHandler OnLoad;
        public event EventHandler OnBuildingAdded;
        public event EventHandler OnBuildingRemoved;

        [Serializable]
        public struct BaseSaveObject {
            public string buildingObjectListJson;
        }
        /// <summary>
        /// Parsing a building's save JSON into this struct fills only the type field and ignores
        /// the rest. That lets LoadBuildingObject choose a loader before the full parse.
        /// </summary>
        protected struct BuildingObjectTypeIdentifier {
            public string type;
        }

        protected V_IPathfinding pathfinding;
        protected BuildingQuadrantSystem baseBuildingQuadrantSystem;
        protected List<BuildingObject> buildingObjectList;
        protected EntranceBuildingObject entranceBuildingObject;
        protected ExitBuildingObject exitBuildingObject;

        /// <summary>
        /// Must run before any other member is used. The list is created before the surrounding
        /// walls because each wall added goes through AddBuildingObject, which appends to it.
        /// </summary>
        protected void Setup(V_IPathfinding pathfinding, BuildingQuadrantSystem baseBuildingQuadrantSystem, bool addSurroundingWalls) {
            this.pathfinding = pathfinding;
            this.baseBuildingQuadrantSystem = baseBuildingQuadrantSystem;

            buildingObjectList = new List<BuildingObject>();

            // Add surrounding walls
            if (addSurroundingWalls) {
                TryAddSurroundingWalls();
            }
        }

        /// <summary>
        /// The rows cover the full width; the side columns start at y 1 and span height-2, so the
        /// corners are not tried twice. For a 5x4 grid this tries 5+5+2+2 = 14 cells, exactly the
        /// border. Occupied cells are skipped.
        /// </summary>
        void TryAddSurroundingWalls() {
            // Valid and no building
            TryAddWallMultiple(0, 0, GetWidth(), 1);
            TryAddWallMultiple(0, GetHeight() - 1, GetWidth(), 1);
            TryAddWallMultiple(GetWidth() - 1, 1, 1, GetHeight() - 2);
            TryAddWallMultiple(0, 1, 1, GetHeight() - 2);
        }
        public int GetBuildingObjectIndex(BuildingObject buildingObject) {
            return buildingObjectList.IndexOf(buildingObject);
        }
        public BuildingObject GetBuildingObjectWithIndex(int index) {
            return buildingObjectList[index];
        }
        /// <summary>
        /// Reference lookup over the list, so it is linear in the number of buildings.
        /// </summary>
        public bool HasBuildingObject(BuildingObject buildingObject) {
            return buildingObjectList.IndexOf(buildingObject) != -1;
        }
        public BuildingQuadrantSystem GetBaseBuildingQuadrantSystem() {
            return baseBuildingQuadrantSystem;
        }

        /// <summary>
        /// Returns the live list, not a copy. Editing it skips the quadrant system, pathfinding and
        /// events.
        /// </summary>
        public List<BuildingObject> GetBuildingObjectList() {
            return buildingObjectList;
        }
        /// <summary>
        /// "is T" also matches subclasses. A new list is built on each call.
        /// </summary>
        public List<BuildingObject> GetBuildingObjectListOfType<T>() {
            List<BuildingObject> list = new List<BuildingObject>();
            foreach (BuildingObject buildingObject in GetBuildingObjectList()) {
                if (buildingObject is T) {
                    list.Add(buildingObject);
                }
            }
            return list;
        }
        /// <summary>
        /// Converts the world position to its grid cell and reads whatever object occupies that
        /// cell.
        /// </summary>
        public BuildingObject GetBuildingObject(Vector3 worldPosition) {
            MyUtils.PosXY_Int quadrantPosition = GetBuildingQuadrantPosition(worldPosition);
            return GetBaseBuildingQuadrantSystem().GetSingle(quadrantPosition).GetObject();
        }
        public BuildingObject GetBuildingObject(MyUtils.PosXY_Int posXY) {
            return GetBaseBuildingQuadrantSystem().GetSingle(posXY).GetObject();
        }
        /// <summary>
        /// Returns the first match in list order, including subclasses, or null if there is none.
        /// </summary>
        public BuildingObject GetBuildingObject<T>() {
            foreach (BuildingObject buildingObject in GetBuildingObjectList()) {
                if (buildingObject is T) {
                    return buildingObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Border walls are removed before resizing, while the width and height still describe the
        /// old border; otherwise they would be left inside the resized area. Only walls are
        /// removed, and any other building on the border stays. PlaceAutomaticWalls then rebuilds
        /// external walls and the new border.
        /// </summary>
        public void ModifySize(int modifyX, int modifyY) {
            // Remove Walls
            for (int x = 0; x < GetWidth(); x++) {
                RemoveWall(new MyUtils.PosXY_Int(x, 0));
                RemoveWall(new MyUtils.PosXY_Int(x, GetHeight() - 1));
            }
            for (int y = 1; y < GetHeight() - 1; y++) {
                RemoveWall(new MyUtils.PosXY_Int(0, y));
                RemoveWall(new MyUtils.PosXY_Int(GetWidth() - 1, y));
            }

            baseBuildingQuadrantSystem.ModifySize(modifyX, modifyY);

            // Place Walls
            PlaceAutomaticWalls();
        }

        public int GetWidth() { return GetBaseBuildingQuadrantSystem().GetWidth(); }
        public int GetHeight() { return GetBaseBuildingQuadrantSystem().GetHeight(); }
        public Vector3 GetCenterPosition() { return baseBuildingQuadrantSystem.GetCenterPosition(); }
        public Vector3 GetLowerLeftPosition() { return baseBuildingQuadrantSystem.GetLowerLeftPosition(); }
        public Vector3 GetUpperRightPosition() { return baseBuildingQuadrantSystem.GetUpperRightPosition(); }
        public MyUtils.PosXY_Int GetBuildingQuadrantPosition(Vector3 worldPosition) { return baseBuildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition); }
        /// <summary>
        /// Converting world to cell and back snaps the position to that cell's world position.
        /// </summary>
        public Vector3 GetBuildingWorldPositionSnapToQuadrant(Vector3 worldPosition) {
            MyUtils.PosXY_Int quadrantPosition = GetBuildingQuadrantPosition(worldPosition);
            return GetBuildingWorldPositionSnapToQuadrant(quadrantPosition);
        }
        public Vector3 GetBuildingWorldPositionSnapToQuadrant(MyUtils.PosXY_Int quadrantPosition) {
            return baseBuildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantPosition);
        }
        public Vector3 GetBuildingWorldPosition(MyUtils.PosXY_Int quadrantPosition) { return baseBuildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantPosition); }
        public bool IsEmpty(Vector3 worldPosition) { return IsEmpty(GetBuildingQuadrantPosition(worldPosition)); }
        public bool IsEmpty(MyUtils.PosXY_Int posXY) { return baseBuildingQuadrantSystem.IsSingleEmpty(posXY); }
        public bool IsValidAndEmptyWithSize(Vector3 worldPosition, MyUtils.PosXY_Int quadrantSize) { return IsValidAndEmptyWithSize(GetBuildingQuadrantPosition(worldPosition), quadrantSize); }
        public bool IsValidAndEmptyWithSize(MyUtils.PosXY_Int lowerLeftPosXY, MyUtils.PosXY_Int quadrantSize) { return baseBuildingQuadrantSystem.IsValidAndEmptyWithSize(lowerLeftPosXY, quadrantSize); }
        public bool IsValidWithSize(MyUtils.PosXY_Int lowerLeftPosXY, MyUtils.PosXY_Int quadrantSize) { return baseBuildingQuadrantSystem.IsValidWithSize(lowerLeftPosXY, quadrantSize); }

        public bool HasEntranceBuilding() {
            return entranceBuildingObject != null;
        }
        public bool HasExitBuilding() {
            return exitBuildingObject != null;
        }
        public EntranceBuildingObject GetEntranceBuildingObject() {
            return entranceBuildingObject;
        }
        public ExitBuildingObject GetExitBuildingObject() {
            return exitBuildingObject;
        }
        /// <summary>
        /// Worker entry point in order of preference: the exit, then the entrance, then the grid
        /// centre. Subclasses may override it.
        /// </summary>
        public virtual Vector3 GetWorkerPathfindingEntryPosition() {
            // Send them to the exit of the park
            if (HasExitBuilding()) {
                ExitBuildingObject exitBuildingObject = GetExitBuildingObject();
                return exitBuildingObject.GetExitPosition();
            } else if (HasEntranceBuilding()) {
                // Send to the entrance
                EntranceBuildingObject entranceBuildingObject = GetEntranceBuildingObject();
                return entranceBuildingObject.GetEntrancePosition();
            } else {
                return GetCenterPosition();
            }
        }

        /// <summary>
        /// Counts exact runtime type matches only, so subclasses are not counted, unlike
        /// GetBuildingObjectListOfType.
        /// </summary>
        public int GetAmountOfType(Type type) {
            int amount = 0;
            foreach (BuildingObject buildingObject in buildingObjectList) {
                if (buildingObject.GetType() == type) {
                    amount++;
                }
            }
            return amount;
        }
        /// <summary>
        /// Counts by the type value each building reports, not by its C# class.
        /// </summary>
        public int GetAmountOfType(BuildingObject.Type type) {
            int amount = 0;
            foreach (BuildingObject buildingObject in buildingObjectList) {
                if (buildingObject.GetBuildingObjectType() == type) {
                    amount++;
                }
            }
            return amount;
        }

        /// <summary>
        /// Removes whatever occupies the building's anchor cell, with all of RemoveBuilding's wall
        /// handling and events.
        /// </summary>
        public void RemoveBuildingObject(BuildingObject buildingObject) {
            RemoveBuilding(buildingObject.GetQuadrantPosition());
        }

        /// <summary>
        /// The single path for registering a building; it does not place the building in the grid
        /// or pathfinding itself. External wall positions are offsets from the building's anchor
        /// cell. Those walls are added, and raise their own add events, before this building's
        /// events fire.
        /// </summary>
        protected void AddBuildingObject(BuildingObject buildingObject) {
            buildingObjectList.Add(buildingObject);

            if (buildingObject is IHasExternalWalls) {
                // Add walls
                TryAddWalls((buildingObject as IHasExternalWalls).GetExternalWallPositionList(), buildingObject.GetQuadrantPosition().x, buildingObject.GetQuadrantPosition().y);
            }

            if (OnBuildingAdded != null) OnBuildingAdded(buildingObject, EventArgs.Empty);
            if (OnAnyBuildingAdded != null) OnAnyBuildingAdded(buildingObject, EventArgs.Empty);
        }
        /// <summary>
        /// Passed as a callback to the quadrant system, so every wall it creates is also listed and
        /// announced.
        /// </summary>
        protected virtual void AddWallBuildingObject(WallBuildingObject wallObject) {
            // Called when placing a wall in BuildingQuadrantSystem
            AddBuildingObject(wallObject);
        }

        /// <summary>
        /// Unlike TryAddWallMultiple, it does no emptiness check here and leaves validation to the
        /// quadrant system.
        /// </summary>
        public void AddWallMultiple(int x, int y, int width, int height) {
            baseBuildingQuadrantSystem.AddWallMultiple(x, y, width, height, pathfinding, AddWallBuildingObject);
        }
        /// <summary>
        /// Covers x to x+width-1 and y to y+height-1. A width or height of zero or less adds
        /// nothing.
        /// </summary>
        public void TryAddWallMultiple(int x, int y, int width, int height) {
            for (int _x = x; _x < x + width; _x++) {
                for (int _y = y; _y < y + height; _y++) {
                    TryAddWall(_x, _y);
                }
            }
        }
        /// <summary>
        /// Returns false without changes if the cell is outside the grid or occupied.
        /// </summary>
        public bool TryAddWall(int x, int y) {
            if (baseBuildingQuadrantSystem.IsValidAndEmptyWithSize(new MyUtils.PosXY_Int(x, y), new MyUtils.PosXY_Int(1, 1))) {
                baseBuildingQuadrantSystem.AddWall(x, y, pathfinding, AddWallBuildingObject);
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Offsets shift each relative position. For example, a building anchored at (3,2) with a
        /// wall at (-1,0) gets a wall tried at (2,2).
        /// </summary>
        public void TryAddWalls(List<MyUtils.PosXY_Int> wallPositionList, int offsetX = 0, int offsetY = 0) {
            foreach (MyUtils.PosXY_Int wallPosition in wallPositionList) {
                TryAddWall(wallPosition.x + offsetX, wallPosition.y + offsetY);
            }
        }
        /// <summary>
        /// Uses RemoveWall, so a non-wall building at any of these cells is left in place.
        /// </summary>
        public void TryRemoveWalls(List<MyUtils.PosXY_Int> wallPositionList, int offsetX = 0, int offsetY = 0) {
            foreach (MyUtils.PosXY_Int wallPosition in wallPositionList) {
                RemoveWall(new MyUtils.PosXY_Int(wallPosition.x + offsetX, wallPosition.y + offsetY));
            }
        }

        /// <summary>
        /// Every cell the entrance will cover for this direction is cleared first, anchored at the
        /// cell containing the given position. The entrance reference then points to the new
        /// building, and any earlier entrance outside that area stays in the list.
        /// </summary>
        public EntranceBuildingObject AddBuildingEntrance(Vector3 entrancePosition, BuildingObject.Dir buildingDir) {
            MyUtils.PosXY_Int quadrantSystemPosition = baseBuildingQuadrantSystem.GetQuadrantPositionFromWorld(entrancePosition);

            MyUtils.PosXY_Int quadrantSize = BuildingObject.GetSize(EntranceBuildingObject.GetGridInfo_Static(buildingDir));
            for (int x = 0; x < quadrantSize.x; x++) {
                for (int y = 0; y < quadrantSize.y; y++) {
                    RemoveBuilding(quadrantSystemPosition + new MyUtils.PosXY_Int(x, y));
                }
            }

            EntranceBuildingObject entranceBuilding = new EntranceBuildingObject(baseBuildingQuadrantSystem, pathfinding, baseBuildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition), buildingDir);

            SetEntranceBuildingObject(entranceBuilding);

            AddBuildingObject(entranceBuilding);

            return entranceBuilding;
        }
        protected void SetEntranceBuildingObject(EntranceBuildingObject entranceBuildingObject) {
            this.entranceBuildingObject = entranceBuildingObject;
        }
        /// <summary>
        /// Only clears the reference; the building stays in the list, the grid and pathfinding.
        /// </summary>
        public void RemoveEntrance() {
            SetEntranceBuildingObject(null);
        }
        /// <summary>
        /// Same clearing and replacement steps as AddBuildingEntrance, but for the exit reference.
        /// </summary>
        public ExitBuildingObject AddBuildingExit(Vector3 exitPosition, BuildingObject.Dir buildingDir) {
            MyUtils.PosXY_Int quadrantSystemPosition = baseBuildingQuadrantSystem.GetQuadrantPositionFromWorld(exitPosition);

            MyUtils.PosXY_Int quadrantSize = BuildingObject.GetSize(ExitBuildingObject.GetGridInfo_Static(buildingDir));
            for (int x = 0; x < quadrantSize.x; x++) {
                for (int y = 0; y < quadrantSize.y; y++) {
                    RemoveBuilding(quadrantSystemPosition + new MyUtils.PosXY_Int(x, y));
                }
            }

            ExitBuildingObject exitBuilding = new ExitBuildingObject(baseBuildingQuadrantSystem, pathfinding, baseBuildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition), buildingDir);

            SetExitBuildingObject(exitBuilding);

            AddBuildingObject(exitBuilding);

            return exitBuilding;
        }
        protected void SetExitBuildingObject(ExitBuildingObject exitBuildingObject) {
            this.exitBuildingObject = exitBuildingObject;
        }
        /// <summary>
        /// Only clears the reference and leaves the exit building placed.
        /// </summary>
        public void RemoveExit() {
            SetExitBuildingObject(null);
        }

        /// <summary>
        /// Adds at the given cell without checking or clearing it first, unlike the entrance and
        /// exit methods.
        /// </summary>
        public SimpleItemSlotBuildingObject AddItemSlotBuilding(MyUtils.PosXY_Int quadrantSystemPosition, SimpleSlot slot) {
            SimpleItemSlotBuildingObject itemSlotBuildingObject = new SimpleItemSlotBuildingObject(baseBuildingQuadrantSystem, pathfinding, baseBuildingQuadrantSystem.GetWorldPositionFromQuadrant(quadrantSystemPosition), slot);
            AddBuildingObject(itemSlotBuildingObject);
            return itemSlotBuildingObject;
        }
        public List<Vector3> GetNeighbourPositionsToItemSlots(int minimumPositionAmount) {
            return GetNeighbourPositionsToBuildingType<SimpleItemSlotBuildingObject>(minimumPositionAmount);
        }
        /// <summary>
        /// Does nothing unless the occupant of the cell is a wall, so other buildings survive wall
        /// cleanup.
        /// </summary>
        public void RemoveWall(MyUtils.PosXY_Int quadrantSystemPosition) {
            if (HasBuilding(quadrantSystemPosition)) {
                // Something here
                BuildingObject removeObject = baseBuildingQuadrantSystem.GetSingleObject(quadrantSystemPosition);
                if (removeObject is WallBuildingObject) {
                    RemoveBuilding(quadrantSystemPosition);
                }
            }
        }
        public void RemoveBuilding(Vector3 position) {
            RemoveBuilding(baseBuildingQuadrantSystem.GetQuadrantPositionFromWorld(position));
        }
        /// <summary>
        /// Any cell of a multi-cell building finds the whole object. It is removed from the list,
        /// grid and pathfinding, and then its external walls are removed. Removing a non-wall
        /// reruns PlaceAutomaticWalls so border walls and walls shared with other buildings come
        /// back. Removing a wall skips that step; otherwise a border wall would be re-added at
        /// once.
        /// </summary>
        public void RemoveBuilding(MyUtils.PosXY_Int quadrantSystemPosition) {
            if (HasBuilding(quadrantSystemPosition)) {
                // Something here
                BuildingObject removeObject = baseBuildingQuadrantSystem.GetSingleObject(quadrantSystemPosition);
                buildingObjectList.Remove(removeObject);
                removeObject.RemoveObjectWithSizeFromQuadrantSystem(baseBuildingQuadrantSystem);
                removeObject.RemoveObjectWithSizeFromPathfinding(pathfinding);

                if (removeObject is IHasExternalWalls) {
                    TryRemoveWalls((removeObject as IHasExternalWalls).GetExternalWallPositionList(), removeObject.GetQuadrantPosition().x, removeObject.GetQuadrantPosition().y);
                }

                if (!(removeObject is WallBuildingObject)) {
                    // Not a wall, place automatic walls again
                    PlaceAutomaticWalls();
                }


                if (OnBuildingRemoved != null) OnBuildingRemoved(removeObject, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Uses an index loop that rereads Count because adding walls appends to buildingObjectList
        /// during the loop. A foreach would throw on that change, and walls appended during the
        /// loop are checked too.
        /// </summary>
        protected virtual void PlaceAutomaticWalls() {
            // Automatically place external walls for selected buildings
            for (int i = 0; i < buildingObjectList.Count; i++) {
                BuildingObject buildingObject = buildingObjectList[i];
                if (buildingObject is IHasExternalWalls) {
                    TryAddWalls((buildingObject as IHasExternalWalls).GetExternalWallPositionList(), buildingObject.GetQuadrantPosition().x, buildingObject.GetQuadrantPosition().y);
                }
            }
            // Surround
            TryAddSurroundingWalls();
        }
        public bool HasBuilding(Vector3 position) {
            return HasBuilding(baseBuildingQuadrantSystem.GetQuadrantPositionFromWorld(position));
        }
        /// <summary>
        /// A cell counts as occupied whenever the quadrant system does not report it empty.
        /// </summary>
        public bool HasBuilding(MyUtils.PosXY_Int quadrantSystemPosition) {
            return !baseBuildingQuadrantSystem.IsSingleEmpty(quadrantSystemPosition);
        }
        protected void TriggerOnLoad() {
            if (OnLoad != null) OnLoad(this, EventArgs.Empty);
        }
        /// <summary>
        /// Collects world positions of empty cells next to each T building. Positions can repeat
        /// when buildings share a neighbour. A minimum of zero or less returns whatever was found,
        /// possibly an empty list.
        /// </summary>
        public List<Vector3> GetNeighbourPositionsToBuildingType<T>(int minimumPositionAmount) {
            List<Vector3> positionList = new List<Vector3>();
            foreach (BuildingObject buildingObject in buildingObjectList) {
                if (buildingObject is T) {
                    MyUtils.PosXY_Int quadrantPosition = buildingObject.GetQuadrantPosition();
                    List<MyUtils.PosXY_Int> emptyNeighbour = baseBuildingQuadrantSystem.GetEmptyNeighbouringPositions(quadrantPosition, 1);
                    foreach (MyUtils.PosXY_Int empty in emptyNeighbour) {
                        positionList.Add(baseBuildingQuadrantSystem.GetWorldPositionFromQuadrant(empty));
                    }
                }
            }
            if (positionList.Count < minimumPositionAmount) {
                // With nothing found, the fallback cell is any empty cell, then the anchor of the
                // first T building, then (0,0). That one position is repeated
                // minimumPositionAmount times.
                if (positionList.Count <= 0) {
                    // No positions found at all
                    MyUtils.PosXY_Int? anyPosition = baseBuildingQuadrantSystem.GetAnyEmptyPositionNullable();
                    if (anyPosition == null) {
                        foreach (BuildingObject buildingObject in buildingObjectList) {
                            if (buildingObject is T) {
                                anyPosition = buildingObject.GetQuadrantPosition();
                                break;
                            }
                        }
                    }
                    if (anyPosition == null) {
                        anyPosition = new MyUtils.PosXY_Int(0, 0);
                    }
                    for (int i = 0; i < minimumPositionAmount; i++) {
                        positionList.Add(baseBuildingQuadrantSystem.GetWorldPositionFromQuadrant(anyPosition.Value));
                    }

                } else {
                    // Doubles the list until it is large enough, so it can overshoot. For example,
                    // 3 positions with a minimum of 10 become 6, then 12.
                    while (positionList.Count < minimumPositionAmount) {
                        // Has a building, but no empty spots, duplicate
                        positionList.AddRange(positionList);
                    }
                }
            }

            return positionList;
        }
        /// <summary>
        /// Each building is serialized with BuildingObject.Save_Static into one list string, and
        /// its list order is what link ids refer to.
        /// </summary>
        protected BaseSaveObject GetBaseSaveObject() {
            return new BaseSaveObject {
                buildingObjectListJson = MyUtils.Save_List_Json(buildingObjectList, BuildingObject.Save_Static),
            };
        }

        /// <summary>
        /// The base version logs an error and returns null, so a concrete manager has to supply its
        /// own save.
        /// </summary>
        public virtual string Save() {
            Debug.LogError("BaseBuildingManager.Save!");
            return null;
        }
        /// <summary>
        /// Clears the grid, list and references first, then rebuilds the list from JSON. If the
        /// list holds several entrances or exits, the last one wins. OnLoad fires here, but queued
        /// link actions only run when the caller invokes ExecuteLinkReferences.
        /// </summary>
        public virtual void Load(BaseSaveObject baseSaveObject, BaseObjectReferences baseObjectReferences) {
            // Clear
            baseBuildingQuadrantSystem.Clear();
            buildingObjectList.Clear();
            SetEntranceBuildingObject(null);
            SetExitBuildingObject(null);

            buildingObjectList = MyUtils.Load_List_Json<BuildingObject>(baseSaveObject.buildingObjectListJson, (string s) => LoadBuildingObject(s, baseObjectReferences));

            // Set important references
            foreach (BuildingObject buildingObject in buildingObjectList) {
                if (buildingObject is EntranceBuildingObject) {
                    SetEntranceBuildingObject(buildingObject as EntranceBuildingObject);
                }
                if (buildingObject is ExitBuildingObject) {
                    SetExitBuildingObject(buildingObject as ExitBuildingObject);
                }
            }

            // Let others know we are done loading
            TriggerOnLoad();
        }
        /// <summary>
        /// Dispatches on the saved type string, which must exactly equal the class name. Unknown
        /// types return null; subclasses can override this to handle more building types.
        /// </summary>
        protected virtual BuildingObject LoadBuildingObject(string saveJson, BaseObjectReferences baseObjectReferences) {
            BuildingObjectTypeIdentifier typeIdentifier = JsonUtility.FromJson<BuildingObjectTypeIdentifier>(saveJson);

            if (nameof(WallBuildingObject) == typeIdentifier.type) {
                return WallBuildingObject.Load(saveJson, baseBuildingQuadrantSystem, pathfinding);
            } else if (nameof(EntranceBuildingObject) == typeIdentifier.type) {
                return EntranceBuildingObject.Load(saveJson, baseBuildingQuadrantSystem, pathfinding);
            } else if (nameof(ExitBuildingObject) == typeIdentifier.type) {
                return ExitBuildingObject.Load(saveJson, baseBuildingQuadrantSystem, pathfinding);
            }
            return null;
        }
    }
}

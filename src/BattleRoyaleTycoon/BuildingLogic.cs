/*
 * Runs the service side of the park's simple buildings and builds their grids. BuildingLogic holds
 * workers and the guests being served. A guest added through AddGuest pays goldCost at once and
 * gets a GuestVisit, which walks it in, waits the service time, fills the building's need and
 * walks it out; the visit then ends and OnCanReceiveGuests fires. BuildingCompleteBase creates the
 * pathfinding grid, a ParkBuildingManager and, when guests are allowed, a waiting queue. It passes
 * them to the base Setup, then sets up the logic and registers itself with the park. Save and load
 * nest one JSON string per part.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /*
     * Logic shared by the park buildings other than the Arena: the workers it holds and the
     * guests it serves. A guest pays the price on entering, is served for a while, has its need
     * filled and walks out.
     * */
    public abstract class BuildingLogic : IWorkerHolder, IHasEntranceAndExitPositions, IQueueBuildingManager_Building {

        /// <summary>
        /// Fires when a worker is added or a visit ends, the moments when CanAddGuest may have
        /// turned true.
        /// </summary>
        public event EventHandler OnCanReceiveGuests;
        /// <summary>
        /// Carries the guest whose visit has just ended.
        /// </summary>
        public event EventHandler<GuestEventArgs> OnGuestLeft;

        /// <summary>
        /// The price charged for each guest visit and paid to the bank in AddGuest.
        /// BuildingCompleteBase raises or lowers it in steps of 100.
        /// </summary>
        public GoldCost goldCost;
        /// <summary>
        /// Records each sale together with the guest's waiting-queue ticks.
        /// </summary>
        public DataLog dataLog;
        protected BaseBuildingComplete buildingComplete;
        /// <summary>
        /// Set in Setup. The entrance and exit start at the centre until SetEntrancePosition and
        /// SetExitPosition move them.
        /// </summary>
        protected Vector3 centerPosition;
        protected Vector3 entrancePosition;
        protected Vector3 exitPosition;
        /// <summary>
        /// Pairs each worker with the logic added to it, so RemoveWorker takes off exactly that
        /// logic.
        /// </summary>
        private List<WorkerTuple> workerTupleList = new List<WorkerTuple>();
        /// <summary>
        /// One entry per guest inside; its count is what GetGuestCountMax limits.
        /// </summary>
        private List<GuestVisit> guestVisitList = new List<GuestVisit>();

        private class WorkerTuple {
            public Worker worker;
            public V_IObjectActiveLogic workerLogic;
        }

        /// <summary>
        /// Each subclass passes its price; for example, Bathroom passes 100.
        /// </summary>
        protected BuildingLogic(int goldCostAmount) {
            goldCost = new GoldCost(goldCostAmount);
            dataLog = new DataLog();
        }

        /// <summary>
        /// Must run before any guest or worker arrives, because GuestVisit and StayLogic read the
        /// positions set here.
        /// </summary>
        public virtual void Setup(BaseBuildingComplete buildingComplete, BaseBuildingManager buildingManager) {
            this.buildingComplete = buildingComplete;
            centerPosition = buildingManager.GetCenterPosition();
            entrancePosition = centerPosition;
            exitPosition = centerPosition;
        }

        public abstract int GetWorkerCountMax();
        public abstract int GetGuestCountMax();

        /// <summary>
        /// The need a visit fills; null when guests do not come for a need.
        /// </summary>
        protected virtual Guest.Need.Type? GetSolvedNeedType() => null;
        /// <summary>
        /// Seconds a guest is served. Subclasses may override it; Bathroom returns 5.
        /// </summary>
        protected virtual float GetServiceTime() => 3f;

        /// <summary>
        /// Null means the building keeps no item slots. TryAddItemSlot calls AddSlot on this
        /// result.
        /// </summary>
        public virtual SimpleItemSlotContainer GetSimpleItemSlotContainer() => null;

        /// <summary>
        /// The building object of an item slot placed in this building.
        /// </summary>
        public virtual BuildingObject CreateItemSlotBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, SimpleSlot slot) {
            return new SimpleItemSlotBuildingObject(buildingQuadrantSystem, pathfinding, worldPosition, slot);
        }

        public int GetGuestCountInside() => guestVisitList.Count;

        public void SetEntrancePosition(Vector3 vec) { entrancePosition = vec; }
        public void SetExitPosition(Vector3 vec) { exitPosition = vec; }

        #region Workers
        /// <summary>
        /// NeedsWorker and CanAddWorker share one rule: fewer workers than GetWorkerCountMax. With
        /// a maximum of 0, both are always false.
        /// </summary>
        public bool NeedsWorker() => workerTupleList.Count < GetWorkerCountMax();
        public bool CanAddWorker() => workerTupleList.Count < GetWorkerCountMax();
        public int GetWorkerAmount() => workerTupleList.Count;
        /// <summary>
        /// Always false, so no worker held here is ever reported as available.
        /// </summary>
        public bool IsWorkerAvailable(Worker worker) => false;

        public void AddWorker(Worker worker) {
            V_IObjectActiveLogic workerLogic = CreateWorkerLogic(worker);
            worker.AddAILogic(workerLogic);
            workerTupleList.Add(new WorkerTuple { worker = worker, workerLogic = workerLogic });
            // A first worker can open the building to guests, so listeners are told to check
            // CanAddGuest again.
            OnCanReceiveGuests?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// By default the worker walks to the middle of the building and stays there.
        /// </summary>
        protected virtual V_IObjectActiveLogic CreateWorkerLogic(Worker worker) {
            return new StayLogic(worker.GetVObject(), centerPosition);
        }

        /// <summary>
        /// A worker that is not in the list is ignored.
        /// </summary>
        public void RemoveWorker(Worker worker) {
            foreach (WorkerTuple workerTuple in workerTupleList) {
                if (workerTuple.worker == worker) {
                    // The return right after Remove ends the loop, so the list is never iterated
                    // after it has changed, which would throw.
                    workerTupleList.Remove(workerTuple);
                    worker.RemoveAILogic(workerTuple.workerLogic);
                    return;
                }
            }
        }

        /// <summary>
        /// Takes the most recently added worker. With an empty list, it returns false and a null
        /// worker.
        /// </summary>
        public bool TryRemoveAnyWorker(out Worker worker) {
            if (workerTupleList.Count == 0) {
                worker = null;
                return false;
            }
            worker = workerTupleList[workerTupleList.Count - 1].worker;
            RemoveWorker(worker);
            return true;
        }
        #endregion

        #region Guests
        /// <summary>
        /// A building that needs workers serves only while it has one.
        /// </summary>
        public bool CanAddGuest() {
            // For example, a Bathroom (2 guests, 0 workers) takes guests while fewer than 2 are
            // inside. A building with workers also needs at least one hired.
            return guestVisitList.Count < GetGuestCountMax() && (GetWorkerCountMax() == 0 || workerTupleList.Count > 0);
        }

        public void AddGuest(Guest guest) {
            // The guest pays on entry, before any service time passes.
            Bank.AddGoldAmount(goldCost);
            dataLog.AddSale(goldCost, guest.waitingQueueHandler.GetWaitingQueueTicks());
            Popup.Create(guest.GetVObject(), Popup.Icon.Money);

            // The visit's constructor starts the walk in at once.
            GuestVisit guestVisit = new GuestVisit(this, guest);
            guestVisitList.Add(guestVisit);
            // The visit removes itself from both the list and the guest in GuestVisitDone.
            guest.AddAILogic(guestVisit);
        }

        /// <summary>
        /// Called by the visit when the guest reaches the exit. OnGuestLeft fires first, then
        /// OnCanReceiveGuests, since a place is now free.
        /// </summary>
        private void GuestVisitDone(GuestVisit guestVisit) {
            guestVisitList.Remove(guestVisit);
            guestVisit.guest.RemoveAILogic(guestVisit);
            OnGuestLeft?.Invoke(this, new GuestEventArgs { guest = guestVisit.guest });
            OnCanReceiveGuests?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The guest walks in, is served for the service time, then walks to the exit. A walk
        /// that cannot reach its point goes on as if it had arrived.
        /// </summary>
        private class GuestVisit : V_IObjectActiveLogic {
            public Guest guest;
            private BuildingLogic buildingLogic;
            /// <summary>
            /// Negative means the guest is not being served, both during the walk in and after
            /// service. It is set to the service time on arrival.
            /// </summary>
            private float serviceTimer = -1f;

            public GuestVisit(BuildingLogic buildingLogic, Guest guest) {
                this.buildingLogic = buildingLogic;
                this.guest = guest;
                MoveTo(buildingLogic.entrancePosition, () => serviceTimer = buildingLogic.GetServiceTime());
            }

            private void MoveTo(Vector3 position, Action onDone) {
                guest.GetVObject().GetLogic<V_ObjectWalkerAnimated>().MoveTo(position, 2f, null, (Vector3 p) => onDone(), (Vector3 p) => onDone());
            }

            public void Update(float deltaTime) {
                // Nothing to do while the guest is walking.
                if (serviceTimer < 0f) return;
                serviceTimer -= deltaTime;
                // Crossing zero ends the service. The timer then stays negative, so the need is
                // filled and the exit walk started only once. For example, 5 s at 0.02 s per frame
                // lasts 250 updates.
                if (serviceTimer < 0f) {
                    Guest.Need.Type? needType = buildingLogic.GetSolvedNeedType();
                    // Adds the full AMOUNT_MAX; any capping is left to Need.AddAmount.
                    if (needType != null) GetNeed(needType.Value).AddAmount(Guest.Need.AMOUNT_MAX);
                    MoveTo(buildingLogic.exitPosition, () => buildingLogic.GuestVisitDone(this));
                }
            }

            private Guest.Need GetNeed(Guest.Need.Type needType) {
                switch (needType) {
                // The default case falls through to Hunger, so an unlisted need type fills hunger.
                default:
                case Guest.Need.Type.Hunger: return guest.needs.hungerNeed;
                case Guest.Need.Type.Thirst: return guest.needs.thirstNeed;
                case Guest.Need.Type.Bladder: return guest.needs.bladderNeed;
                case Guest.Need.Type.Excitement: return guest.needs.excitementNeed;
                case Guest.Need.Type.Energy: return guest.needs.energyNeed;
                }
            }

            /// <summary>
            /// The visit runs whether or not it is the active super logic, so the service timer
            /// keeps counting in both cases.
            /// </summary>
            public void UpdateAsSuperLogicActive(float deltaTime) { Update(deltaTime); }
            public void UpdateAsSuperLogicInactive(float deltaTime) { Update(deltaTime); }
        }
        #endregion

        /// <summary>
        /// Walks the unit to a position once and keeps it there.
        /// </summary>
        protected class StayLogic : V_IObjectActiveLogic {
            /// <summary>
            /// The walk is ordered once here and Update does nothing, so a unit moved away
            /// afterwards is not sent back.
            /// </summary>
            public StayLogic(V_Object vObject, Vector3 position) {
                vObject.GetLogic<V_ObjectWalkerAnimated>().MoveTo(position, 2f, null, null, null);
            }
            public void Update(float deltaTime) { }
            public void UpdateAsSuperLogicActive(float deltaTime) { }
            public void UpdateAsSuperLogicInactive(float deltaTime) { }
        }

        /// <summary>
        /// Only the workers are kept: loaded workers leave transport and come back here.
        /// </summary>
        public string Save() {
            // Each entry is the worker's SaveId, written as a string.
            return MyUtils.Save_List_Json(workerTupleList, (WorkerTuple workerTuple) => "" + workerTuple.worker.SaveId());
        }

        public void Load(string saveJson) {
            // Each loaded worker is taken off transport, pointed at this holder and added, which
            // also gives it the stay logic and fires OnCanReceiveGuests.
            Worker.LoadIdList(saveJson, (Worker worker) => {
                TransportManager.RemoveWorker(worker);
                worker.SetWorkerHolder(this);
                AddWorker(worker);
            });
        }


        /*
         * The Building Complete of these buildings: its own grid with entrance and exit, and a
         * waiting queue when guests come in.
         * */
        public abstract class BuildingCompleteBase : BaseBuildingComplete {

            /// <summary>
            /// The logic, held as the base type, answers every building-specific question.
            /// </summary>
            private BuildingLogic buildingLogicBase;
            private ParkBuildingManager buildingManager;
            private QueueBuildingManager queueBuildingManager;
            private Vector3 lowerLeftPosition;
            private Vector3 upperRightPosition;

            /// <summary>
            /// hasWeaponType adds a BuildingWeaponType part; Bathroom passes false.
            /// </summary>
            protected BuildingCompleteBase(BuildingsHandler.BuildingType buildingType, Vector3 lowerLeftPosition, Vector3 upperRightPosition, BuildingLogic buildingLogic, bool hasWeaponType) {
                this.lowerLeftPosition = lowerLeftPosition;
                this.upperRightPosition = upperRightPosition;
                buildingLogicBase = buildingLogic;
                // The pathfinding grid and the manager use the same cell size, so their cells line
                // up.
                V_IPathfinding pathfinding = CreateGridPathfinding(5f, lowerLeftPosition, upperRightPosition, true, false);
                buildingManager = new ParkBuildingManager(pathfinding, 5f, lowerLeftPosition, upperRightPosition);
                // A building with no guest capacity gets no queue. Save, Load and
                // AreBuildingRequirementsFulfilled all handle the null.
                if (buildingLogic.GetGuestCountMax() > 0) {
                    queueBuildingManager = new QueueBuildingManager(null, buildingLogic);
                }
                // The logic object is passed three times, plus its dataLog, since it implements
                // the interfaces the base Setup asks for.
                Setup(buildingType, pathfinding, buildingManager, new ParkBuildingVisualHandler(buildingManager), queueBuildingManager,
                    buildingLogic, buildingLogic, hasWeaponType ? new BuildingWeaponType() : null, buildingLogic.dataLog, buildingLogic);
                // The logic is set up after the base Setup and takes the manager's centre as its
                // entrance, exit and worker stand point.
                buildingLogic.Setup(this, buildingManager);

                // Registered last, so the park's list holds only fully built buildings. SaveAll
                // reads that list.
                Park.buildingsHandler.AddBuilding(buildingType, this);
            }

            protected override SimpleItemSlotContainer GetSimpleItemSlotContainer() => buildingLogicBase.GetSimpleItemSlotContainer();

            public override int GetWorkerCount() => buildingLogicBase.GetWorkerAmount();
            public override int GetGuestCountInside() => buildingLogicBase.GetGuestCountInside();
            public override GoldCost GetGoldCost() => buildingLogicBase.goldCost;

            /// <summary>
            /// Places one of the building's own objects on a free cell inside it when the bank pays
            /// its cost.
            /// </summary>
            public void TryAddBuildingObject(Vector3 worldPosition, GoldCost goldCost, Func<BuildingQuadrantSystem, V_IPathfinding, Vector3, BuildingObject> createBuildingObject) {
                // Snapped to the building's own grid, not the park's.
                worldPosition = buildingManager.GetBuildingWorldPositionSnapToQuadrant(worldPosition);
                // An occupied or outside cell returns silently; only an unaffordable object shows
                // a warning.
                if (!buildingManager.IsValidAndEmptyWithSize(worldPosition, new MyUtils.PosXY_Int(1, 1))) return;
                if (!Bank.TrySpendGoldCost(goldCost)) {
                    CodeMonkey.Utils.Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.CannotAfford, goldCost.ToString()), 2f, false);
                    return;
                }
                // The factory gets the building's quadrant system and pathfinding, so the object
                // sits on the building's grid.
                buildingManager.AddBuildingObjectToList(createBuildingObject(buildingManager.GetBaseBuildingQuadrantSystem(), GetPathfinding(), worldPosition));
            }

            /// <summary>
            /// An item slot at the slot price; the building's container asks for an item for it.
            /// </summary>
            public void TryAddItemSlot(Vector3 worldPosition) {
                // The slot is added to the container only inside the factory, which runs after the
                // position check and the payment. A refused placement therefore adds no slot.
                TryAddBuildingObject(worldPosition, GetBuyItemSlotCost(), (BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 position) =>
                    buildingLogicBase.CreateItemSlotBuildingObject(buildingQuadrantSystem, pathfinding, position, GetSimpleItemSlotContainer().AddSlot(position)));
            }

            public void IncreaseCost() {
                // The price rises by 100 gold per visit.
                buildingLogicBase.goldCost += 100;
            }

            public void DecreaseCost() {
                // Lowers only from 100 upwards, so the price never drops below 0: 150 becomes 50,
                // while 50 stays 50.
                if (buildingLogicBase.goldCost.amount >= 100) buildingLogicBase.goldCost += -100;
            }

            /// <summary>
            /// Guests need an entrance with its queue, and a worker when the building has
            /// workers.
            /// </summary>
            public override bool AreBuildingRequirementsFulfilled() {
                // For example, a Bathroom allows guests and has no workers, so it needs only an
                // entrance and a queue.
                return (buildingLogicBase.GetGuestCountMax() == 0 || (HasEntrance() && GetWaitingQueue() != null))
                    && (buildingLogicBase.GetWorkerCountMax() == 0 || GetWorkerCount() > 0);
            }

            /// <summary>
            /// Lists each missing part on its own line, or returns an empty string when nothing is
            /// missing.
            /// </summary>
            public override string GetMissingRequirementsString() {
                string str = string.Empty;
                if (buildingLogicBase.GetGuestCountMax() > 0 && !HasEntrance()) {
                    str += BRT_Localization.GetString(BRT_Localization.Key.Entrance) + "\n";
                }
                if (buildingLogicBase.GetWorkerCountMax() > 0 && GetWorkerCount() == 0) {
                    str += BRT_Localization.GetString(BRT_Localization.Key.Workers) + "\n";
                }
                return str;
            }

            /// <summary>
            /// JsonUtility writes the public fields of this serializable struct. Nested parts are
            /// stored as their own JSON strings.
            /// </summary>
            [Serializable]
            private struct SaveObject {
                public Vector3 lowerLeftPosition;
                public Vector3 upperRightPosition;
                public string buildingManagerSave;
                public string queueBuildingManagerSave;
                public int goldCostAmount;
                public OpenState openState;
                public string buildingWeaponTypeSave;
                public string buildingLogicSave;
            }

            private string Save() {
                return JsonUtility.ToJson(new SaveObject {
                    lowerLeftPosition = lowerLeftPosition,
                    upperRightPosition = upperRightPosition,
                    buildingManagerSave = buildingManager.Save(),
                    queueBuildingManagerSave = queueBuildingManager == null ? string.Empty : queueBuildingManager.Save(),
                    goldCostAmount = buildingLogicBase.goldCost.amount,
                    openState = GetOpenState(),
                    buildingWeaponTypeSave = buildingWeaponType == null ? string.Empty : buildingWeaponType.Save(),
                    buildingLogicSave = buildingLogicBase.Save(),
                });
            }

            /// <summary>
            /// The grid is restored before the logic's workers, and the building opens for guests
            /// last, once everything else is back.
            /// </summary>
            private void Load(SaveObject saveObject) {
                buildingManager.Load(saveObject.buildingManagerSave);
                if (queueBuildingManager != null) queueBuildingManager.Load(saveObject.queueBuildingManagerSave);
                // A new GoldCost built from the saved amount replaces the constructor's default
                // price.
                buildingLogicBase.goldCost = new GoldCost(saveObject.goldCostAmount);
                if (buildingWeaponType != null) buildingWeaponType.Load(saveObject.buildingWeaponTypeSave);
                buildingLogicBase.Load(saveObject.buildingLogicSave);
                // Only an Open saved state is restored; any other state keeps the new building's
                // default.
                if (saveObject.openState == OpenState.Open) SetOpenForGuests();
            }

            protected static string SaveAll(BuildingsHandler.BuildingType buildingType) {
                // The list holds BaseBuildingComplete, so each entry is cast back to reach the
                // private Save.
                return MyUtils.Save_List_Json(Park.buildingsHandler.GetBuildingCompleteList(buildingType), (BaseBuildingComplete b) => (b as BuildingCompleteBase).Save());
            }

            /// <summary>
            /// Each saved building is created again where it stood, then gets its saved state.
            /// </summary>
            protected static void LoadAll(string saveString, Func<Vector3, Vector3, BuildingCompleteBase> create) {
                MyUtils.Load_List_Json(saveString, (string saveJson) => {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    // create is a subclass's Create, which registers the building in its
                    // constructor before Load restores its state.
                    BuildingCompleteBase buildingComplete = create(saveObject.lowerLeftPosition, saveObject.upperRightPosition);
                    buildingComplete.Load(saveObject);
                    return buildingComplete;
                });
            }
        }
    }

    /*
     * Grid of one park building: walls around it, entrance, exit and its own objects.
     * */
    public class ParkBuildingManager : BaseBuildingManager {

        public ParkBuildingManager(V_IPathfinding pathfinding, float quadrantSize, Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
            // The quadrant system spans the building's own corners, not the whole park.
            Setup(pathfinding, new BuildingQuadrantSystem(quadrantSize, lowerLeftPosition, upperRightPosition), true);
        }

        public void AddBuildingObjectToList(BuildingObject buildingObject) {
            AddBuildingObject(buildingObject);
        }

        public override string Save() {
            return JsonUtility.ToJson(GetBaseSaveObject());
        }

        [Serializable]
        private struct SaveObject {
            public string type;
            public BuildingObject.BaseSaveObject baseSaveObject;
        }

        /// <summary>
        /// Loaded item slots come back without their slot, as SimpleItemSlotBuildingObject.Load
        /// gives them.
        /// </summary>
        protected override BuildingObject LoadBuildingObject(string saveJson, BaseObjectReferences baseObjectReferences) {
            // Read only for the type name and world position; the full JSON goes on to the type's
            // own loader where one exists.
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
            switch (saveObject.type) {
            case nameof(Workshop.WorkbenchBuildingObject): return Workshop.WorkbenchBuildingObject.Load(saveJson, baseBuildingQuadrantSystem, pathfinding);
            // Lanes keep only their position and are created again there.
            case nameof(TargetPractice.LaneBuildingObject): return new TargetPractice.LaneBuildingObject(baseBuildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition);
            case nameof(SimpleItemSlotBuildingObject): return SimpleItemSlotBuildingObject.Load(saveJson, baseBuildingQuadrantSystem, pathfinding, baseObjectReferences);
            // Workshop item slots are rebuilt from their position with a null slot.
            case nameof(Workshop.ItemSlotBuildingObject): return new Workshop.ItemSlotBuildingObject(baseBuildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition, null);
            }
            // Any other type falls back to the base loader.
            return base.LoadBuildingObject(saveJson, baseObjectReferences);
        }

        public void Load(string saveJson) {
            // References between loaded objects are gathered during Load and linked once all
            // objects exist.
            BaseObjectReferences baseObjectReferences = new BaseObjectReferences { baseBuildingManager = this };
            Load(JsonUtility.FromJson<BaseSaveObject>(saveJson), baseObjectReferences);
            baseObjectReferences.ExecuteLinkReferences();
        }
    }

    public class ParkBuildingVisualHandler : BaseVisualHandler {
        public ParkBuildingVisualHandler(BaseBuildingManager baseBuildingManager) {
            // Draws the building's own grid from the manager and its quadrant system.
            Setup(baseBuildingManager, baseBuildingManager.GetBaseBuildingQuadrantSystem());
        }
    }
}

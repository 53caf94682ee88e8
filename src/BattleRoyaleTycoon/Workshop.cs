/*
 * Runs a repair building: its item slots pull worn park items in by transport, and workers take
 * one at a time to a workbench. RequestOrder pairs a free workbench with a slot holding a worn
 * item not already in repair and reserves both in two lists. The order's return action frees them
 * and queues a transport of the item to the closest warehouse with room. WorkshopItem.RepairItem
 * reports each item that reaches full durability to its workshop, which counts it in the month's
 * log and raises a static event. Setup must run before RequestOrder, since it stores the building
 * manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /*
     * Workshop: its slots take in the park's worn items, workers repair them at the workbenches
     * and the repaired items go back to a warehouse.
     * */
    public class Workshop : BuildingLogic {

        /// <summary>
        /// Static, so one subscription hears full repairs from every workshop.
        /// </summary>
        public static event EventHandler OnAnyItemFullyRepaired;
        /// <summary>
        /// Wraps adding and removing handlers on the static event in one object, for code that
        /// subscribes through it.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnAnyItemFullyRepaired_SubUnsub =
            new MyUtils.EventHandlerClass.SubUnsubHandler(h => OnAnyItemFullyRepaired += h, h => OnAnyItemFullyRepaired -= h);

        private BaseBuildingManager buildingManager;
        private SimpleItemSlotContainer itemSlotContainer;
        private WorkshopDataLog workshopDataLog;
        /// <summary>
        /// Slots and benches held by an order in progress; an entry stays until that order's return
        /// action runs, and RequestOrder skips held ones, so two orders never share an item or a
        /// bench.
        /// </summary>
        private List<SimpleSlot> slotInRepairList = new List<SimpleSlot>();
        private List<WorkbenchBuildingObject> workbenchInUseList = new List<WorkbenchBuildingObject>();

        public Workshop() : base(0) {
            workshopDataLog = new WorkshopDataLog();
            // The same object goes to the base dataLog, so the base sees the counts this class
            // writes through workshopDataLog.
            dataLog = workshopDataLog;
            itemSlotContainer = new WorkshopItemSlotContainer();
        }

        public override int GetWorkerCountMax() => 4;
        public override int GetGuestCountMax() => 0;
        public override SimpleItemSlotContainer GetSimpleItemSlotContainer() => itemSlotContainer;

        /// <summary>
        /// Slots are built as this workshop's own slot type, so they report Workshop_ItemSlot.
        /// </summary>
        public override BuildingObject CreateItemSlotBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, SimpleSlot slot) {
            return new ItemSlotBuildingObject(buildingQuadrantSystem, pathfinding, worldPosition, slot);
        }

        /// <summary>
        /// A new workshop has a workbench in its lower left corner and two slots along its top.
        /// </summary>
        public override void Setup(BaseBuildingComplete buildingComplete, BaseBuildingManager buildingManager) {
            base.Setup(buildingComplete, buildingManager);
            // Kept for RequestOrder, which finds the workbenches through it.
            this.buildingManager = buildingManager;
            (buildingManager as ParkBuildingManager).AddBuildingObjectToList(new WorkbenchBuildingObject(buildingManager.GetBaseBuildingQuadrantSystem(), buildingComplete.GetPathfinding(), buildingManager.GetBuildingWorldPosition(new MyUtils.PosXY_Int(1, 2))));
            // Height-2 is the second row from the top; in a 6-high building both slots sit on row
            // 4, at x 1 and x 2.
            itemSlotContainer.AddSlot(buildingManager.GetBuildingWorldPosition(new MyUtils.PosXY_Int(1, buildingManager.GetHeight() - 2)));
            itemSlotContainer.AddSlot(buildingManager.GetBuildingWorldPosition(new MyUtils.PosXY_Int(2, buildingManager.GetHeight() - 2)));
        }

        protected override V_IObjectActiveLogic CreateWorkerLogic(Worker worker) {
            V_Object workerObject = worker.GetVObject();
            V_ObjectLogic_WorkerWorkshop workerWorkshop = new V_ObjectLogic_WorkerWorkshop(workerObject, workerObject.GetLogic<V_ItemHolder>(), workerObject.GetLogic<V_ObjectWalkerAnimated>(), workerObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), this);
            // The worker waits at the building's centre until it gets an order.
            workerWorkshop.SetIdlePosition(centerPosition);
            workerWorkshop.GoToIdlePosition();
            return workerWorkshop;
        }

        /// <summary>
        /// Gives the worker a worn item that sits in a slot and a free workbench, or null to wait.
        /// </summary>
        public void RequestOrder(V_ObjectLogic_WorkerWorkshop workerWorkshop) {
            WorkbenchBuildingObject workbench = null;
            // The loop never stops early, so the last free workbench in list order wins; the slot
            // search below works the same way.
            foreach (BuildingObject buildingObject in buildingManager.GetBuildingObjectListOfType<WorkbenchBuildingObject>()) {
                if (!workbenchInUseList.Contains(buildingObject as WorkbenchBuildingObject)) workbench = buildingObject as WorkbenchBuildingObject;
            }
            SimpleSlot slot = null;
            foreach (SimpleSlot simpleSlot in itemSlotContainer.itemSlotContainer.GetSlotList()) {
                // A durability percent below 1 means not fully repaired; empty slots and slots
                // already in repair are passed over.
                if (simpleSlot.HasItemInSlot() && !slotInRepairList.Contains(simpleSlot) && simpleSlot.item.GetVItem().GetDurabilityPercent() < 1f) slot = simpleSlot;
            }
            // ExecuteOrder(null) tells the worker there is no work now, and nothing gets reserved.
            if (workbench == null || slot == null) {
                workerWorkshop.ExecuteOrder(null);
                return;
            }

            slotInRepairList.Add(slot);
            workbenchInUseList.Add(workbench);
            // Captured here, so the return action moves this item rather than whatever the slot
            // holds later.
            Park.Item parkItem = slot.item.GetParkItem();
            workerWorkshop.ExecuteOrder(new Task.RepairItem {
                item = new WorkshopItem(parkItem, this),
                itemSlotPosition = slot.position,
                workbench = workbench,
                itemReturnedToSlotAction = () => {
                    // Both reservations are freed before the transport is queued, so the slot and
                    // bench are open to the next RequestOrder.
                    slotInRepairList.Remove(slot);
                    workbenchInUseList.Remove(workbench);
                    // Asked again until the item may move and a warehouse has room.
                    TransportManager.EnqueueTask(() => {
                        if (!parkItem.CanBeTransported()) return null;
                        Warehouse warehouse = Warehouse.BuildingComplete.GetClosestWarehouseWithEmptySlot(parkItem.GetPosition());
                        if (warehouse == null) return null;
                        // When delivered, the item goes to the chosen warehouse container's
                        // AddItem.
                        return TransportManager.Task.ItemToPosition.CreateTakeAndAdd<SimpleItem>(parkItem, warehouse.itemSlotContainer.AddItem);
                    });
                },
            });
        }

        private void ItemFullyRepaired() {
            // The last entry is the current month, since WorkshopDataLog appends a new zero at
            // each month change.
            workshopDataLog.itemsRepairedCountList[workshopDataLog.itemsRepairedCountList.Count - 1]++;
            OnAnyItemFullyRepaired?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// RepairItem is the one Task type here; RequestOrder fills it and passes it to
        /// ExecuteOrder.
        /// </summary>
        public abstract class Task {
            public class RepairItem : Task {
                public WorkshopItem item;
                public Vector3 itemSlotPosition;
                public WorkbenchBuildingObject workbench;
                /// <summary>
                /// Filled by RequestOrder to release its reservations and send the item to a
                /// warehouse.
                /// </summary>
                public Action itemReturnedToSlotAction;
            }
        }

        public class WorkshopItem : ItemBase {
            private Workshop workshop;

            /// <summary>
            /// Holds its workshop, so a finished repair is counted by the workshop that made the
            /// order.
            /// </summary>
            public WorkshopItem(Park.Item parkItem, Workshop workshop) : base(parkItem) {
                this.workshop = workshop;
            }

            public void SetItemHolderOffsetPosition(Vector3 itemHolderOffset) {
                parkItem.SetItemHolderOffsetPosition(itemHolderOffset);
            }

            /// <summary>
            /// The same below-1 test that RequestOrder uses to choose items.
            /// </summary>
            public bool NeedsRepair() {
                return GetVItem().GetDurabilityPercent() < 1f;
            }

            public void RepairItem(int repairAmount) {
                GetVItem().Repair(repairAmount);
                // When a repair brings durability to full, the workshop logs it and fires
                // OnAnyItemFullyRepaired.
                if (!NeedsRepair()) workshop.ItemFullyRepaired();
            }
        }

        /// <summary>
        /// Repaired items per month, the current month last.
        /// </summary>
        public class WorkshopDataLog : DataLog {
            /// <summary>
            /// Starts with one zero, so the current month has an entry before the first month
            /// change.
            /// </summary>
            public List<int> itemsRepairedCountList = new List<int> { 0 };

            public WorkshopDataLog() {
                // Each new month appends a zero, which becomes the entry ItemFullyRepaired
                // increments.
                Clock.OnNewMonth += (object sender, EventArgs e) => itemsRepairedCountList.Add(0);
            }
        }

        /// <summary>
        /// The slots ask the park for items below full durability.
        /// </summary>
        private class WorkshopItemSlotContainer : SimpleItemSlotContainer {
            public WorkshopItemSlotContainer() : base("Workshop") { }

            /// <summary>
            /// Each slot that asks gets its own transport task; the delivered item is put into that
            /// slot, and the slot is returned as where it went.
            /// </summary>
            protected override void RequestItem(SimpleSlot simpleSlot) {
                TransportManager.EnqueueTask(() => {
                    Park.Item parkItem = Park.itemsHandler.RequestItemToRepair();
                    // With no worn item available now, null leaves the task to be tried again.
                    if (parkItem == null) return null;
                    return TransportManager.Task.ItemToPosition.CreateTakeAndAdd<SimpleItem>(parkItem, (Park.Item p) => {
                        AddItem(p, simpleSlot);
                        return simpleSlot;
                    });
                });
            }
        }

        /*
         * Workbench: one cell; the worker stands below it.
         * */
        public class WorkbenchBuildingObject : BuildingObject {

            public WorkbenchBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition) {
                // A bench always faces Down; its quadrant cell comes from the world position
                // given.
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, Dir.Down);
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, new MyUtils.PosXY_Int(1, 1));
                // The bench cell is blocked for walking, and GetWorkerPosition puts the worker 5
                // units below the bench position.
                pathfinding.SetWalkable(quadrantPosition.x, quadrantPosition.y, false);
            }

            public Vector3 GetWorkerPosition() {
                return GetPosition() + new Vector3(0, -5f);
            }

            public Vector3 GetWorkbenchItemPosition() {
                return GetPosition();
            }

            public override BuildingObject.Type GetBuildingObjectType() {
                return Type.Workshop_Workbench;
            }

            public override int[,] GetGridInfo() {
                return GetGridInfo(dir);
            }

            public override int[,] GetGridInfo(Dir dir) {
                // A one-cell grid is the same under every flip and rotation, so dir changes
                // nothing here.
                return RotateGrid(InvertGridY(new int[,] { { 1 } }), dir);
            }

            [Serializable]
            private struct SaveObject {
                public string type;
                public BaseSaveObject baseSaveObject;
            }

            /// <summary>
            /// Saves the class name and base data; Load needs only the world position back.
            /// </summary>
            public override string Save() {
                return JsonUtility.ToJson(new SaveObject { type = GetType().Name, baseSaveObject = GetBaseSaveObject() });
            }

            public static WorkbenchBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                // Goes through the constructor, so a loaded bench registers its cell and blocks
                // pathfinding again.
                return new WorkbenchBuildingObject(buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition);
            }
        }

        /*
         * A workshop's item slot, told apart from other buildings' item slots by its type.
         * */
        public class ItemSlotBuildingObject : SimpleItemSlotBuildingObject {
            public ItemSlotBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, SimpleSlot slot) : base(buildingQuadrantSystem, pathfinding, worldPosition, slot) { }

            /// <summary>
            /// Only the reported type differs from the base slot object.
            /// </summary>
            public override BuildingObject.Type GetBuildingObjectType() => Type.Workshop_ItemSlot;
        }

        public class BuildingComplete : BuildingCompleteBase {

            private BuildingComplete(Vector3 lowerLeftPosition, Vector3 upperRightPosition) : base(BuildingsHandler.BuildingType.Workshop, lowerLeftPosition, upperRightPosition, new Workshop(), false) { }

            /// <summary>
            /// Also the delegate LoadAllBuildings passes to LoadAll for each saved workshop.
            /// </summary>
            public static BuildingComplete Create(Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
                return new BuildingComplete(lowerLeftPosition, upperRightPosition);
            }

            public static string SaveAllBuildings() => SaveAll(BuildingsHandler.BuildingType.Workshop);
            public static void LoadAllBuildings(string saveString) => LoadAll(saveString, Create);
        }
    }
}

/*
 * Holds items in one slot per inner grid cell of the building and finds the nearest warehouse with
 * room. Setup lays out the slots from the building's size. GetClosestWarehouseWithEmptySlot lets
 * other buildings pick a target, whose container's AddItem then takes the item, as Workshop does.
 */
using UnityEngine;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /*
     * Stores the park's items: one slot on every cell inside its walls. Workers bring items in;
     * the slots ask for nothing themselves.
     * */
    public class Warehouse : BuildingLogic {

        /// <summary>
        /// Public so the closest-warehouse search and its callers can call CanAddItem and AddItem
        /// directly.
        /// </summary>
        public SimpleItemSlotContainer itemSlotContainer;

        /// <summary>
        /// The container is made here, before Setup fills it with slots.
        /// </summary>
        public Warehouse() : base(0) {
            itemSlotContainer = new WarehouseItemSlotContainer();
        }

        /// <summary>
        /// No workers or guests are ever assigned here.
        /// </summary>
        public override int GetWorkerCountMax() => 0;
        public override int GetGuestCountMax() => 0;
        public override SimpleItemSlotContainer GetSimpleItemSlotContainer() => itemSlotContainer;

        public override void Setup(BaseBuildingComplete buildingComplete, BaseBuildingManager buildingManager) {
            base.Setup(buildingComplete, buildingManager);
            // Starting at 1 and stopping before width-1 and height-1 skips the outer ring of
            // cells; a 5 by 4 building gets x 1 to 3 and y 1 to 2, so 6 slots.
            for (int x = 1; x < buildingManager.GetWidth() - 1; x++) {
                for (int y = 1; y < buildingManager.GetHeight() - 1; y++) {
                    itemSlotContainer.AddSlot(buildingManager.GetBuildingWorldPosition(new MyUtils.PosXY_Int(x, y)));
                }
            }
        }

        private class WarehouseItemSlotContainer : SimpleItemSlotContainer {
            public WarehouseItemSlotContainer() : base("Warehouse") { }

            /// <summary>
            /// Left empty so a free slot never starts a transport task of its own.
            /// </summary>
            protected override void RequestItem(SimpleSlot simpleSlot) {
            }
        }

        public class BuildingComplete : BuildingCompleteBase {

            /// <summary>
            /// Kept so the closest-warehouse search can reach the logic behind each building
            /// complete.
            /// </summary>
            public Warehouse warehouse;

            private BuildingComplete(Vector3 lowerLeftPosition, Vector3 upperRightPosition, Warehouse warehouse) : base(BuildingsHandler.BuildingType.Warehouse, lowerLeftPosition, upperRightPosition, warehouse, false) {
                this.warehouse = warehouse;
            }

            public static BuildingComplete Create(Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
                return new BuildingComplete(lowerLeftPosition, upperRightPosition, new Warehouse());
            }

            /// <summary>
            /// The closest warehouse, by its centre, with a free slot; null when all are full.
            /// </summary>
            public static Warehouse GetClosestWarehouseWithEmptySlot(Vector3 position) {
                Warehouse closestWarehouse = null;
                foreach (BaseBuildingComplete baseBuildingComplete in Park.buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.Warehouse)) {
                    // The as cast reaches the Warehouse stored when Create built this complete.
                    Warehouse warehouse = (baseBuildingComplete as BuildingComplete).warehouse;
                    if (!warehouse.itemSlotContainer.CanAddItem()) continue;
                    // The strict < keeps the earlier warehouse on a tie; full ones were skipped
                    // above, so null comes back only when no warehouse exists or none has room.
                    if (closestWarehouse == null ||
                        Vector3.Distance(position, warehouse.centerPosition) < Vector3.Distance(position, closestWarehouse.centerPosition)) {
                        closestWarehouse = warehouse;
                    }
                }
                return closestWarehouse;
            }

            public static string SaveAllBuildings() => SaveAll(BuildingsHandler.BuildingType.Warehouse);
            public static void LoadAllBuildings(string saveString) => LoadAll(saveString, Create);
        }
    }
}

/*
 * The Workshop's build window behind static calls. Awake stores the instance, runs the base Setup
 * with only the first flag true, and registers a free workbench tool and an item slot tool.
 */
namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildWorkshop : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildWorkshop instance;

        private void Awake() {
            instance = this;
            Setup(true, false, false, false);
            // Workbenches cost GoldCost.zero, so only a free, valid 1-by-1 cell inside the
            // building limits where they go.
            SetupObjectTool("workbenchBtn", (BuildingLogic.BuildingCompleteBase buildingComplete, UnityEngine.Vector3 position) => buildingComplete.TryAddBuildingObject(position, GoldCost.zero,
                (Park.BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, UnityEngine.Vector3 worldPosition) => new Workshop.WorkbenchBuildingObject(buildingQuadrantSystem, pathfinding, worldPosition)));
            // TryAddItemSlot charges the slot price before a slot is taken from the container.
            SetupObjectTool("itemSlotBtn", (BuildingLogic.BuildingCompleteBase buildingComplete, UnityEngine.Vector3 position) => buildingComplete.TryAddItemSlot(position));
        }

        public static void Show_Static(Workshop.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(Workshop.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}

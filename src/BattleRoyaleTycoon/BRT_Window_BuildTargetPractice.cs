/*
 * The Target Practice's build window behind static calls. Awake stores the instance, runs the base
 * Setup with all flags true, and then registers two object tools: one places free lanes and one
 * places item slots.
 */
namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildTargetPractice : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildTargetPractice instance;

        private void Awake() {
            instance = this;
            Setup(true, true, true, true);
            // Lanes cost GoldCost.zero, so only a free, valid cell inside the building limits
            // them. The factory builds the lane at the snapped cell.
            SetupObjectTool("laneBtn", (BuildingLogic.BuildingCompleteBase buildingComplete, UnityEngine.Vector3 position) => buildingComplete.TryAddBuildingObject(position, GoldCost.zero,
                (Park.BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, UnityEngine.Vector3 worldPosition) => new TargetPractice.LaneBuildingObject(buildingQuadrantSystem, pathfinding, worldPosition)));
            // TryAddItemSlot charges the slot price and takes a new slot from the building's
            // container.
            SetupObjectTool("itemSlotBtn", (BuildingLogic.BuildingCompleteBase buildingComplete, UnityEngine.Vector3 position) => buildingComplete.TryAddItemSlot(position));
        }

        public static void Show_Static(TargetPractice.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(TargetPractice.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}

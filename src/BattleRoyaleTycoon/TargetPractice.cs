/*
 * Sets the numbers for a target practice building, which keeps an item slot container, and adds a
 * lane object for its grid. LaneBuildingObject reuses the workbench constructor, so a lane takes
 * one grid cell and makes it unwalkable; only its reported type differs. BuildingComplete.Create
 * is both the factory and the delegate LoadAll uses.
 */
using UnityEngine;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /*
     * Guests hit practice targets with the building's weapon type
     * */
    public class TargetPractice : BuildingLogic {

        /// <summary>
        /// Made with the object and handed out by GetSimpleItemSlotContainer; no slots are added to
        /// it here.
        /// </summary>
        private SimpleItemSlotContainer itemSlotContainer = new SimpleItemSlotContainer("TargetPractice");

        public TargetPractice() : base(800) { }

        public override int GetWorkerCountMax() => 1;
        public override int GetGuestCountMax() => 2;
        protected override Guest.Need.Type? GetSolvedNeedType() => Guest.Need.Type.Excitement;
        /// <summary>
        /// 6 against the shooting range's 8, with the same worker and guest limits.
        /// </summary>
        protected override float GetServiceTime() => 6f;
        public override SimpleItemSlotContainer GetSimpleItemSlotContainer() => itemSlotContainer;

        /*
         * Target lane: one cell that blocks walking, placed like a workbench.
         * */
        public class LaneBuildingObject : Workshop.WorkbenchBuildingObject {
            public LaneBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition) : base(buildingQuadrantSystem, pathfinding, worldPosition) { }

            /// <summary>
            /// The only change from a workbench, so a lookup by type tells lanes apart from
            /// workshop benches.
            /// </summary>
            public override BuildingObject.Type GetBuildingObjectType() => Type.TargetPractice_Lane;
        }

        public class BuildingComplete : BuildingCompleteBase {

            private BuildingComplete(Vector3 lowerLeftPosition, Vector3 upperRightPosition) : base(BuildingsHandler.BuildingType.TargetPractice, lowerLeftPosition, upperRightPosition, new TargetPractice(), true) { }

            public static BuildingComplete Create(Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
                return new BuildingComplete(lowerLeftPosition, upperRightPosition);
            }

            /// <summary>
            /// Saves only buildings of type TargetPractice; LoadAll rebuilds each through Create.
            /// </summary>
            public static string SaveAllBuildings() => SaveAll(BuildingsHandler.BuildingType.TargetPractice);
            public static void LoadAllBuildings(string saveString) => LoadAll(saveString, Create);
        }
    }
}

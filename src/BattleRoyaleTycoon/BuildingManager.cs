/*
 * Keeps the park's grid of placed objects on top of the base building manager, with a quadrant
 * system spanning gridOrigin to gridOrigin + gridSize. A building is stored cell by cell. A
 * rectangle given by world corners becomes a lower-left cell and a cell count, and each covered
 * cell gets its own 1 by 1 ParkBuildingObject pointing at the same BaseBuildingComplete. Lookups
 * read a cell's object back and tell building cells from other park objects by the kind of
 * ParkBuildingInfo it carries.
 */
using UnityEngine;
using static BattleRoyaleTycoon.Park;
using PosXY_Int = MyUtils.PosXY_Int;

namespace BattleRoyaleTycoon {
    /*
     * The park grid: placed objects and the cells each Building Complete covers
     * */
    public class BuildingManager : BaseBuildingManager {

        public BuildingManager(V_IPathfinding pathfinding, float quadrantSize, Vector3 gridOrigin, Vector3 gridSize) {
            // The upper bound is origin plus size, so gridSize is an extent, not a corner.
            Setup(pathfinding, new BuildingQuadrantSystem(quadrantSize, gridOrigin, gridOrigin + gridSize), false);
        }

        /// <summary>
        /// The park has no border walls, so removing a building places none.
        /// </summary>
        protected override void PlaceAutomaticWalls() {
        }

        public ParkBuildingObject AddParkBuildingInfo(PosXY_Int quadrantPosition, PosXY_Int quadrantSize, ParkBuildingInfo parkBuildingInfo) {
            ParkBuildingObject parkBuildingObject = new ParkBuildingObject(baseBuildingQuadrantSystem, pathfinding, GetBuildingWorldPosition(quadrantPosition), parkBuildingInfo, quadrantSize);
            AddBuildingObject(parkBuildingObject);
            return parkBuildingObject;
        }

        public void AddParkBuildingObject(PosXY_Int quadrantPosition, BaseBuildingComplete baseBuildingComplete) {
            // Each cell of a building is its own 1 by 1 object wrapping the building, which lets
            // the per-cell lookups below map any covered cell back to it.
            AddParkBuildingInfo(quadrantPosition, new PosXY_Int(1, 1), new ParkBuildingInfo.BuildingComplete(baseBuildingComplete));
        }

        /// <summary>
        /// Claims every park cell between the building's lower left and upper right corners.
        /// </summary>
        public void AddParkBuildingObject(Vector3 lowerLeftPosition, Vector3 upperRightPosition, BaseBuildingComplete baseBuildingComplete) {
            // With a quadrant size of 2, corners (0,0) and (6,4) give a size of 3 by 2, so six
            // cells are claimed, starting at the lower left cell.
            GetQuadrantArea(lowerLeftPosition, upperRightPosition, out PosXY_Int lowerLeft, out PosXY_Int size);
            for (int x = 0; x < size.x; x++) {
                for (int y = 0; y < size.y; y++) {
                    AddParkBuildingObject(lowerLeft + new PosXY_Int(x, y), baseBuildingComplete);
                }
            }
        }

        public void RemoveParkBuildingObject(PosXY_Int quadrantPosition) {
            RemoveBuilding(quadrantPosition);
        }

        public void RemoveParkBuildingObject(Vector3 lowerLeftPosition, Vector3 upperRightPosition, BaseBuildingComplete baseBuildingComplete) {
            GetQuadrantArea(lowerLeftPosition, upperRightPosition, out PosXY_Int lowerLeft, out PosXY_Int size);
            for (int x = 0; x < size.x; x++) {
                for (int y = 0; y < size.y; y++) {
                    // Only cells that still point at this building are removed, so a cell in the
                    // rectangle held by another object stays in place.
                    if (GetBaseBuildingCompleteAt(lowerLeft + new PosXY_Int(x, y)) == baseBuildingComplete) {
                        RemoveParkBuildingObject(lowerLeft + new PosXY_Int(x, y));
                    }
                }
            }
        }

        public BaseBuildingComplete GetBaseBuildingCompleteAt(Vector3 worldPosition) {
            return GetBaseBuildingCompleteAt(GetBuildingQuadrantPosition(worldPosition));
        }

        private BaseBuildingComplete GetBaseBuildingCompleteAt(PosXY_Int quadrantPosition) {
            // Null when the cell is empty, holds another object type, or holds a park object that
            // is not a building.
            ParkBuildingObject parkBuildingObject = GetBuildingObject(quadrantPosition) as ParkBuildingObject;
            if (parkBuildingObject != null && parkBuildingObject.GetParkBuildingInfo() is ParkBuildingInfo.BuildingComplete) {
                return (parkBuildingObject.GetParkBuildingInfo() as ParkBuildingInfo.BuildingComplete).baseBuildingComplete;
            }
            return null;
        }

        /// <summary>
        /// Park ground: a placed object such as a path or a queue, not a building.
        /// </summary>
        public bool IsParkBuildingPosition(Vector3 worldPosition) {
            ParkBuildingObject parkBuildingObject = GetBuildingObject(worldPosition) as ParkBuildingObject;
            return parkBuildingObject != null && !(parkBuildingObject.GetParkBuildingInfo() is ParkBuildingInfo.BuildingComplete);
        }

        private void GetQuadrantArea(Vector3 lowerLeftPosition, Vector3 upperRightPosition, out PosXY_Int lowerLeft, out PosXY_Int size) {
            float quadrantSize = baseBuildingQuadrantSystem.GetQuadrantSize();
            // The corner is moved half a cell inward before conversion, so the sampled point lies
            // inside the first cell rather than on a cell border.
            lowerLeft = GetBuildingQuadrantPosition(lowerLeftPosition + Vector3.one * quadrantSize * .5f);
            // Sizes are rounded, not truncated, so corners slightly off the grid still give a
            // whole count; the grid plane here is x and y.
            size = new PosXY_Int(Mathf.RoundToInt((upperRightPosition.x - lowerLeftPosition.x) / quadrantSize), Mathf.RoundToInt((upperRightPosition.y - lowerLeftPosition.y) / quadrantSize));
        }
    }
}

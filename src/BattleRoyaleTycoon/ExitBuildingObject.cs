/*
 * Exit counterpart of the entrance, with the same 2x2 grid holding 2 on the facing side and turned
 * per Dir. The constructor calls Setup, registers the rotated footprint with the quadrant system
 * and marks each footprint cell walkable. GetExitPosition turns the average of the 2 cells into a
 * world point, and Save and Load round-trip worldPosition and dir through JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using static MyUtils;

namespace BattleRoyaleTycoon {
    
    public static partial class Park {

        /*
        * Building - Exit
        * */
        public class ExitBuildingObject : BuildingObject {

            /// <summary>
            /// Setup must come first, because AddObjectWithSize and ApplyPathfindingWalls read
            /// quadrantPosition, which it takes from the world position; the zero-filled array of
            /// the grid's shape holds no 1, so every cell becomes walkable.
            /// </summary>
            public ExitBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, Dir dir) {
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, dir);
                int[,] gridArr = GetGridInfo(dir);
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, GetSize(gridArr));
                ApplyPathfindingWalls(pathfinding, quadrantPosition, new int[gridArr.GetLength(0), gridArr.GetLength(1)] );
            }

            public override Type GetBuildingObjectType() {
                return Type.Exit;
            }

            public Vector3 GetExitPosition() {
                // Grid average times 5 world units per cell: for Right, (1, 0.5) * 5 gives
                // worldPosition + (5, 2.5).
                Vector3 posOffset = GetAverageGridPositionWithInt(GetGridInfo_Static(dir), 2);
                return worldPosition + posOffset * 5f;
            }
            
            public override int[,] GetGridInfo() {
                return GetGridInfo_Static(dir);
            }

            public override int[,] GetGridInfo(Dir dir) {
                return GetGridInfo_Static(dir);
            }
            
            public static List<PosXY_Int> GetQuadrantEmptyPositionList_Exit_Static(Dir dir) {
                return GetListOfGridPositionsWithInt(GetGridInfo_Static(dir), 0);
            }
            
            public static List<PosXY_Int> GetQuadrantPositionList_Exit_Static(Dir dir) {
                return GetListOfGridPositionsWithInt(GetGridInfo_Static(dir), 2);
            }
            
            public static Vector3 GetLocalPosition_Exit_Static(Dir dir) {
                return GetAverageGridPositionWithInt(GetGridInfo_Static(dir), 2);
            }
            
            /// <summary>
            /// Same layout as the entrance grid, so the same rotations apply: the 2 cells lie on
            /// the side the Dir names.
            /// </summary>
            public static int[,] GetGridInfo_Static(Dir dir) {
                int[,] _gridArr = new int[,] {
                    { 0, 2 }, // Bottom is facingDir
                    { 0, 2 }
                };
                // IMPORTANT! Rotation works CLOCKWISE, does not affect object rendering
                _gridArr = InvertGridY(_gridArr);
                return RotateGrid(_gridArr, dir);
            }
            
            /*
             * Saving and Loading
             * */
            private SaveObject GetSaveObject() {
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject()
                };
            }

            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            
            /// <summary>
            /// Only the saved worldPosition and dir go into the constructor, which registers the
            /// footprint again; the saved quadrantPosition is not read.
            /// </summary>
            public static ExitBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                ExitBuildingObject exitBuildingObject = new ExitBuildingObject(
                    buildingQuadrantSystem, pathfinding,
                    saveObject.baseSaveObject.worldPosition,
                    saveObject.baseSaveObject.dir
                );
                return exitBuildingObject;
            }
            
            // There might be special parameters in the future
            [Serializable]
            private struct SaveObject {
                public string type;
                public BaseSaveObject baseSaveObject;
            }
            
        }

    }

}

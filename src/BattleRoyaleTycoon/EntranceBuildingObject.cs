/*
 * Gives the entrance a 2x2 footprint whose right column holds 2 and left column 0, turned by
 * InvertGridY and RotateGrid for the requested Dir. Static helpers list the 0 cells or the 2
 * cells, or average the 2 cells, and both GetGridInfo overrides return that same grid for the
 * stored or a given Dir. Save writes the class name and the base save data as JSON, and Load reads
 * it back and hands the saved world position and Dir to the constructor. DebugTestPrint draws all
 * four rotations side by side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using static MyUtils;

namespace BattleRoyaleTycoon {
    
    public static partial class Park {

        /*
         * Building - Entrance
         * */
        public partial class EntranceBuildingObject : BuildingObject {
            
            /// <summary>
            /// Debug aid: draws the footprint for Right, Down, Left and Up at x = 400, 450, 500 and
            /// 550 (y = 650), one 2-unit square per cell spaced 5 units apart, grey for 0, black
            /// for 1, green for 2 and magenta for 3; this grid holds only 0 and 2, so the black and
            /// magenta loops draw nothing.
            /// </summary>
            public static void DebugTestPrint() {
                {
                    Vector3 worldPosition = new Vector3(400f, 650f);
                    // Right: green at (1,0) and (1,1), grey along x = 0.
                    int[,] gridArr = GetGridInfo_Static(Dir.Right);
                    
                    List<PosXY_Int> gridPositionList = GetListOfGridPositionsWithInt(gridArr, 0);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.grey);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 1);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.black);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 2);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.green);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 3);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.magenta);
                    }
                }
                
                {
                    Vector3 worldPosition = new Vector3(450f, 650f);
                    // Down: green along y = 0, grey along y = 1.
                    int[,] gridArr = GetGridInfo_Static(Dir.Down);
                    
                    List<PosXY_Int> gridPositionList = GetListOfGridPositionsWithInt(gridArr, 0);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.grey);
                    }

                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 1);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.black);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 2);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.green);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 3);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.magenta);
                    }
                }
                
                {
                    Vector3 worldPosition = new Vector3(500f, 650f);
                    // Left: green along x = 0, grey along x = 1.
                    int[,] gridArr = GetGridInfo_Static(Dir.Left);
                    
                    List<PosXY_Int> gridPositionList = GetListOfGridPositionsWithInt(gridArr, 0);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.grey);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 1);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.black);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 2);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.green);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 3);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.magenta);
                    }
                }
                
                {
                    Vector3 worldPosition = new Vector3(550f, 650f);
                    // Up: green along y = 1, grey along y = 0.
                    int[,] gridArr = GetGridInfo_Static(Dir.Up);
                    
                    List<PosXY_Int> gridPositionList = GetListOfGridPositionsWithInt(gridArr, 0);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.grey);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 1);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.black);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 2);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.green);
                    }
                    
                    gridPositionList = GetListOfGridPositionsWithInt(gridArr, 3);
                    foreach (PosXY_Int posXY in gridPositionList) {
                        World_Sprite.Create(worldPosition + new Vector3(posXY.x, posXY.y) * 5, Vector3.one * 2, Color.magenta);
                    }
                }
            }
            
            /// <summary>
            /// Uses the dir stored by Setup.
            /// </summary>
            public override int[,] GetGridInfo() {
                return GetGridInfo_Static(dir);
            }

            public override int[,] GetGridInfo(Dir dir) {
                return GetGridInfo_Static(dir);
            }
            
            /// <summary>
            /// Cells holding 0, the half away from the facing side; for Right, (0,0) and (0,1).
            /// </summary>
            public static List<PosXY_Int> GetQuadrantEmptyPositionList_Entrance_Static(Dir dir) {
                return GetListOfGridPositionsWithInt(GetGridInfo_Static(dir), 0);
            }
            
            /// <summary>
            /// Cells holding 2, on the side the Dir names; for Down, (0,0) and (1,0).
            /// </summary>
            public static List<PosXY_Int> GetQuadrantPositionList_Entrance_Static(Dir dir) {
                return GetListOfGridPositionsWithInt(GetGridInfo_Static(dir), 2);
            }
            
            /// <summary>
            /// Average of the 2 cells in grid units: Right (1, 0.5), Down (0.5, 0), Left (0, 0.5),
            /// Up (0.5, 1); it is not scaled to world units.
            /// </summary>
            public static Vector3 GetLocalPosition_Entrance_Static(Dir dir) {
                return GetAverageGridPositionWithInt(GetGridInfo_Static(dir), 2);
            }
            
            /// <summary>
            /// Both rows are equal, so InvertGridY changes no values; each call builds a fresh
            /// literal, so callers may alter the result without touching other calls.
            /// </summary>
            public static int[,] GetGridInfo_Static(Dir dir) {
                int[,] _gridArr = new int[,] {
                    { 0, 2 }, // Bottom is FacingDir
                    { 0, 2 }
                };
                // IMPORTANT! Rotation works CLOCKWISE, does not affect object rendering
                _gridArr = InvertGridY(_gridArr);
                return RotateGrid(_gridArr, dir);
            }
            
            /// <summary>
            /// Maps each building Dir to the WaitingQueue.Dir of the same name; values outside the
            /// enum give Right.
            /// </summary>
            public static WaitingQueue.Dir GetWaitingQueueDir(Dir buildingDir) {
                switch (buildingDir) {
                    default:
                    case Dir.Right:     return WaitingQueue.Dir.Right;
                    case Dir.Down:      return WaitingQueue.Dir.Down;
                    case Dir.Left:      return WaitingQueue.Dir.Left;
                    case Dir.Up:        return WaitingQueue.Dir.Up;
                }
            }
            
            /*
             * Saving and Loading
             * */
            private SaveObject GetSaveObject() {
                // type holds the runtime class name from GetType().Name.
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject()
                };
            }

            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            
            /// <summary>
            /// Reads only worldPosition and dir from the JSON; the saved quadrantPosition and type
            /// are not read here.
            /// </summary>
            public static EntranceBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                EntranceBuildingObject entranceBuildingObject = new EntranceBuildingObject(
                    buildingQuadrantSystem, pathfinding,
                    saveObject.baseSaveObject.worldPosition,
                    saveObject.baseSaveObject.dir
                );
                return entranceBuildingObject;
            }
            
            // There might be special parameters in the future
            [Serializable]
            private struct SaveObject {
                /// <summary>
                /// Public fields, since JsonUtility serializes only public or [SerializeField]
                /// fields.
                /// </summary>
                public string type;
                public BaseSaveObject baseSaveObject;
            }
        }

    }

}

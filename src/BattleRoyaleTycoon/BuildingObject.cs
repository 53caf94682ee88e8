/*
 * Base type for everything placed on the park's building grid: each object keeps a grid cell
 * (quadrantPosition), a world position and a facing Dir, and describes its footprint as an int[,]
 * from GetGridInfo, indexed [row = y, column = x]. Static helpers turn such grids into sizes, cell
 * lists, averages, pathfinding walls and rotated copies. The instance methods use GetSize() to
 * register or clear the footprint in a BuildingQuadrantSystem and a V_IPathfinding grid.
 * Subclasses call Setup before anything reads the stored positions, and override GetGridInfo,
 * GetBuildingObjectType and Save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using static MyUtils;

namespace BattleRoyaleTycoon {
    
    public static partial class Park {
        
        /*
        * Building Base Object
        * */
        public abstract class BuildingObject {
            
            /// <summary>
            /// Shared part of each subclass's save data, [Serializable] so JsonUtility writes its
            /// public fields; the quadrant system reference is not part of it.
            /// </summary>
            [Serializable]
            public struct BaseSaveObject {
                public Vector3 worldPosition;
                public MyUtils.PosXY_Int quadrantPosition;
                public Dir dir;
            }
            
            // Global references
            protected Park.BuildingQuadrantSystem buildingQuadrantSystem;
            
            // Available to reference and change anytime
            protected Vector3 worldPosition;
            /// <summary>
            /// Cell that grid column 0, row 0 maps to; the pathfinding and quadrant system calls
            /// all count the footprint from here toward +x and +y.
            /// </summary>
            protected PosXY_Int quadrantPosition;
            protected Dir dir;
            
            /// <summary>
            /// Values step 90° clockwise; Right is 0, so default(Dir) is Right, matching Setup's
            /// default parameter.
            /// </summary>
            public enum Dir {
                Right,
                Down,
                Left,
                Up,
            }
            
            /// <summary>
            /// None is 0, so default(Type) is None.
            /// </summary>
            public enum Type {
                None,
                
                Wall,
                SimpleItemSlot,
                Entrance,
                Exit,

                AgilityTarget_Lane,
                TargetPractice_Lane,
                DuelShowdown_Lane,
                ShootingRange_Lane,
                
                Arena_None,
                Arena_WallHigh,
                Arena_WallChest,
                Arena_Flag,
                Arena_Base,
                Arena_SpawnPosition,
                Arena_SpawnPositionWithItem,
                Arena_ItemSpawnPosition,
                Arena_ItemSlot,
                Arena_PlacedItem,
                Arena_EnvironmentObject,
                
                Workshop_Workbench,
                Workshop_ItemSlot,
                Laboratory_Desk,
                
                FoodKiosk_Counter,
                FoodKiosk_Fridge,
                
                DrinkKiosk_Counter,
                DrinkKiosk_Fridge,
                
                Bathroom_Toilet,
            }
            
            protected BuildingObject() {
                
            }
            
            public abstract BuildingObject.Type GetBuildingObjectType();

            /// <summary>
            /// Right and Left swap width and height, so (3, 2) becomes (2, 3); Up, Down and any
            /// value outside the enum reach the shared default/Up label and return the size
            /// unchanged.
            /// </summary>
            public static PosXY_Int RotateSize(PosXY_Int size, Dir dir) {
                switch (dir) {
                    default:
                    case Dir.Up: return size;
                    case Dir.Right:
                    case Dir.Left: return new PosXY_Int(size.y, size.x);
                }
            }
            
            /// <summary>
            /// Must run before the stored positions are read, since the subclass constructors use
            /// quadrantPosition right after it to register the footprint. The Add/Remove methods
            /// below use the system passed to them, not this stored one.
            /// </summary>
            protected void Setup(Park.BuildingQuadrantSystem buildingQuadrantSystem, PosXY_Int quadrantPosition, Vector3 worldPosition, Dir dir = Dir.Right) {
                this.buildingQuadrantSystem = buildingQuadrantSystem;
                this.worldPosition = worldPosition;
                this.dir = dir;
                this.quadrantPosition = quadrantPosition;
            }
            
            public virtual void RemoveObject() {
            }
            
            /// <summary>
            /// Registers a rectangle of GetSize() cells with its origin at quadrantPosition.
            /// </summary>
            public void AddObjectWithSizeToQuadrantSystem(BuildingQuadrantSystem buildingQuadrantSystem) {
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, GetSize());
            }
            
            /// <summary>
            /// Uses the size GetSize() gives now; for a non-square grid that depends on dir, so it
            /// matches the added rectangle only while dir is unchanged.
            /// </summary>
            public void RemoveObjectWithSizeFromQuadrantSystem(BuildingQuadrantSystem buildingQuadrantSystem) {
                buildingQuadrantSystem.RemoveObjectWithSize(quadrantPosition, this, GetSize());
            }
            
            /// <summary>
            /// Marks every cell of the footprint rectangle walkable, whatever it held before;
            /// origin (4, 7) with size (2, 2) touches (4,7), (4,8), (5,7) and (5,8).
            /// </summary>
            public void RemoveObjectWithSizeFromPathfinding(V_IPathfinding pathfinding) {
                for (int x = quadrantPosition.x; x < quadrantPosition.x + GetSize().x; x++) {
                    for (int y = quadrantPosition.y; y < quadrantPosition.y + GetSize().y; y++) {
                        pathfinding.SetWalkable(x, y, true);
                    }
                }
            }

            public Dir GetDir() {
                return dir;
            }
            
            /*
             * Saving and Loading
             * */
            protected BaseSaveObject GetBaseSaveObject() {
                // Snapshot of the three position fields at call time; subclasses embed it in their
                // own SaveObject.
                return new BaseSaveObject {
                    worldPosition = worldPosition,
                    quadrantPosition = quadrantPosition,
                    dir = dir
                };
            }
            
            public static string Save_Static(BuildingObject buildingObject) {
                return buildingObject.Save();
            }
            
            /// <summary>
            /// The base version only logs an error and returns null; subclasses that are saved
            /// override it with their own JSON.
            /// </summary>
            public virtual string Save() {
                Debug.LogError("Park.BuildingObject.Save!");
                return null;
            }
            
            public Vector3 GetPosition() {
                return worldPosition;
            }

            /// <summary>
            /// Moves back half of the factor 5 these files use between grid cells and world units,
            /// then forward half the footprint: for 2x2 the offset is -2.5 + 5 = 2.5 per axis, and
            /// for 1x1 it is 0, so the center is worldPosition itself.
            /// </summary>
            public Vector3 GetCenterPosition() {
                Vector3 posOffset = GetPosition() - new Vector3(1,1) * 5f * .5f;
                PosXY_Int gridSize = GetSize();
                posOffset += new Vector3(gridSize.x, gridSize.y) * 5f * .5f;
                return posOffset;
            }

            public void PrintSize() {
                PosXY_Int size = GetSize();
                World_Sprite.Create(GetCenterPosition(), new Vector3(size.x, size.y), Assets.i.s_QuadrantGrid, new Color(1,1,1, .3f));
            }

            /// <summary>
            /// Needs a subclass override of GetGridInfo: the base one returns null, and
            /// GetSize(int[,]) reads that grid's lengths.
            /// </summary>
            public virtual PosXY_Int GetSize() {
                return GetSize(GetGridInfo());
            }

            public virtual int[,] GetGridInfo() { return null; }

            public virtual int[,] GetGridInfo(Dir dir) { return null; }
            
            public PosXY_Int GetQuadrantPosition() {
                return quadrantPosition;
            }

            /// <summary>
            /// Writes every cell of the grid's rectangle offset by originXY: cells holding 1 become
            /// unwalkable and all others walkable, overwriting earlier state there. A zero-filled
            /// array, as the exit and item slot constructors pass, makes the whole area walkable.
            /// </summary>
            protected static void ApplyPathfindingWalls(V_IPathfinding pathfinding, PosXY_Int originXY, int[,] pathfindingWalls) {
                for (int x = 0; x < pathfindingWalls.GetLength(1); x++) {
                    for (int y = 0; y < pathfindingWalls.GetLength(0); y++) {
                        pathfinding.SetWalkable(originXY.x + x, originXY.y + y, (pathfindingWalls[y, x] != 1));
                    }
                }
            }
            
            /// <summary>
            /// Sets walkable again where the value is 1, the cells ApplyPathfindingWalls made
            /// unwalkable; the other cells stay walkable as ApplyPathfindingWalls left them.
            /// </summary>
            protected static void RemovePathfindingWalls(V_IPathfinding pathfinding, PosXY_Int originXY, int[,] pathfindingWalls) {
                for (int x = 0; x < pathfindingWalls.GetLength(1); x++) {
                    for (int y = 0; y < pathfindingWalls.GetLength(0); y++) {
                        if (pathfindingWalls[y, x] == 1) pathfinding.SetWalkable(originXY.x + x, originXY.y + y, true);
                    }
                }
            }
            
            /// <summary>
            /// Turns a local offset into the Dir's frame, offsetX along the facing vector and
            /// offsetY along its perpendicular: for Down, (2, 1) gives 2*(0,-1) + 1*(1,0) = (1,
            /// -2).
            /// </summary>
            public static Vector3 GetOffsetDirVector(Dir dir, float offsetX, float offsetY) {
                return GetDirVector(dir) * offsetX + GetDirPerpendicularVector(dir) * offsetY;
            }
            
            public static Vector3 GetDirVector(Dir dir) {
                switch (dir) {
                    default:
                    case Dir.Right: return new Vector3(1, 0);
                    case Dir.Left:  return new Vector3(-1, 0);
                    case Dir.Up:    return new Vector3(0, 1);
                    case Dir.Down:  return new Vector3(0, -1);
                }
            }

            /// <summary>
            /// The facing vector turned 90° counterclockwise, e.g. Right (1,0) gives (0,1) and Down
            /// (0,-1) gives (1,0).
            /// </summary>
            public static Vector3 GetDirPerpendicularVector(Dir dir) {
                switch (dir) {
                    default:
                    case Dir.Right: return new Vector3(0, 1);
                    case Dir.Left:  return new Vector3(0, -1);
                    case Dir.Up:    return new Vector3(-1, 0);
                    case Dir.Down:  return new Vector3(1, 0);
                }
            }
            
            // Get a grid with values and returns the average position (2D) of a single int wanted
            public static Vector3 GetAverageGridPositionWithInt(int[,] grid, int find) {
                // Averages x and y over the matching cells: the entrance grid for Right has 2 at
                // (1,0) and (1,1), giving (1, 0.5). With no match it logs an error and then
                // divides 0 by 0 as floats, so both components come back NaN.
                List<PosXY_Int> gridPositionList = GetListOfGridPositionsWithInt(grid, find);
                if (gridPositionList.Count == 0) Debug.LogError("int not found: " + find);
                float x = 0;
                float y = 0;
                foreach (PosXY_Int posXY in gridPositionList) {
                    x += posXY.x;
                    y += posXY.y;
                }
                return new Vector3(x / gridPositionList.Count, y / gridPositionList.Count);
            }
            
            // Get a grid with values and returns a list of all positions with the two-dimensional coordinates
            public static List<PosXY_Int> GetListOfGridPositionsWithInt(int[,] grid, int find) {
                // x walks columns and y rows, so each hit (x, y) satisfies grid[y, x] == find;
                // results come column by column, lowest y first.
                List<PosXY_Int> gridPositionList = new List<PosXY_Int>();
                for (int x = 0; x < grid.GetLength(1); x++) {
                    for (int y = 0; y < grid.GetLength(0); y++) {
                        if (grid[y, x] == find) {
                            gridPositionList.Add(new PosXY_Int(x, y));
                        }
                    }
                }
                return gridPositionList;
            }
            
            public static List<Vector3> GetListOfGridPositionsWithIntVector(int[,] grid, int find) {
                List<Vector3> gridPositionList = new List<Vector3>();
                List<PosXY_Int> gridPositionList_2 = GetListOfGridPositionsWithInt(grid, find);
                foreach (PosXY_Int posXY in gridPositionList_2) {
                    gridPositionList.Add(posXY.GetVector3());
                }
                return gridPositionList;
            }
            
            /// <summary>
            /// Swaps row y with row yLength - 1 - y in place and returns the same array, so the
            /// caller's grid changes too. With 3 rows, rows 0 and 2 swap and row 1 stays.
            /// </summary>
            public static int[,] InvertGridY(int[,] grid) {
                int xLength = grid.GetLength(1);
                int yLength = grid.GetLength(0);
                for (int x = 0; x < xLength; x++) {
                    for (int y = 0; y < Mathf.Floor(yLength / 2); y++) {
                        int _value = grid[y, x];
                        grid[y, x] = grid[yLength - 1 - y, x];
                        grid[yLength - 1 - y, x] = _value;
                    }
                }
                return grid;
            }

            /// <summary>
            /// Width is the column count and height the row count: a 2-row, 3-column array gives
            /// (3, 2).
            /// </summary>
            public static PosXY_Int GetSize(int[,] grid) {
                return new PosXY_Int(grid.GetLength(1), grid.GetLength(0));
            }
            
            // Returns grid of exceptional pathfinding walls
            // ALL (non-1) positions are NOT walls!
            public static int[,] GetPathfindingWalls(int[,] grid) {
                // New array of the same shape keeping 1 and turning every other value into 0, the
                // format ApplyPathfindingWalls and RemovePathfindingWalls read.
                int[,] _gridArr = new int[grid.GetLength(0), grid.GetLength(1)];
                for (int x = 0; x < grid.GetLength(0); x++) {
                    for (int y = 0; y < grid.GetLength(1); y++) {
                        if (grid[x, y] == 1) {
                            _gridArr[x, y] = 1;
                        } else {
                            _gridArr[x, y] = 0;
                        }
                    }
                }
                return _gridArr;
            }
            
            // Only included ints are allowed
            public static int[,] GetPathfindingWalls(int[,] grid, params int[] wallIntArr) {
                // Any value listed in wallIntArr becomes 1: with {1, 3}, a row {0, 1, 3, 2}
                // becomes {0, 1, 1, 0}. Calling with only the grid picks the other overload; an
                // explicit empty array yields all zeros.
                int[,] _gridArr = new int[grid.GetLength(0), grid.GetLength(1)];
                for (int x = 0; x < grid.GetLength(0); x++) {
                    for (int y = 0; y < grid.GetLength(1); y++) {
                        _gridArr[x, y] = 0;
                        foreach (int i in wallIntArr) {
                            if (grid[x, y] == i) _gridArr[x, y] = 1;
                        }
                    }
                }
                return _gridArr;
            }
            
            /// <summary>
            /// Each row is prepended, so row 0 ends up on the last printed line and y reads upward.
            /// </summary>
            public static void PrintGrid(int[,] grid) {
                string _gridArrString = string.Empty;
                for (int x = 0; x < grid.GetLength(0); x++) {
                    string _rowString = string.Empty;
                    for (int y = 0; y < grid.GetLength(1); y++) {
                        _rowString += grid[x, y];
                    }
                    _gridArrString = _rowString + "\n" + _gridArrString;
                }
                Debug.Log(_gridArrString);
            }
            
            /// <summary>
            /// Turns clockwise: Right returns the very same array, Left a new one turned 180°, Down
            /// a new one with width and height swapped turned 90°, and Up the Down result turned
            /// another 180°. For the entrance grid {{0,2},{0,2}} the 2 cells sit at x = 1 for
            /// Right, y = 0 for Down, x = 0 for Left and y = 1 for Up.
            /// </summary>
            public static int[,] RotateGrid(int[,] grid, Dir dir) {
                switch (dir) {
                    default:
                    case Dir.Right: return grid;
                    case Dir.Left:
                        int[,] _gridArrClone = new int[grid.GetLength(0), grid.GetLength(1)];
                        int _xMax = grid.GetLength(1) - 1;
                        int _yMax = grid.GetLength(0) - 1;
                        for (int x = 0; x < grid.GetLength(1); x++) {
                            for (int y = 0; y < grid.GetLength(0); y++) {
                                _gridArrClone[y, x] = grid[_yMax - y, _xMax - x];
                            }
                        }
                        return _gridArrClone;
                    case Dir.Down:
                        int[,] _gridArrClone2 = new int[grid.GetLength(1), grid.GetLength(0)];
                        int _xMax2 = grid.GetLength(1) - 1;
                        int _yMax2 = grid.GetLength(0) - 1;
                        for (int x = 0; x < _gridArrClone2.GetLength(1); x++) {
                            for (int y = 0; y < _gridArrClone2.GetLength(0); y++) {
                                // Source cell (i, j) lands at (j, width - 1 - i), a clockwise
                                // quarter turn with y pointing up.
                                _gridArrClone2[y, x] = grid[x, _xMax2 - y];
                            }
                        }
                        return _gridArrClone2;
                    case Dir.Up:
                        grid = RotateGrid(grid, Dir.Down);
                        int[,] _gridArrClone3 = new int[grid.GetLength(0), grid.GetLength(1)];
                        int _xMax3 = grid.GetLength(1) - 1;
                        int _yMax3 = grid.GetLength(0) - 1;
                        for (int x = 0; x < _gridArrClone3.GetLength(1); x++) {
                            for (int y = 0; y < _gridArrClone3.GetLength(0); y++) {
                                _gridArrClone3[y, x] = grid[_yMax3 - y, _xMax3 - x];
                            }
                        }
                        return _gridArrClone3;
                }
            }
            
            /*
             * Wall
             * */
            public static List<PosXY_Int> GetExternalWallPositionList(int[,] grid, Dir dir, bool hasWallUp, bool hasWallDown, bool hasWallLeft, bool hasWallRight) {
                // Lists cells one step outside the footprint on each requested side, plus a corner
                // where two requested sides meet; sides and size refer to the grid as passed,
                // before rotation.
                List<PosXY_Int> posXYList = new List<PosXY_Int>();

                PosXY_Int size = GetSize(grid);
                PosXY_Int origin;
                // Each origin plus the rotation in GetOffsetDirVector maps the footprint onto
                // cells starting at (0, 0): for Down and a 2x1 grid the origin is (0, 1), and
                // local (1, 0) lands on (0, -1) + (0, 1) = (0, 0).
                switch (dir) {
                    default:
                    case Dir.Right: origin = new PosXY_Int(0, 0); break;
                    case Dir.Up: origin = new PosXY_Int(size.y - 1, 0); break;
                    case Dir.Down: origin = new PosXY_Int(0, size.x - 1); break;
                    case Dir.Left: origin = new PosXY_Int(size.x - 1, size.y - 1); break;
                }

                for (int x = 0; x < size.x; x++) {
                    // With that Down 2x1 grid the up side gives (1, 1) and (1, 0), the column
                    // right of the turned footprint.
                    if (hasWallUp) posXYList.Add(origin + new PosXY_Int(GetOffsetDirVector(dir, x, size.y)));
                    if (hasWallDown) posXYList.Add(origin + new PosXY_Int(GetOffsetDirVector(dir, x, -1)));
                }
                for (int y = 0; y < size.y; y++) {
                    if (hasWallLeft) posXYList.Add(origin + new PosXY_Int(GetOffsetDirVector(dir, -1, y)));
                    if (hasWallRight) posXYList.Add(origin + new PosXY_Int(GetOffsetDirVector(dir, size.x, y)));
                }

                // Corners
                if (hasWallRight && hasWallUp) posXYList.Add(origin + new PosXY_Int(GetOffsetDirVector(dir, size.x, size.y)));
                // Corners come only from pairs of sides, so no cell repeats; all four flags on a w
                // by h grid yield 2w + 2h + 4 cells.
                if (hasWallRight && hasWallDown) posXYList.Add(origin + new PosXY_Int(GetOffsetDirVector(dir, size.x, -1)));
                if (hasWallLeft && hasWallUp) posXYList.Add(origin + new PosXY_Int(GetOffsetDirVector(dir, -1, size.y)));
                if (hasWallLeft && hasWallDown) posXYList.Add(origin + new PosXY_Int(GetOffsetDirVector(dir, -1, -1)));
                
                return posXYList;
            }

        }
        
    }
    
}

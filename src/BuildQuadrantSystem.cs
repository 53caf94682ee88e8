/*
 * Keeps a fixed grid of square cells over a rectangular world area and answers which cell a world
 * position falls in, whether a building may be placed there, and which building occupies it. Init
 * must run before any lookup: it sizes the grid from the area and cell size, creates one Single
 * per cell, and caches the array lengths that every clamp uses. Placement code marks cells valid
 * with SetValidArea, checks footprints with CanBuild, and then records or clears the occupant cell
 * by cell. Each Single holds its occupant and valid flag and raises its own change event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Build Quadrant System v1
 * Grid square system with optimized lookup
 * Uses simple Abstraction to take care of
 * - converting between World Position <-> X,Y
 * - optimized lookup of grid quadrant value by querying the quadrant's x,y value
 * */
public static class BuildQuadrantSystem {


    /// <summary>
    /// Raised once per SetValidArea call, after every cell in the rectangle is updated, with a null
    /// sender and empty args.
    /// </summary>
    public static event EventHandler OnValidAreaChanged;



    /// <summary>
    /// Grid of cells indexed [x, y]; x grows with world x and y with world y from minXY.
    /// </summary>
    private static Single[,] singleArr;
    /// <summary>
    /// Side length of one cell in world units; it divides every position conversion and radius.
    /// </summary>
    public static float quadrantSize;
    private static Vector3 minXY;
    private static Vector3 maxXY;

    /// <summary>
    /// Cached copies of singleArr.GetLength(0) and (1), set at the end of Init; every clamp in this
    /// class compares against them.
    /// </summary>
    private static int singleArrGetLength0;
    private static int singleArrGetLength1;

    /// <summary>
    /// Calls CleanUp on each cell and drops the array, so any Single still referenced elsewhere is
    /// detached from the grid.
    /// </summary>
    public static void CleanUp() {
        if (singleArr != null) {
            for (int x = 0; x < singleArr.GetLength(0); x++) {
                for (int y = 0; y < singleArr.GetLength(1); y++) {
                    singleArr[x, y].CleanUp();
                    singleArr[x, y] = null;
                }
            }
        }

        singleArr = null;
    }


    /// <summary>
    /// Example: quadrantSize 10, minXY (0,0), maxXY (100,50) gives a 10 by 5 grid, and cell (2,3)
    /// spans (20,30) to (30,40). Earlier cells are discarded first, so Init can be called again to
    /// rebuild.
    /// </summary>
    public static void Init(float quadrantSize, Vector3 minXY, Vector3 maxXY) {
        CleanUp();

        BuildQuadrantSystem.quadrantSize = quadrantSize;
        BuildQuadrantSystem.minXY = minXY;
        BuildQuadrantSystem.maxXY = maxXY;

        // RoundToInt, so an area that is not a whole number of cells gains or loses a partial cell
        // at the max edge: a width of 95 with size 10 rounds to 10 columns.
        int sizeX = Mathf.RoundToInt((maxXY.x - minXY.x) / quadrantSize);
        int sizeY = Mathf.RoundToInt((maxXY.y - minXY.y) / quadrantSize);
        Debug.Log("BuildQuadrantSystem.Init: " + quadrantSize + " :: " + sizeX + "," + sizeY);

        // Each Single keeps its own world-space corners so it can report its center and draw
        // itself without the static fields.
        singleArr = new Single[sizeX, sizeY];
        for (int x = 0; x < sizeX; x++) {
            for (int y = 0; y < sizeY; y++) {
                singleArr[x, y] = new Single(x, y, minXY + new Vector3(x * quadrantSize, y * quadrantSize), minXY + new Vector3((x + 1) * quadrantSize, (y + 1) * quadrantSize));
            }
        }

        // Cached here, after the array exists; all clamps read these values.
        singleArrGetLength0 = singleArr.GetLength(0);
        singleArrGetLength1 = singleArr.GetLength(1);
    }

    public static Single GetSingle(MyUtils.PosXY_Int posXY) {
        return GetSingle(posXY.x, posXY.y);
    }

    /// <summary>
    /// Out-of-range indices are clamped to the nearest edge cell rather than rejected, so (-3, 99)
    /// on a 10 by 5 grid returns cell (0, 4). Never returns null once Init has run.
    /// </summary>
    public static Single GetSingle(int x, int y) {
        if (x < 0) x = 0;
        if (y < 0) y = 0;
        if (x >= singleArrGetLength0) x = singleArrGetLength0 - 1;
        if (y >= singleArrGetLength1) y = singleArrGetLength1 - 1;
        return singleArr[x, y];
    }

    /// <summary>
    /// Positions outside the area map to the nearest edge cell through the clamp in GetSingle(int,
    /// int).
    /// </summary>
    public static Single GetSingle(Vector3 position) {
        int x, y;
        ConvertVectorPosition(position, out x, out y);
        return GetSingle(x, y);
    }

    /// <summary>
    /// Both corners are clamped into the grid, and the rectangle includes both corner cells; if the
    /// upper-right corner maps below or left of the lower-left one, the loops run zero times and
    /// the result is empty.
    /// </summary>
    private static Single[] GetSingleListRect(Vector3 posLowerLeft, Vector3 posUpperRight) {
        int x, y, x2, y2;
        ConvertVectorPositionValidate(posLowerLeft, out x, out y);
        ConvertVectorPositionValidate(posUpperRight, out x2, out y2);

        List<Single> singleList = new List<Single>();
        for (int i = x; i <= x2; i++) {
            for (int j = y; j <= y2; j++) {
                singleList.Add(singleArr[i, j]);
            }
        }
        return singleList.ToArray();
    }

    /// <summary>
    /// Radius is in world units, converted to whole cells by the overload below.
    /// </summary>
    private static List<Single> GetSingleRadiusList(Vector3 position, float radius) {
        return GetSingleRadiusList(GetSingle(position), radius);
    }

    private static List<Single> GetSingleRadiusList(Single single, float radius) {
        // Rounded up so the square of cells reaches at least as far as the radius: radius 15 with
        // size 10 gives 2 cells.
        int radiusQuadrant = Mathf.CeilToInt(radius / quadrantSize);
        return GetSingleRadiusList(single, radiusQuadrant);
    }

    private static List<Single> GetSingleRadiusList(Single single, int radiusQuadrant) {
        return GetSingleRadiusList(single.GetX(), single.GetY(), radiusQuadrant);
    }

    /// <summary>
    /// Returns a square, not a circle: every cell within radiusQuadrant steps on both axes, so
    /// radius 2 around (5,5) covers x and y 3..7, 25 cells. Edges are clipped to the grid, so near
    /// a corner the list is smaller.
    /// </summary>
    private static List<Single> GetSingleRadiusList(int centerX, int centerY, int radiusQuadrant) {
        List<Single> quadrantVectorList = new List<Single>();

        int x0 = centerX - radiusQuadrant;
        int y0 = centerY - radiusQuadrant;
        int x1 = centerX + radiusQuadrant;
        int y1 = centerY + radiusQuadrant;

        // Clipped rather than clamped, so the square shrinks at the edges instead of repeating
        // edge cells.
        if (x0 < 0) x0 = 0;
        if (y0 < 0) y0 = 0;
        if (x1 >= singleArrGetLength0) x1 = singleArrGetLength0 - 1;
        if (y1 >= singleArrGetLength1) y1 = singleArrGetLength1 - 1;

        for (int newX = x0; newX <= x1; newX++) {
            for (int newY = y0; newY <= y1; newY++) {
                quadrantVectorList.Add(singleArr[newX, newY]);
            }
        }

        return quadrantVectorList;
    }

    /// <summary>
    /// Builds one list per whole-cell radius from 0 up to ceil(maxRadius / quadrantSize); maxRadius
    /// 15 with size 10 gives radii 0, 1 and 2 with 1, 9 and 25 positions before edge clipping. Each
    /// list contains the inner ones, since each is a full square.
    /// </summary>
    private static List<List<MyUtils.PosXY_Int>> GetSinglePosXYRadiusListList(Single single, float maxRadius) {
        List<List<MyUtils.PosXY_Int>> singleList = new List<List<MyUtils.PosXY_Int>>();
        int radiusQuadrant = Mathf.CeilToInt(maxRadius / quadrantSize);
        for (int currentRadius = 0; currentRadius <= radiusQuadrant; currentRadius++) {
            List<MyUtils.PosXY_Int> l = GetSinglePosXYRadiusList(single, currentRadius);
            singleList.Add(l);
        }
        return singleList;
    }

    /// <summary>
    /// Same square and clipping as GetSingleRadiusList, but returns new coordinate values instead
    /// of the cells.
    /// </summary>
    private static List<MyUtils.PosXY_Int> GetSinglePosXYRadiusList(Single single, int radiusQuadrant) {
        List<MyUtils.PosXY_Int> posXYList = new List<MyUtils.PosXY_Int>();
        int centerX = single.GetX();
        int centerY = single.GetY();

        int x0 = centerX - radiusQuadrant;
        int y0 = centerY - radiusQuadrant;
        int x1 = centerX + radiusQuadrant;
        int y1 = centerY + radiusQuadrant;

        if (x0 < 0) x0 = 0;
        if (y0 < 0) y0 = 0;
        if (x1 >= singleArrGetLength0) x1 = singleArrGetLength0 - 1;
        if (y1 >= singleArrGetLength1) y1 = singleArrGetLength1 - 1;

        for (int newX = x0; newX <= x1; newX++) {
            for (int newY = y0; newY <= y1; newY++) {
                posXYList.Add(new MyUtils.PosXY_Int { x = newX, y = newY });
            }
        }

        return posXYList;
    }

    /// <summary>
    /// A cell can be built on only when it is marked valid and has no occupant.
    /// </summary>
    public static bool CanBuild(MyUtils.PosXY_Int posXY) {
        return GetSingle(posXY.x, posXY.y).CanBuild();
    }

    /// <summary>
    /// Checks the footprint starting at the cell containing position and extending
    /// GetBuildingQuadrantSize(buildingType) cells toward +x and +y; the first blocked cell returns
    /// false. Indices go through GetSingle, so they are clamped to the grid.
    /// </summary>
    public static bool CanBuild(Vector3 position, NinjaTycoon.BuildingType buildingType) {
        MyUtils.PosXY_Int posXY = GetSingle(position).GetPosXY();
        for (int x = posXY.x; x < posXY.x + NinjaTycoon.GetBuildingQuadrantSize(buildingType).x; x++) {
            for (int y = posXY.y; y < posXY.y + NinjaTycoon.GetBuildingQuadrantSize(buildingType).y; y++) {
                if (!GetSingle(x, y).CanBuild()) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Same footprint check, but a blocked cell passes when its occupant is ignoreBuilding, so a
    /// building can be tested against its own current cells. A cell held by ignoreBuilding passes
    /// regardless of its valid flag.
    /// </summary>
    public static bool CanBuild(Vector3 position, NinjaTycoon.BuildingType buildingType, V_ObjectInfo_NinjaTycoon_Building ignoreBuilding) {
        MyUtils.PosXY_Int posXY = GetSingle(position).GetPosXY();
        for (int x = posXY.x; x < posXY.x + NinjaTycoon.GetBuildingQuadrantSize(buildingType).x; x++) {
            for (int y = posXY.y; y < posXY.y + NinjaTycoon.GetBuildingQuadrantSize(buildingType).y; y++) {
                // A blocked cell fails if it is empty (so it is blocked only because it is not
                // valid) or if another building occupies it.
                if (!GetSingle(x, y).CanBuild()) {
                    // Can't build
                    if (GetSingle(x, y).IsEmpty() || GetSingle(x, y).GetInfoBuilding() != ignoreBuilding) {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Uses the building's own footprint size.
    /// </summary>
    public static void AddInfoBuildingWithSize(MyUtils.PosXY_Int lowerLeftPosXY, V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
        AddInfoBuildingWithSize(lowerLeftPosXY, infoBuilding, infoBuilding.GetQuadrantSize());
    }

    /// <summary>
    /// Writes infoBuilding into every cell of the footprint from the lower-left corner; an occupant
    /// already there is replaced, and each cell raises its own OnInfoBuildingChanged.
    /// </summary>
    public static void AddInfoBuildingWithSize(MyUtils.PosXY_Int lowerLeftPosXY, V_ObjectInfo_NinjaTycoon_Building infoBuilding, MyUtils.PosXY_Int quadrantSize) {
        for (int x = lowerLeftPosXY.x; x < lowerLeftPosXY.x + quadrantSize.x; x++) {
            for (int y = lowerLeftPosXY.y; y < lowerLeftPosXY.y + quadrantSize.y; y++) {
                AddInfoBuilding(new MyUtils.PosXY_Int(x, y), infoBuilding);
            }
        }
    }

    public static void AddInfoBuilding(MyUtils.PosXY_Int posXY, V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
        GetSingle(posXY).AddInfoBuilding(infoBuilding);
    }

    /// <summary>
    /// Clears every cell in the building's footprint, whatever occupant each cell currently holds.
    /// </summary>
    public static void RemoveInfoBuildingWithSize(MyUtils.PosXY_Int lowerLeftPosXY, V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
        for (int x = lowerLeftPosXY.x; x < lowerLeftPosXY.x + infoBuilding.GetQuadrantSize().x; x++) {
            for (int y = lowerLeftPosXY.y; y < lowerLeftPosXY.y + infoBuilding.GetQuadrantSize().y; y++) {
                RemoveInfoBuilding(new MyUtils.PosXY_Int(x, y));
            }
        }
    }

    public static void RemoveInfoBuilding(MyUtils.PosXY_Int posXY) {
        GetSingle(posXY).RemoveInfoBuilding();
    }

    /// <summary>
    /// Sets or clears the valid flag on the inclusive cell rectangle between the two world
    /// positions, clamped to the grid; occupants are left untouched.
    /// </summary>
    public static void SetValidArea(Vector3 lowerLeft, Vector3 upperRight, bool set) {
        Single[] singleList = GetSingleListRect(lowerLeft, upperRight);
        foreach (Single single in singleList) {
            single.SetValid(set);
        }

        if (OnValidAreaChanged != null) OnValidAreaChanged(null, EventArgs.Empty);
    }

    /// <summary>
    /// Scans the whole grid with x in the outer loop, so results are ordered by column, then row.
    /// </summary>
    public static List<MyUtils.PosXY_Int> GetValidList() {
        List<MyUtils.PosXY_Int> validList = new List<MyUtils.PosXY_Int>();
        for (int x = 0; x < singleArrGetLength0; x++) {
            for (int y = 0; y < singleArrGetLength1; y++) {
                if (singleArr[x, y].IsValid()) {
                    validList.Add(singleArr[x, y].GetPosXY());
                }
            }
        }
        return validList;
    }

    /// <summary>
    /// Subscriptions are stored on the Single instance, so Init, which creates new cells, leaves
    /// earlier subscriptions on the discarded ones.
    /// </summary>
    public static void AddOnInfoBuildingChanged(MyUtils.PosXY_Int posXY, EventHandler OnInfoBuildingChanged) {
        Single single = GetSingle(posXY);
        single.OnInfoBuildingChanged += OnInfoBuildingChanged;
    }

    public static void RemoveOnInfoBuildingChanged(MyUtils.PosXY_Int posXY, EventHandler OnInfoBuildingChanged) {
        Single single = GetSingle(posXY);
        single.OnInfoBuildingChanged -= OnInfoBuildingChanged;
    }


    /// <summary>
    /// The cast truncates toward zero: (25,37) with size 10 and origin (0,0) gives (2,3), and -5
    /// gives 0, not -1. Results may still fall outside the grid.
    /// </summary>
    private static void ConvertVectorPosition(Vector3 position, out int x, out int y) {
        x = (int)((position.x - minXY.x) / quadrantSize);
        y = (int)((position.y - minXY.y) / quadrantSize);
    }

    /// <summary>
    /// Clamps the converted indices into the grid, as GetSingle does, for callers that index
    /// singleArr directly.
    /// </summary>
    private static void ConvertVectorPositionValidate(Vector3 position, out int x, out int y) {
        ConvertVectorPosition(position, out x, out y);
        if (x < 0) x = 0;
        if (y < 0) y = 0;
        if (x >= singleArrGetLength0) x = singleArrGetLength0 - 1;
        if (y >= singleArrGetLength1) y = singleArrGetLength1 - 1;
    }


    /// <summary>
    /// One grid cell: fixed indices and world corners, plus the mutable occupant and valid flag
    /// that CanBuild combines.
    /// </summary>
    public class Single {
        public event EventHandler OnInfoBuildingChanged;
        private int x;
        private int y;
        private Vector3 minXY;
        private Vector3 maxXY;
        /// <summary>
        /// Null means empty; IsEmpty and CanBuild rely on this.
        /// </summary>
        private V_ObjectInfo_NinjaTycoon_Building infoBuilding;
        /// <summary>
        /// Starts false, so no cell can be built on until SetValidArea marks it.
        /// </summary>
        private bool valid;

        public Single(int x, int y, Vector3 minXY, Vector3 maxXY) {
            this.x = x;
            this.y = y;
            this.minXY = minXY;
            this.maxXY = maxXY;
            this.valid = false;
        }

        public void CleanUp() {
        }

        /// <summary>
        /// Midpoint of the cell's corners: cell (2,3) with size 10 from origin (0,0) gives (25,35).
        /// </summary>
        public Vector3 GetCenterPosition() {
            return minXY + (maxXY - minXY) / 2f;
        }

        public int GetX() {
            return x;
        }

        public int GetY() {
            return y;
        }

        public MyUtils.PosXY_Int GetPosXY() {
            return new MyUtils.PosXY_Int(x, y);
        }

        /// <summary>
        /// Stores a single occupant, replacing any previous one, then notifies subscribers.
        /// </summary>
        public void AddInfoBuilding(V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
            this.infoBuilding = infoBuilding;
            if (OnInfoBuildingChanged != null) OnInfoBuildingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the change event even when the cell was already empty.
        /// </summary>
        public void RemoveInfoBuilding() {
            infoBuilding = null;
            if (OnInfoBuildingChanged != null) OnInfoBuildingChanged(this, EventArgs.Empty);
        }

        public V_ObjectInfo_NinjaTycoon_Building GetInfoBuilding() {
            return infoBuilding;
        }

        public bool IsEmpty() {
            return infoBuilding == null;
        }

        public bool CanBuild() {
            return valid && IsEmpty();
        }

        public bool IsValid() {
            return valid;
        }

        public void SetValid(bool set) {
            valid = set;
        }


        #region DEBUG
        public void Debug_DrawQuadrant(Color color) {
            Debug_DrawQuadrant(color, 0f);
        }

        public void Debug_DrawQuadrant(float timer) {
            Debug_DrawQuadrant(Color.green, timer);
        }

        /// <summary>
        /// Draws the cell outline on the z = 0 plane for timer seconds; with 0 the lines last one
        /// frame.
        /// </summary>
        public void Debug_DrawQuadrant(Color color, float timer) {
            // The far corner is pulled in by half a unit, so adjacent outlines do not overlap.
            Vector3 one = maxXY;
            one.x -= .5f;
            one.y -= .5f;

            Debug.DrawLine(new Vector3(minXY.x, minXY.y), new Vector3(one.x, minXY.y), color, timer);
            Debug.DrawLine(new Vector3(minXY.x, minXY.y), new Vector3(minXY.x, one.y), color, timer);
            Debug.DrawLine(new Vector3(minXY.x, one.y), new Vector3(one.x, one.y), color, timer);
            Debug.DrawLine(new Vector3(one.x, minXY.y), new Vector3(one.x, one.y), color, timer);
        }

        private string DebugString() {
            string debugStr = string.Empty;
            return debugStr;
        }

        public string ToStringXY() {
            return "[" + x + "," + y + "]";
        }
        #endregion

    }
}

/*
 * Divides a rectangular world area into a grid of square cells and lets callers store at most one
 * object per cell, looked up by world position or by integer grid coordinates. Each cell is a
 * QuadrantSystemSingle created through CreateSingle, set up with its own bounds, and has its
 * change event relayed to OnAnySingleObjectChanged. World positions go through
 * ConvertVectorPosition and are then clamped to the grid, so lookups outside the area land on edge
 * cells instead of throwing. Multi-cell footprints are checked, filled or emptied as rectangles
 * from a lower-left cell. The grid can grow after creation through ModifySize, which raises
 * OnSizeModified.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

/*
 * Quadrant System
 * */
public class QuadrantSystem<TSingle, TSingleObject> where TSingle : QuadrantSystemSingle<TSingleObject>, new() {


    // Event fires whenever any QuadrantSystemSingle object changes
    public event EventHandler OnAnySingleObjectChanged;
    // Event fires when the size changes
    public event EventHandler OnSizeModified;

    /// <summary>
    /// Indexed [x, y] with x as the column from minXY.x and y as the row from minXY.y; Init fills
    /// every slot, and CleanUp sets the array to null.
    /// </summary>
    private TSingle[,] singleArr;
    /// <summary>
    /// Side length of one square cell in world units, used for every world-to-grid conversion and
    /// every cell's bounds.
    /// </summary>
    private float quadrantSize;
    /// <summary>
    /// minXY is the anchor for cell (0,0), and it never changes after Init; maxXY is only used for
    /// the centre and for the stopping test in GetSingleListLineDir.
    /// </summary>
    private Vector3 minXY;
    private Vector3 maxXY;

    /// <summary>
    /// Cached array lengths, used by the clamping code, the rectangle checks and the list builders.
    /// Init and ModifySize must refresh them whenever singleArr is replaced.
    /// </summary>
    private int singleArrGetLength0;
    private int singleArrGetLength1;

    /// <summary>
    /// Reused by GetSingleListLineDir and allocated on its first call, so every call returns this
    /// same list instance.
    /// </summary>
    private List<TSingle> GetSingleListLineDir_cachedTSingleList;


    // Create new Quadrant System with quadrant size, lower left and upper right position
    public QuadrantSystem(float quadrantSize, Vector3 minXY, Vector3 maxXY) {
        Init(quadrantSize, minXY, maxXY);
    }


    // Method for child classes to override
    public virtual TSingle CreateSingle() {
        // to be replaced by child classes
        return new TSingle();
    }

    // Init Quadrant System with quadrant size, lower left and upper right position
    private void Init(float quadrantSize, Vector3 minXY, Vector3 maxXY) {
        this.quadrantSize = quadrantSize;
        this.minXY = minXY;
        this.maxXY = maxXY;


        // Cell counts are rounded from the area size, e.g. width 104 with quadrantSize 10 gives
        // 10.4, which becomes 10 columns. The maxXY stored above stays at 104, so it can differ
        // from the grid's real right edge.
        int width = Mathf.RoundToInt((maxXY.x - minXY.x) / quadrantSize);
        int height = Mathf.RoundToInt((maxXY.y - minXY.y) / quadrantSize);

        // Create Quadrant Array
        singleArr = new TSingle[width, height];


        // Cell (x, y) spans minXY + (x, y) * quadrantSize up to the next multiple; Setup also
        // marks the cell valid and calls its Start hook.
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                TSingle quadrantSystemSingle = CreateSingle();
                quadrantSystemSingle.Setup(x, y, minXY + new Vector3(x * quadrantSize, y * quadrantSize), minXY + new Vector3((x + 1) * quadrantSize, (y + 1) * quadrantSize));
                // Forwards each cell's change notification with the cell itself as sender, so a
                // listener on OnAnySingleObjectChanged can tell which cell changed.
                quadrantSystemSingle.OnObjectChanged += (object sender, EventArgs e) => {
                    if (OnAnySingleObjectChanged != null) OnAnySingleObjectChanged(sender, e);
                };
                singleArr[x, y] = quadrantSystemSingle;
            }
        }


        // Must run after the array exists, because clamping in GetSingle and GetPosXY relies on
        // these values.
        singleArrGetLength0 = singleArr.GetLength(0);
        singleArrGetLength1 = singleArr.GetLength(1);
    }

    /// <summary>
    /// Empties the stored object in every cell without raising OnObjectChanged, since
    /// QuadrantSystemSingle.Clear only resets the field. Validity flags are left as they are.
    /// </summary>
    public void Clear() {
        if (singleArr != null) {
            for (int x = 0; x < singleArr.GetLength(0); x++) {
                for (int y = 0; y < singleArr.GetLength(1); y++) {
                    singleArr[x, y].Clear();
                }
            }
        }
    }

    /// <summary>
    /// Gives each cell its CleanUp hook and then drops the grid. Any later call that reads
    /// singleArr needs a new Init first.
    /// </summary>
    public void CleanUp() {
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
    /// The lambda reads singleArr each time it runs, so after ModifySize it draws the resized grid.
    /// Debug_DrawQuadrant(Color) draws with a duration of 0, which shows the lines for one frame.
    /// </summary>
    public void DebugDrawAllQuadrants(Color? color = null) {
        Debug.Log("### DebugDrawAllQuadrants");
        if (color == null) color = Color.cyan;
        V_Object.CreateDebugUpdater(_ => {
            for (int x = 0; x < singleArr.GetLength(0); x++) {
                for (int y = 0; y < singleArr.GetLength(1); y++) {
                    singleArr[x, y].Debug_DrawQuadrant((Color)color);
                }
            }
        });
    }

    /// <summary>
    /// Same drawing loop as DebugDrawAllQuadrants, limited to cells whose object is not null.
    /// </summary>
    public void DebugDrawNotEmptyQuadrants(Color? color = null) {
        Debug.Log("### DebugDrawNotEmptyQuadrants");
        if (color == null) color = Color.cyan;
        V_Object.CreateDebugUpdater(_ => {
            for (int x = 0; x < singleArr.GetLength(0); x++) {
                for (int y = 0; y < singleArr.GetLength(1); y++) {
                    TSingle single = singleArr[x, y];
                    if (!single.IsEmpty()) {
                        singleArr[x, y].Debug_DrawQuadrant((Color)color);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Highlights the cells that were marked invalid through SetValid, in red unless another colour
    /// is given.
    /// </summary>
    public void DebugDrawNotValidQuadrants(Color? color = null) {
        Debug.Log("### DebugDrawNotValidQuadrants");
        if (color == null) color = Color.red;
        V_Object.CreateDebugUpdater(_ => {
            for (int x = 0; x < singleArr.GetLength(0); x++) {
                for (int y = 0; y < singleArr.GetLength(1); y++) {
                    TSingle single = singleArr[x, y];
                    if (!single.IsValid()) {
                        singleArr[x, y].Debug_DrawQuadrant((Color)color);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Draws only the cell under the mouse; the mouse world position is clamped through GetSingle,
    /// so it falls on an edge cell when the pointer is outside the grid.
    /// </summary>
    public void DebugDrawOnMouseOver(Color? color = null) {
        Debug.Log("### DebugDrawOnMouseOver");
        if (color == null) color = Color.cyan;
        V_Object.CreateDebugUpdater(_ => {
            GetSingle(UtilsClass.GetMouseWorldPosition()).Debug_DrawQuadrant((Color)color);
        });
    }

    /// <summary>
    /// Positive values add columns on the right and rows on the top, and the origin minXY stays
    /// fixed, so existing cells keep their coordinates and objects.
    /// </summary>
    public void ModifySize(int modifyX, int modifyY) {
        if (modifyX == 0 && modifyY == 0) return;
        int width = GetWidth() + modifyX;
        int height = GetHeight() + modifyY;
        // Create new Quadrant Array
        TSingle[,] newSingleArr = new TSingle[width, height];

        // When a value is negative, the new array is smaller and only the cells inside the new
        // bounds are copied across. The cells that fall outside are not cleaned up or cleared.
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                // The existing cell object is reused, so its event subscription and stored object
                // carry over unchanged.
                if (x < singleArr.GetLength(0) && y < singleArr.GetLength(1)) {
                    // Quadrant exists on original grid, assign it
                    newSingleArr[x, y] = singleArr[x, y];
                } else {
                    // Quadrant doesn't exist on original grid, create new
                    TSingle quadrantSystemSingle = CreateSingle();
                    quadrantSystemSingle.Setup(x, y, minXY + new Vector3(x * quadrantSize, y * quadrantSize), minXY + new Vector3((x + 1) * quadrantSize, (y + 1) * quadrantSize));
                    quadrantSystemSingle.OnObjectChanged += (object sender, EventArgs e) => {
                        if (OnAnySingleObjectChanged != null) OnAnySingleObjectChanged(sender, e);
                    };
                    newSingleArr[x, y] = quadrantSystemSingle;
                }
            }
        }

        // Refreshed before singleArr is swapped so the clamping bounds match the new grid.
        singleArrGetLength0 = newSingleArr.GetLength(0);
        singleArrGetLength1 = newSingleArr.GetLength(1);

        // Unlike Init, maxXY is recomputed from whole cells, e.g. 10 columns of size 10 from x 0
        // puts maxXY.x at 100.
        maxXY = minXY + new Vector3(singleArrGetLength0 * quadrantSize, singleArrGetLength1 * quadrantSize);

        singleArr = newSingleArr;
        // Trigger callback
        if (OnSizeModified != null) OnSizeModified(this, EventArgs.Empty);
    }

    /// <summary>
    /// Midpoint of minXY and maxXY; after Init this can lie off the grid's true centre when the
    /// area size is not a multiple of quadrantSize.
    /// </summary>
    public Vector3 GetCenterPosition() {
        return minXY + ((maxXY - minXY) / 2f);
    }

    /// <summary>
    /// GetWidth and GetHeight read singleArr directly, so they throw after CleanUp.
    /// </summary>
    public int GetWidth() {
        return singleArr.GetLength(0);
    }

    public int GetHeight() {
        return singleArr.GetLength(1);
    }

    public Vector3 GetMinXY() {
        return minXY;
    }

    public Vector3 GetMaxXY() {
        return maxXY;
    }

    public Vector3 GetLowerLeftPosition() {
        return minXY;
    }

    public Vector3 GetUpperRightPosition() {
        return maxXY;
    }

    public float GetQuadrantSize() {
        return quadrantSize;
    }

    /// <summary>
    /// Offset from a cell's corner to its centre, with z set to 0.
    /// </summary>
    public Vector3 GetHalfQuadrantSizeVector() {
        return new Vector3(quadrantSize, quadrantSize) * .5f;
    }

    /// <summary>
    /// Converts a world position and then clamps it into the grid, so positions outside the area
    /// give edge coordinates.
    /// </summary>
    public MyUtils.PosXY_Int GetPosXY(Vector3 position) {
        int x, y;
        ConvertVectorPosition(position, out x, out y);
        if (x < 0) x = 0;
        if (y < 0) y = 0;
        if (x >= singleArrGetLength0) x = singleArrGetLength0 - 1;
        if (y >= singleArrGetLength1) y = singleArrGetLength1 - 1;
        return new MyUtils.PosXY_Int(x, y);
    }

    public TSingle GetSingle(MyUtils.PosXY_Int posXY) {
        return GetSingle(posXY.x, posXY.y);
    }

    /// <summary>
    /// Out-of-range indices are clamped to the nearest edge and never throw. For example, (-3, 12)
    /// on a 10x10 grid returns cell (0, 9).
    /// </summary>
    public TSingle GetSingle(int x, int y) {
        if (x < 0) x = 0;
        if (y < 0) y = 0;
        if (x >= singleArrGetLength0) x = singleArrGetLength0 - 1;
        if (y >= singleArrGetLength1) y = singleArrGetLength1 - 1;
        return singleArr[x, y];
    }

    /// <summary>
    /// Clamping happens in GetSingle(int, int), so this result matches GetPosXY for the same
    /// position.
    /// </summary>
    public TSingle GetSingle(Vector3 position) {
        int x, y;
        ConvertVectorPosition(position, out x, out y);
        return GetSingle(x, y);
    }

    public Vector3 GetWorldPositionFromQuadrant(MyUtils.PosXY_Int posXY) {
        return GetWorldPositionFromQuadrant(posXY.x, posXY.y);
    }

    /// <summary>
    /// Returns the centre of the clamped cell, computed from that cell's own bounds.
    /// </summary>
    public Vector3 GetWorldPositionFromQuadrant(int x, int y) {
        return GetSingle(x, y).GetCenterPosition();
    }

    // Get the position of the X,Y Quadrant grid from a world position
    public MyUtils.PosXY_Int GetQuadrantPositionFromWorld(Vector3 worldPosition) {
        // ConvertVectorPositionValidate clamps the result, so this gives the same coordinates as
        // GetPosXY.
        int x, y;
        ConvertVectorPositionValidate(worldPosition, out x, out y);
        return new MyUtils.PosXY_Int(x, y);
    }

    /// <summary>
    /// quadrantSize here is the footprint measured in cells, not the world-unit field of the same
    /// name.
    /// </summary>
    public bool IsValidAndEmptyWithSize(MyUtils.PosXY_Int lowerLeftPosXY, MyUtils.PosXY_Int quadrantSize) {
        // Only the far edges are bounds-checked. A negative lower-left corner reaches GetSingle,
        // which clamps it to column or row 0.
        if (lowerLeftPosXY.x + quadrantSize.x > singleArrGetLength0) return false;
        if (lowerLeftPosXY.y + quadrantSize.y > singleArrGetLength1) return false;
        for (int x = lowerLeftPosXY.x; x < lowerLeftPosXY.x + quadrantSize.x; x++) {
            for (int y = lowerLeftPosXY.y; y < lowerLeftPosXY.y + quadrantSize.y; y++) {
                // Stops at the first cell that is invalid or occupied; a 0x0 footprint skips the
                // loop and returns true.
                if (!GetSingle(x, y).IsValidAndEmpty()) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Same footprint walk as IsValidAndEmptyWithSize, but occupied cells pass as long as they are
    /// valid.
    /// </summary>
    public bool IsValidWithSize(MyUtils.PosXY_Int lowerLeftPosXY, MyUtils.PosXY_Int quadrantSize) {
        if (lowerLeftPosXY.x + quadrantSize.x > singleArrGetLength0) return false;
        if (lowerLeftPosXY.y + quadrantSize.y > singleArrGetLength1) return false;
        for (int x = lowerLeftPosXY.x; x < lowerLeftPosXY.x + quadrantSize.x; x++) {
            for (int y = lowerLeftPosXY.y; y < lowerLeftPosXY.y + quadrantSize.y; y++) {
                if (!GetSingle(x, y).IsValid()) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// No bounds check: GetSingle clamps the coordinates, so any part of the footprint outside the
    /// grid changes the edge cells instead.
    /// </summary>
    public void SetValid(bool valid, MyUtils.PosXY_Int lowerLeftPosXY, MyUtils.PosXY_Int quadrantSize) {
        for (int x = lowerLeftPosXY.x; x < lowerLeftPosXY.x + quadrantSize.x; x++) {
            for (int y = lowerLeftPosXY.y; y < lowerLeftPosXY.y + quadrantSize.y; y++) {
                GetSingle(x, y).SetValid(valid);
            }
        }
    }

    /// <summary>
    /// Scans column by column, from x 0 upward and y 0 upward within each column, and returns the
    /// first cell whose object is null.
    /// </summary>
    public MyUtils.PosXY_Int GetAnyEmptyPosition() {
        for (int x = 0; x < GetWidth(); x++) {
            for (int y = 0; y < GetHeight(); y++) {
                if (singleArr[x, y].IsEmpty()) {
                    return new MyUtils.PosXY_Int(x, y);
                }
            }
        }
        // (0,0) is also returned when no cell is empty, so callers cannot tell that case apart
        // from a free (0,0); GetAnyEmptyPositionNullable returns null instead.
        return new MyUtils.PosXY_Int(0,0);
    }

    public MyUtils.PosXY_Int? GetAnyEmptyPositionNullable() {
        for (int x = 0; x < GetWidth(); x++) {
            for (int y = 0; y < GetHeight(); y++) {
                if (singleArr[x, y].IsEmpty()) {
                    return new MyUtils.PosXY_Int(x, y);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Tests the eight positions at testDistance along the axes and diagonals, in the order up,
    /// down, right, left, then the four diagonals.
    /// </summary>
    public List<MyUtils.PosXY_Int> GetEmptyNeighbouringPositions(MyUtils.PosXY_Int posXY, int testDistance) {
        List<MyUtils.PosXY_Int> posXYList = new List<MyUtils.PosXY_Int>();
        // IsSingleEmpty clamps its argument, so a neighbour past the edge is tested on the edge
        // cell, while the unclamped position is what gets added to the list.
        if (IsSingleEmpty(posXY + new MyUtils.PosXY_Int(+0, +testDistance))) posXYList.Add(posXY + new MyUtils.PosXY_Int(+0, +testDistance));
        if (IsSingleEmpty(posXY + new MyUtils.PosXY_Int(+0, -testDistance))) posXYList.Add(posXY + new MyUtils.PosXY_Int(+0, -testDistance));
        if (IsSingleEmpty(posXY + new MyUtils.PosXY_Int(+testDistance, +0))) posXYList.Add(posXY + new MyUtils.PosXY_Int(+testDistance, +0));
        if (IsSingleEmpty(posXY + new MyUtils.PosXY_Int(-testDistance, +0))) posXYList.Add(posXY + new MyUtils.PosXY_Int(-testDistance, +0));
        if (IsSingleEmpty(posXY + new MyUtils.PosXY_Int(-testDistance, -testDistance))) posXYList.Add(posXY + new MyUtils.PosXY_Int(-testDistance, -testDistance));
        if (IsSingleEmpty(posXY + new MyUtils.PosXY_Int(-testDistance, +testDistance))) posXYList.Add(posXY + new MyUtils.PosXY_Int(-testDistance, +testDistance));
        if (IsSingleEmpty(posXY + new MyUtils.PosXY_Int(+testDistance, -testDistance))) posXYList.Add(posXY + new MyUtils.PosXY_Int(+testDistance, -testDistance));
        if (IsSingleEmpty(posXY + new MyUtils.PosXY_Int(+testDistance, +testDistance))) posXYList.Add(posXY + new MyUtils.PosXY_Int(+testDistance, +testDistance));

        return posXYList;
    }

    /// <summary>
    /// Stores the same object reference in every cell of the footprint. Each cell logs an error if
    /// it already holds an object, and it is overwritten anyway.
    /// </summary>
    public void AddObjectWithSize(MyUtils.PosXY_Int lowerLeftPosXY, TSingleObject singleObject, MyUtils.PosXY_Int quadrantSize) {
        for (int x = lowerLeftPosXY.x; x < lowerLeftPosXY.x + quadrantSize.x; x++) {
            for (int y = lowerLeftPosXY.y; y < lowerLeftPosXY.y + quadrantSize.y; y++) {
                AddObject(new MyUtils.PosXY_Int(x, y), singleObject);
            }
        }
    }

    // Set the QuadrantSystemSingle value at a grid position from a world position
    public void AddObject(Vector3 position, TSingleObject singleObject) {
        // The position is clamped to a cell first and then looked up again by its coordinates, so
        // any world position resolves to some cell.
        AddObject(GetSingle(position).GetPosXY(), singleObject);
    }

    // Set the QuadrantSystemSingle value at a grid position
    public void AddObject(MyUtils.PosXY_Int posXY, TSingleObject singleObject) {
        // The cell raises OnObjectChanged, which reaches OnAnySingleObjectChanged through the
        // relay set up in Init.
        GetSingle(posXY).AddObject(singleObject);
    }


    /*
     * Removed parameter check "TSingleObject singleObject" because I was assigning the "same" src and overriding the
     * reference to null causing issues. Such as the quadrant templates holding a reference to a wrong object.
     * 
     * */
    public void RemoveObjectWithSize(MyUtils.PosXY_Int lowerLeftPosXY, MyUtils.PosXY_Int quadrantSize) {
        // Clears every cell in the footprint without checking what it holds, and each cell raises
        // its change event.
        for (int x = lowerLeftPosXY.x; x < lowerLeftPosXY.x + quadrantSize.x; x++) {
            for (int y = lowerLeftPosXY.y; y < lowerLeftPosXY.y + quadrantSize.y; y++) {
                RemoveObject(new MyUtils.PosXY_Int(x, y));
            }
        }
    }

    // Removes the single objects, logs an error where the object doesn't match the object given
    public void RemoveObjectWithSize(MyUtils.PosXY_Int lowerLeftPosXY, TSingleObject singleObject, MyUtils.PosXY_Int quadrantSize) {
        for (int x = lowerLeftPosXY.x; x < lowerLeftPosXY.x + quadrantSize.x; x++) {
            for (int y = lowerLeftPosXY.y; y < lowerLeftPosXY.y + quadrantSize.y; y++) {
                MyUtils.PosXY_Int posXY = new MyUtils.PosXY_Int(x, y);
                // Uses object.Equals, so null on both sides counts as a match. A mismatch is only
                // logged, and the cell is still emptied below.
                if (!object.Equals(GetSingleObject(posXY), singleObject)) {
                    Debug.LogError($"Object in Quadrant system doesnt match object being removed!\n{GetSingleObject(posXY)} == {singleObject}");
                }
                RemoveObject(posXY);
            }
        }
    }

    // Removes the single object at world position
    public void RemoveObject(Vector3 position) {
        // Clamped like AddObject(Vector3), so a position outside the grid empties an edge cell.
        RemoveObject(GetSingle(position).GetPosXY());
    }
    public void RemoveObject(MyUtils.PosXY_Int posXY) {
        GetSingle(posXY).RemoveObject();
    }

    /// <summary>
    /// Resolves the position through GetPosXY and returns the cell's stored object, or the type's
    /// default when the cell is empty.
    /// </summary>
    public TSingleObject GetSingleObject(Vector3 position) {
        return GetSingleObject(GetPosXY(position));
    }

    public TSingleObject GetSingleObject(MyUtils.PosXY_Int posXY) {
        return GetSingle(posXY).GetObject();
    }

    // Check if QuadrantSystemSingle at the world position is empty
    public bool IsSingleEmpty(Vector3 position) {
        return IsSingleEmpty(GetPosXY(position));
    }

    // Check if QuadrantSystemSingle at the grid position is empty
    public bool IsSingleEmpty(MyUtils.PosXY_Int posXY) {
        return GetSingle(posXY).IsEmpty();
    }


    // Get list of all quadrants
    public List<TSingle> GetSingleList() {
        // Returns a new list in column-major order (x outer, y inner) with width * height entries.
        List<TSingle> singleList = new List<TSingle>();
        for (int x = 0; x < singleArrGetLength0; x++) {
            for (int y = 0; y < singleArrGetLength1; y++) {
                TSingle single = singleArr[x, y];
                singleList.Add(single);
            }
        }
        return singleList;
    }
    /// <summary>
    /// Same traversal as GetSingleList, limited to cells whose object is not null.
    /// </summary>
    protected List<TSingle> GetNotEmptySingleList() {
        List<TSingle> singleList = new List<TSingle>();
        for (int x = 0; x < singleArrGetLength0; x++) {
            for (int y = 0; y < singleArrGetLength1; y++) {
                TSingle single = singleArr[x, y];
                if (!single.IsEmpty()) {
                    singleList.Add(single);
                }
            }
        }
        return singleList;
    }

    /// <summary>
    /// Samples points one quadrantSize apart along the line and collects each distinct cell.
    /// Sampling stops once a point is within one cell of `to`. For example, with size 10 going from
    /// x 0 to x 35, it samples 0, 10 and 20, so the cell holding 35 is not included.
    /// </summary>
    protected List<TSingle> GetSingleListLine(Vector3 from, Vector3 to) {
        Vector3 dir = (to - from).normalized;
        Vector3 pos = from;
        List<TSingle> singleList = new List<TSingle>();
        // A do-while loop, so the cell at `from` is always added even when `to` is next to it.
        do {

            TSingle single = GetSingle(pos);
            if (!singleList.Contains(single)) singleList.Add(single);

            pos += dir * quadrantSize;
        } while (Vector3.Distance(pos, to) > quadrantSize);

        return singleList;
    }

    protected List<TSingle> GetSingleListLineDir(Vector3 from, Vector3 dir) {
        Vector3 point = from;

        // Cleared on each call and then returned, so callers must finish using the result before
        // the next call.
        if (GetSingleListLineDir_cachedTSingleList == null) GetSingleListLineDir_cachedTSingleList = new List<TSingle>(30);
        GetSingleListLineDir_cachedTSingleList.Clear();
        List<TSingle> singleList = GetSingleListLineDir_cachedTSingleList;

        // Steps by dir * quadrantSize until the point leaves the minXY/maxXY rectangle. The step
        // length depends on dir's magnitude, since dir is not normalised here.
        do {
            TSingle single = GetSingle(point);
            if (!singleList.Contains(single)) singleList.Add(single);
            point += dir * quadrantSize;
        } while (point.x >= GetLowerLeftPosition().x && point.y >= GetLowerLeftPosition().y
            && point.x <= GetUpperRightPosition().x && point.y <= GetUpperRightPosition().y);

        return singleList;
    }

    /// <summary>
    /// Both corners are clamped into the grid first, so the inclusive loops never index out of
    /// range when lower-left really is lower and left of upper-right.
    /// </summary>
    private TSingle[] GetSingleListRect(Vector3 posLowerLeft, Vector3 posUpperRight) {
        int lowerLeftX, lowerLeftY;
        int upperRightX, upperRightY;

        ConvertVectorPositionValidate(posLowerLeft, out lowerLeftX, out lowerLeftY);
        ConvertVectorPositionValidate(posUpperRight, out upperRightX, out upperRightY);

        List<TSingle> singleList = new List<TSingle>();
        for (int x = lowerLeftX; x <= upperRightX; x++) {
            for (int y = lowerLeftY; y <= upperRightY; y++) {
                singleList.Add(singleArr[x, y]);
            }
        }
        return singleList.ToArray();
    }

    // Gets the QuadrantSystemSingle objects around the world position in a radius
    public List<TSingle> GetSingleRadiusList(Vector3 position, float radius) {
        return GetSingleRadiusList(GetSingle(position), radius);
    }

    // Get the QuadrantSystemSingle objects around the world position in a radius
    private List<TSingle> GetSingleRadiusList(TSingle single, float radius) {
        // Converts a world radius to whole cells, rounding up: radius 15 with cells of size 10
        // gives 2.
        int radiusQuadrant = Mathf.CeilToInt(radius / quadrantSize);
        return GetSingleRadiusList(single, radiusQuadrant);
    }

    // Get the QuadrantSystemSingle objects around the world position in a radius, given radius in Quadrant units
    private List<TSingle> GetSingleRadiusList(TSingle single, int radiusQuadrant) {
        return GetSingleRadiusList(single.GetX(), single.GetY(), radiusQuadrant);
    }

    // Gets the QuadrantSystemSingle objects around the world position in a radius, given radius in Quadrant units
    private List<TSingle> GetSingleRadiusList(int centerX, int centerY, int radiusQuadrant) {
        List<TSingle> singleList = new List<TSingle>();
        // Builds a square, not a circle, around the centre cell, clamped at the grid edges. Radius
        // 2 yields up to 5x5 = 25 cells, and fewer near a border.
        int lowerX = centerX - radiusQuadrant, lowerY  = centerY - radiusQuadrant;
        int upperX = centerX + radiusQuadrant, upperY = centerY + radiusQuadrant;
        if (lowerX < 0) lowerX = 0;
        if (lowerY < 0) lowerY = 0;
        if (upperX >= singleArrGetLength0) upperX = singleArrGetLength0 - 1;
        if (upperY >= singleArrGetLength1) upperY = singleArrGetLength1 - 1;

        for (int x = lowerX; x <= upperX; x++) {
            for (int y = lowerY; y <= upperY; y++) {
                singleList.Add(singleArr[x, y]);
            }
        }
        return singleList;
    }
    /// <summary>
    /// Builds one list for each cell radius from 0 up to the rounded-up maximum. Each entry is a
    /// full square, so later entries include all the cells of earlier ones.
    /// </summary>
    private List<List<MyUtils.PosXY_Int>> GetSinglePosXYRadiusListList(TSingle single, float maxRadius) {
        List<List<MyUtils.PosXY_Int>> singleLineList = new List<List<MyUtils.PosXY_Int>>();
        int radiusQuadrant = Mathf.CeilToInt(maxRadius / quadrantSize);
        for (int r = 0; r <= radiusQuadrant; r++) {
            List<MyUtils.PosXY_Int> singleList = GetSinglePosXYRadiusList(single, r);
            singleLineList.Add(singleList);
        }
        return singleLineList;
    }
    /// <summary>
    /// Same clamped square as GetSingleRadiusList(int, int, int), but it returns coordinates
    /// instead of cells.
    /// </summary>
    private List<MyUtils.PosXY_Int> GetSinglePosXYRadiusList(TSingle single, int radiusQuadrant) {
        List<MyUtils.PosXY_Int> singlePosXYList = new List<MyUtils.PosXY_Int>();
        int centerX = single.GetX(), centerY = single.GetY();
        int lowerX = centerX - radiusQuadrant, lowerY = centerY - radiusQuadrant;
        int upperX = centerX + radiusQuadrant, upperY = centerY + radiusQuadrant;
        if (lowerX < 0) lowerX = 0;
        if (lowerY < 0) lowerY = 0;
        if (upperX >= singleArrGetLength0) upperX = singleArrGetLength0 - 1;
        if (upperY >= singleArrGetLength1) upperY = singleArrGetLength1 - 1;

        for (int x = lowerX; x <= upperX; x++) {
            for (int y = lowerY; y <= upperY; y++) {
                singlePosXYList.Add(new MyUtils.PosXY_Int { x = x, y = y });
            }
        }
        return singlePosXYList;
    }

    /// <summary>
    /// Gives raw, unclamped indices that may be negative or past the grid. Callers clamp them
    /// themselves or go through GetSingle.
    /// </summary>
    private void ConvertVectorPosition(Vector3 position, out int x, out int y) {
        // The int cast truncates toward zero, so for example with size 10 and minXY 0, x -3 gives
        // (int)(-0.3) = 0 rather than -1, and x 25 gives 2.
        x = (int)((position.x - minXY.x) / quadrantSize);
        y = (int)((position.y - minXY.y) / quadrantSize);
    }

    /// <summary>
    /// Converts and clamps in one step, for callers that index singleArr directly.
    /// </summary>
    private void ConvertVectorPositionValidate(Vector3 position, out int x, out int y) {
        ConvertVectorPosition(position, out x, out y);
        if (x < 0) x = 0;
        if (y < 0) y = 0;
        if (x >= singleArrGetLength0) x = singleArrGetLength0 - 1;
        if (y >= singleArrGetLength1) y = singleArrGetLength1 - 1;
    }

}

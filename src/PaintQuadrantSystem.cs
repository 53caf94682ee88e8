/*
 * Splits a world rectangle into a grid of paint cells (Single). Each cell is seeded with a paint
 * color and an area index read from the pixel at the same index in an area texture. Painting a
 * cell changes its color, writes that color to the matching pixel of a background texture, and
 * raises the cell's OnChangePaint event. Cells whose color is NULL cannot be painted, and
 * SetPathfindingGraph marks their graph nodes unwalkable. Init must run before any other call.
 * Index and position lookups clamp to the grid, so out-of-range input returns an edge cell instead
 * of throwing. Square neighbourhood queries are built on the same clamping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using Pathfinding;
using PaintColor = Inklings.PaintColor;

public static class PaintQuadrantSystem {
    
    /// <summary>
    /// Single.PaintQuadrant writes pixel (x, y) here for cell (x, y), so the texture is used at one
    /// pixel per cell.
    /// </summary>
    private static Texture2D backgroundMultiplyTexture;
    private static Single[,] singleArr;
    private static float quadrantSize;
    private static Vector3 minXY;
    private static Vector3 maxXY;

    private static int singleArrGetLength0;
    private static int singleArrGetLength1;

    /// <summary>
    /// When Init has not run, singleArr is null and only the field assignment happens.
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
        PaintQuadrantSystem.singleArr = null;
    }

    public static void Init(float quadrantSize, Vector3 minXY, Vector3 maxXY, Texture2D pixelAreasTexture, Texture2D backgroundMultiplyTexture) {
        CleanUp();

        PaintQuadrantSystem.backgroundMultiplyTexture = backgroundMultiplyTexture;
        PaintQuadrantSystem.quadrantSize = quadrantSize;
        PaintQuadrantSystem.minXY = minXY;
        PaintQuadrantSystem.maxXY = maxXY;

        int x = Mathf.RoundToInt((maxXY.x - minXY.x) / quadrantSize);
        int y = Mathf.RoundToInt((maxXY.y - minXY.y) / quadrantSize);

        Debug.Log("PaintQuadrantSystem.Init: " + quadrantSize + " :: " + x + "," + y);

        singleArr = new Single[x, y];
        for (int i = 0; i < x; i++) {
            for (int j = 0; j < y; j++) {
                // Reads one pixel per cell, so pixel (i, j) of the area texture defines cell (i,
                // j).
                Color pixelColor = pixelAreasTexture.GetPixel(i, j);
                PaintColor paintColor = Inklings.GetPaintColorFromPixelColor(pixelColor);
                int areaIndex = Inklings.GetAreaIndexFromPixelColor(pixelColor);
                // Cell (i, j) spans minXY + (i, j)*quadrantSize to minXY + (i+1,
                // j+1)*quadrantSize.
                singleArr[i, j] = new Single(i, j, minXY + new Vector3(i * quadrantSize, j * quadrantSize), minXY + new Vector3((i + 1) * quadrantSize, (j + 1) * quadrantSize), paintColor, areaIndex);
            }
        }
        singleArrGetLength0 = singleArr.GetLength(0);
        singleArrGetLength1 = singleArr.GetLength(1);
    }

    /// <summary>
    /// For each NULL cell outside column 0 and the top row, the cell's offset from the grid origin
    /// is converted to a node index, with y flipped against the graph depth. For example, with
    /// quadrantSize 5, nodeSize 2.5 and depth 40, cell (4,6) gives offset (20,30), which maps to
    /// node (8, 40-12=28). The index is clamped to the graph. Nodes are only set unwalkable here,
    /// never walkable.
    /// </summary>
    public static void SetPathfindingGraph(GridGraph gridGraph) {
        Debug.Log("PaintQuadrantSystem.SetPathfindingGraph");
        float nodeSize = gridGraph.nodeSize;
        for (int x = 0; x < singleArrGetLength0; x++) {
            for (int y = 0; y < singleArrGetLength1; y++) {
                if (singleArr[x, y].IsNull()) {
                    if (x == 0 || y >= singleArrGetLength1 - 1) {
                        continue;  // Prevents error by fucking with edges
                    }

                    // minXY is not added, so this is an offset from the grid origin rather than a
                    // world position.
                    Vector3 position = new Vector3(x * quadrantSize, y * quadrantSize);
                    int posX = Mathf.RoundToInt(position.x / nodeSize);
                    int posY = gridGraph.depth - Mathf.RoundToInt(position.y / nodeSize);
                    if (posX >= gridGraph.width) posX = gridGraph.width - 1;
                    if (posY >= gridGraph.depth) posY = gridGraph.depth - 1;
                    if (posX < 0) posX = 0;
                    if (posY < 0) posY = 0;

                    // Null/Outside is always not walkable
                    gridGraph.GetGraphNode(posX, posY).Walkable = false;
                }
            }
        }
    }

    // Switch all Quadrants with areaIndex to diffPaintColor
    public static void PaintAreaIndex(int areaIndex, PaintColor paintColor) {
        // Scans the whole grid on every call. NULL cells in the area stay unchanged because
        // Single.PaintQuadrant ignores them.
        for (int x = 0; x < singleArrGetLength0; x++) {
            for (int y = 0; y < singleArrGetLength1; y++) {
                if (singleArr[x, y].GetAreaIndex() == areaIndex) {
                    singleArr[x, y].PaintQuadrant(paintColor);
                }
            }
        }
    }

    public static Single GetSingle(MyUtils.PosXY_Int posXY) {
        return GetSingle(posXY.x, posXY.y);
    }
    /// <summary>
    /// Clamps each index separately, so (-3, 99) on a 10x10 grid returns cell (0, 9).
    /// </summary>
    public static Single GetSingle(int x, int y) {
        if (x < 0) {
            x = 0;
        }
        if (y < 0) {
            y = 0;
        }
        if (x >= singleArrGetLength0) {
            x = singleArrGetLength0 - 1;
        }
        if (y >= singleArrGetLength1) {
            y = singleArrGetLength1 - 1;
        }
        return singleArr[x, y];
    }

    public static Single GetSingle(Vector3 position) {
        ConvertVectorPosition(position, out int x, out int y);
        return GetSingle(x, y);
    }

    /// <summary>
    /// Both corners are inclusive. If the upper-right cell is left of or below the lower-left cell,
    /// the result is empty.
    /// </summary>
    private static Single[] GetSingleListRect(Vector3 posLowerLeft, Vector3 posUpperRight) {
        ConvertVectorPositionValidate(posLowerLeft, out int xLowerLeft, out int yLowerLeft);
        ConvertVectorPositionValidate(posUpperRight, out int xUpperRight, out int yUpperRight);

        List<Single> singlesList = new List<Single>();
        for (int x = xLowerLeft; x <= xUpperRight; x++) {
            for (int y = yLowerLeft; y <= yUpperRight; y++) {
                singlesList.Add(singleArr[x, y]);
            }
        }

        return singlesList.ToArray();
    }

    private static List<Single> GetSingleRadiusList(Vector3 position, float radius) {
        Single single = GetSingle(position);
        return GetSingleRadiusList(single, radius);
    }

    private static List<Single> GetSingleRadiusList(Single single, float radius) {
        // The radius is rounded up to whole cells, e.g. radius 7 with quadrantSize 5 gives 2,
        // which selects a 5x5 square rather than a circle.
        int radiusQuadrant = Mathf.CeilToInt(radius / quadrantSize);
        return GetSingleRadiusList(single, radiusQuadrant);
    }

    private static List<Single> GetSingleRadiusList(Single single, int radiusQuadrant) {
        return GetSingleRadiusList(single.GetX(), single.GetY(), radiusQuadrant);
    }

    /// <summary>
    /// Returns the (2r+1)^2 square around the centre, clipped at the grid edges, so edge cells
    /// yield fewer entries.
    /// </summary>
    private static List<Single> GetSingleRadiusList(int centerX, int centerY, int radiusQuadrant) {
        List<Single> singlesList = new List<Single>();

        int xLowerLeft = centerX - radiusQuadrant;
        int yLowerLeft = centerY - radiusQuadrant;
        int xUpperRight = centerX + radiusQuadrant;
        int yUpperRight = centerY + radiusQuadrant;

        // Fix bounds so they don't fucking crash and burn
        if (xLowerLeft < 0) xLowerLeft = 0;
        if (yLowerLeft < 0) yLowerLeft = 0;
        if (xUpperRight >= singleArrGetLength0) xUpperRight = singleArrGetLength0 - 1;
        if (yUpperRight >= singleArrGetLength1) yUpperRight = singleArrGetLength1 - 1;

        for (int x = xLowerLeft; x <= xUpperRight; x++) {
            for (int y = yLowerLeft; y <= yUpperRight; y++) {
                Single single = singleArr[x, y];
                singlesList.Add(single);
            }
        }

        return singlesList;
    }

    /// <summary>
    /// Entry i holds the full square of radius i, so each entry contains all the earlier ones. For
    /// example, maxRadius 10 with quadrantSize 5 gives radii 0, 1 and 2, with 1, 9 and 25 positions
    /// when not clipped.
    /// </summary>
    private static List<List<MyUtils.PosXY_Int>> GetSinglePosXYRadiusListList(Single single, float maxRadius) {
        List<List<MyUtils.PosXY_Int>> _posXYlistList = new List<List<MyUtils.PosXY_Int>>();
        int maxRadiusQuadrant = Mathf.CeilToInt(maxRadius / quadrantSize);
        for (int i = 0; i <= maxRadiusQuadrant; i++) {
            List<MyUtils.PosXY_Int> _posXYlist = GetSinglePosXYRadiusList(single, i);
            _posXYlistList.Add(_posXYlist);
        }
        return _posXYlistList;
    }

    /// <summary>
    /// Returns absolute cell coordinates, not offsets from the centre.
    /// </summary>
    private static List<MyUtils.PosXY_Int> GetSinglePosXYRadiusList(Single single, int radiusQuadrant) {
        List<MyUtils.PosXY_Int> posXYlist = new List<MyUtils.PosXY_Int>();
        int centerX = single.GetX();
        int centerY = single.GetY();

        int xLowerLeft = centerX - radiusQuadrant;
        int yLowerLeft = centerY - radiusQuadrant;
        int xUpperRight = centerX + radiusQuadrant;
        int yUpperRight = centerY + radiusQuadrant;

        // Fix bounds so they don't fucking crash and burn
        if (xLowerLeft < 0) xLowerLeft = 0;
        if (yLowerLeft < 0) yLowerLeft = 0;
        if (xUpperRight >= singleArrGetLength0) xUpperRight = singleArrGetLength0 - 1;
        if (yUpperRight >= singleArrGetLength1) yUpperRight = singleArrGetLength1 - 1;

        for (int x = xLowerLeft; x <= xUpperRight; x++) {
            for (int y = yLowerLeft; y <= yUpperRight; y++) {
                posXYlist.Add(new MyUtils.PosXY_Int {
                    x = x,
                    y = y,
                });
            }
        }

        return posXYlist;
    }

    private static void ConvertVectorPosition(Vector3 position, out int x, out int y) {
        x = (int)((position.x - minXY.x) / quadrantSize);
        y = (int)((position.y - minXY.y) / quadrantSize);
    }
    /// <summary>
    /// Convert Vector3 to array position and validate so its not out of bounds
    /// </summary>
    /// <param name="position"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    private static void ConvertVectorPositionValidate(Vector3 position, out int x, out int y) {
        ConvertVectorPosition(position, out x, out y);
        if (x < 0) {
            x = 0;
        }
        if (y < 0) {
            y = 0;
        }
        if (x >= singleArrGetLength0) {
            x = singleArrGetLength0 - 1;
        }
        if (y >= singleArrGetLength1) {
            y = singleArrGetLength1 - 1;
        }
    }

    /// <summary>
    /// Because GetSingle clamps, an out-of-range index attaches the handler to an edge cell.
    /// </summary>
    public static void AddOnChangePaint(MyUtils.PosXY_Int posXY, EventHandler<Single.OnChangePaintEventArgs> OnChangePaint) {
        Single single = GetSingle(posXY);
        single.OnChangePaint += OnChangePaint;
    }
    public static void RemOnChangePaint(MyUtils.PosXY_Int posXY, EventHandler<Single.OnChangePaintEventArgs> OnChangePaint) {
        Single single = GetSingle(posXY);
        single.OnChangePaint -= OnChangePaint;
    }

    public static PaintColor GetPaintColor(Vector3 position) {
        return GetSingle(position).GetPaintColor();
    }
    public static PaintColor GetPaintColor(MyUtils.PosXY_Int posXY) {
        return GetPaintColor(posXY.x, posXY.y);
    }
    public static PaintColor GetPaintColor(int x, int y) {
        return GetSingle(x, y).GetPaintColor();
    }

    public static void PaintQuadrant(Vector3 position, PaintColor paintColor) {
        GetSingle(position).PaintQuadrant(paintColor);
    }
    public static void PaintQuadrant(int x, int y, PaintColor paintColor) {
        GetSingle(x, y).PaintQuadrant(paintColor);
    }
    public static void PaintQuadrant(Vector3 position, PaintColor paintColor, float range) {
        List<Single> singleList = GetSingleRadiusList(position, range);
        foreach (Single s in singleList) {
            s.PaintQuadrant(paintColor);
        }
    }
    /// <summary>
    /// Each entry is treated as an offset from the cell containing position. Targets are clamped,
    /// so offsets past the edge repaint the edge cell, possibly more than once.
    /// </summary>
    public static void PaintQuadrant(Vector3 position, PaintColor paintColor, List<MyUtils.PosXY_Int> posXYlist) {
        Single cSingle = GetSingle(position);
        foreach (MyUtils.PosXY_Int cPosXY in posXYlist) {
            GetSingle(cSingle.GetX() + cPosXY.x, cSingle.GetY() + cPosXY.y).PaintQuadrant(paintColor);
        }
    }

    // Can This/these Quadrant(s) be painted for this Paintcolor?
    public static bool CanPaint(MyUtils.PosXY_Int posXY, PaintColor paintColor) {
        return CanPaint(GetSingle(posXY), paintColor);
    }
    public static bool CanPaint(Vector3 position, PaintColor paintColor) {
        return CanPaint(GetSingle(position), paintColor);
    }
    public static bool CanPaint(int x, int y, PaintColor paintColor) {
        return CanPaint(GetSingle(x, y), paintColor);
    }
    /// <summary>
    /// True only when the cell is not NULL and its color differs from the requested one.
    /// </summary>
    public static bool CanPaint(Single single, PaintColor paintColor) {
        PaintColor quadrantPaintColor = single.GetPaintColor();
        return quadrantPaintColor != paintColor && quadrantPaintColor != PaintColor.NULL;
    }

    /* 
     * 
     * Represents a Single Quadrant
     * 
     * */
    public class Single {
        /// <summary>
        /// Raised after the color and the texture pixel have been updated, and only for cells that
        /// are not NULL.
        /// </summary>
        public event EventHandler<OnChangePaintEventArgs> OnChangePaint;
        public class OnChangePaintEventArgs : EventArgs {
            public PaintColor oldPaintColor;
            public PaintColor newPaintColor;
        }

        private PaintColor paintColor;
        private int x;
        private int y;
        private Vector3 minXY;
        private Vector3 maxXY;
        private int areaIndex;

        public Single(int x, int y, Vector3 minXY, Vector3 maxXY, PaintColor paintColor, int areaIndex) {
            this.x = x;
            this.y = y;
            this.minXY = minXY;
            this.maxXY = maxXY;
            this.paintColor = paintColor;
            this.areaIndex = areaIndex;
        }

        public void CleanUp() {
        }

        /// <summary>
        /// Means the cell's paint color is NULL, not a null reference. Such cells are unpaintable
        /// and unwalkable.
        /// </summary>
        public bool IsNull() {
            return paintColor == PaintColor.NULL;
        }

        public Vector3 GetCenterPosition() {
            return minXY + (maxXY - minXY) / 2f;
        }

        public int GetX() {
            return x;
        }

        public int GetY() {
            return y;
        }

        public int GetAreaIndex() {
            return areaIndex;
        }

        public PaintColor GetPaintColor() {
            return paintColor;
        }

        /// <summary>
        /// A NULL cell never changes. Otherwise the event fires even when the new color equals the
        /// old one, and Apply uploads the whole background texture on every call.
        /// </summary>
        public void PaintQuadrant(PaintColor paintColor) {
            if (this.paintColor == PaintColor.NULL) {
                return;
            }
            PaintColor oldPaintColor = this.paintColor;
            this.paintColor = paintColor;

            // Set Colored texture
            backgroundMultiplyTexture.SetPixel(x, y, Inklings.GetColor(paintColor));
            backgroundMultiplyTexture.Apply();

            if (OnChangePaint != null) {
                OnChangePaint(this, new OnChangePaintEventArgs {
                    oldPaintColor = oldPaintColor,
                    newPaintColor = paintColor,
                });
            }
        }

        /* 
         * debug stuff
         * */

        public void Debug_DrawQuadrant(float timer) {
            Debug_DrawQuadrant(Color.green, timer);
        }

        public void Debug_DrawQuadrant(Color color, float timer) {
            Debug.DrawLine(new Vector3(minXY.x, minXY.y), new Vector3(maxXY.x, minXY.y), color, timer);
            Debug.DrawLine(new Vector3(minXY.x, minXY.y), new Vector3(minXY.x, maxXY.y), color, timer);
            Debug.DrawLine(new Vector3(minXY.x, maxXY.y), new Vector3(maxXY.x, maxXY.y), color, timer);
            Debug.DrawLine(new Vector3(maxXY.x, minXY.y), new Vector3(maxXY.x, maxXY.y), color, timer);
        }

        public void Debug_DrawQuadrantColor(float timer) {
            // Draws the outline in the cell's color, then diagonal hatching. The step is half the
            // cell width, so the loop runs for lengths 0 and half, and the main diagonal is drawn
            // on both passes.
            Color color = Inklings.GetColor(paintColor);
            Debug_DrawQuadrant(color, timer);

            float lineLength = maxXY.x - minXY.x;
            float stepLentgh = lineLength / 2;
            for (float length = 0f; length<lineLength; length += stepLentgh) {
                Debug.DrawLine(new Vector3(minXY.x, maxXY.y - length), new Vector3(minXY.x + length, maxXY.y), color, timer);
                Debug.DrawLine(new Vector3(maxXY.x - length, minXY.y), new Vector3(maxXY.x, minXY.y + length), color, timer);
                Debug.DrawLine(new Vector3(minXY.x, minXY.y), new Vector3(maxXY.x, maxXY.y), color, timer);
            }
        }

        private string DebugString() {
            string debugString = string.Empty;
            return debugString;
        }

        /// <summary>
        /// Formats indices as, e.g., "[3,4]".
        /// </summary>
        public string ToStringXY() {
            return "[" + x + "," + y + "]";
        }
    }
}

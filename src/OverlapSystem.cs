/*
 * Keeps a coarse grid over a rectangular world area and mirrors it onto an A* grid graph as path
 * penalties. For each cell it records the last V_Object placed there and a count of placements.
 * Init must run first to size the grid from the bounds, and SetPathfindingGraph must run next to
 * map each cell to a graph node. Only then can AddObject and RemoveObject be called, since both
 * write penalties through graphNodeArr. AddObject returns a Quadrant that the caller passes back
 * to RemoveObject. All state is static and shared by every caller.
 */
using UnityEngine;
using CodeMonkey.Utils;
using Pathfinding;

public static class OverlapSystem {

    /// <summary>
    /// One occupant per cell. Adding a second object to the same cell overwrites the first, and
    /// only singleArrAmt keeps track of how many were placed.
    /// </summary>
    private static V_Object[,] singleArr;
    /// <summary>
    /// Placement count per cell, kept separately from the occupant. RemoveObject floors it at 0.
    /// </summary>
    private static int[,] singleArrAmt;
    private static GraphNode[,] graphNodeArr;
    public static float quadrantSize;
    private static Vector3 minXY;
    private static Vector3 maxXY;

    /// <summary>
    /// Grid dimensions cached by Init so that the clamping and mapping loops do not call GetLength
    /// repeatedly.
    /// </summary>
    private static int singleArrGetLength0;
    private static int singleArrGetLength1;

    /// <summary>
    /// Init calls this before reallocating the grid and the node map are dropped here.
    /// </summary>
    public static void CleanUp() {
        singleArr = null;
        graphNodeArr = null;
    }

    public static void Init(float quadrantSize, Vector3 minXY, Vector3 maxXY) {
        CleanUp();

        OverlapSystem.quadrantSize = quadrantSize;
        OverlapSystem.minXY = minXY;
        OverlapSystem.maxXY = maxXY;

        // Cell counts round the extent over the cell size, e.g. x from 0 to 100 with quadrantSize
        // 10 gives 10 columns.
        int x = Mathf.RoundToInt((maxXY.x - minXY.x) / quadrantSize);
        int y = Mathf.RoundToInt((maxXY.y - minXY.y) / quadrantSize);

        Debug.Log("OverlapSystem.Init: " + quadrantSize + " :: " + x + "," + y);

        singleArr = new V_Object[x, y];
        for (int i = 0; i < x; i++) {
            for (int j = 0; j < y; j++) {
                singleArr[i, j] = null;
            }
        }
        singleArrAmt = new int[x, y];
        for (int i = 0; i < x; i++) {
            for (int j = 0; j < y; j++) {
                singleArrAmt[i, j] = 0;
            }
        }


        singleArrGetLength0 = singleArr.GetLength(0);
        singleArrGetLength1 = singleArr.GetLength(1);
    }

    public static void SetPathfindingGraph(GridGraph gridGraph) {
        Debug.Log("OverlapSystem.SetPathfindingGraph");
        // The node map has the same size as the cell grid. Cell (x, y) maps to node (x-1, |y -
        // height| - 2), which shifts x by one and flips y. For example, with height 10, cell (3,2)
        // maps to node (2,6) and cell (3,8) maps to node (2,0). The graph must therefore have at
        // least width-1 by height-1 nodes.
        graphNodeArr = new GraphNode[singleArrGetLength0, singleArrGetLength1];
        for (int x = 0; x < singleArrGetLength0; x++) {
            for (int y = 0; y < singleArrGetLength1; y++) {
                // Column 0 and the top row all share node (0,0), so any penalty written for those
                // cells lands on that single node.
                if (x == 0 || y >= singleArrGetLength1 - 1) {
                    graphNodeArr[x, y] = gridGraph.GetGraphNode(0, 0);
                } else {
                    graphNodeArr[x, y] = gridGraph.GetGraphNode(x - 1, Mathf.Abs(y - singleArrGetLength1) - 2);
                }
            }
        }
    }

    /// <summary>
    /// Sets penalties on 13 nodes: the cell, its 8 neighbours, and the 4 cells two steps away in a
    /// straight line. When blocked, the values are 70000, 50000 and 30000 times the multiplier,
    /// e.g. multiplier 2 gives 140000, 100000 and 60000. When walkable is true, all 13 are written
    /// as 0.
    /// </summary>
    private static void SetGraphNodeWalkable(int x, int y, bool walkable, float penaltyMultiplier) {
        uint penalty = 0;
        uint penaltyAround1 = 0;
        uint penaltyAround2 = 0;
        if (walkable == false) {
            penalty = (uint)(70000f * penaltyMultiplier);
            penaltyAround1 = (uint)(50000f * penaltyMultiplier);
            penaltyAround2 = (uint)(30000f * penaltyMultiplier);
        }
        // Indexes up to two cells beyond x and y; cells outside the grid are skipped.
        SetGraphNodePenalty(x, y, penalty);

        // around, up, down, left, right
        SetGraphNodePenalty(x + 1, y, penaltyAround1);
        SetGraphNodePenalty(x - 1, y, penaltyAround1);
        SetGraphNodePenalty(x, y + 1, penaltyAround1);
        SetGraphNodePenalty(x, y - 1, penaltyAround1);

        SetGraphNodePenalty(x + 1, y + 1, penaltyAround1);
        SetGraphNodePenalty(x - 1, y + 1, penaltyAround1);
        SetGraphNodePenalty(x + 1, y - 1, penaltyAround1);
        SetGraphNodePenalty(x - 1, y - 1, penaltyAround1);

        SetGraphNodePenalty(x + 2, y, penaltyAround2);
        SetGraphNodePenalty(x - 2, y, penaltyAround2);
        SetGraphNodePenalty(x, y + 2, penaltyAround2);
        SetGraphNodePenalty(x, y - 2, penaltyAround2);
    }

    private static void SetGraphNodePenalty(int x, int y, uint penalty) {
        // Checks against the node map's own bounds, so neighbours past the grid edge are skipped.
        if (x < 0 || y < 0 || x >= graphNodeArr.GetLength(0) || y >= graphNodeArr.GetLength(1)) {
            return;
        }
        graphNodeArr[x, y].Penalty = penalty;
    }

    /// <summary>
    /// The position is clamped into the grid, so off-grid positions land on an edge cell. The count
    /// goes up only when the cell held a different object, so re-adding the same object to the same
    /// cell leaves the count unchanged.
    /// </summary>
    public static Quadrant AddObject(Vector3 position, V_Object vObject, float penaltyMultiplier) {
        ConvertValidVectorPosition(position, out int x, out int y);
        if (singleArr[x, y] != vObject) {
            singleArrAmt[x, y]++;
        }
        singleArr[x, y] = vObject;

        SetGraphNodeWalkable(x, y, false, penaltyMultiplier);

        return new Quadrant { x = x, y = y };
    }

    /// <summary>
    /// The occupant is cleared and the penalties reset only if vObject is still the cell's
    /// occupant. The count is decremented either way and never drops below 0.
    /// </summary>
    public static void RemoveObject(Quadrant quadrant, V_Object vObject) {
        if (singleArr[quadrant.x, quadrant.y] == vObject) {
            singleArr[quadrant.x, quadrant.y] = null;
            SetGraphNodeWalkable(quadrant.x, quadrant.y, true, 1f);
        }
        singleArrAmt[quadrant.x, quadrant.y]--;
        if (singleArrAmt[quadrant.x, quadrant.y] < 0) {
            singleArrAmt[quadrant.x, quadrant.y] = 0;
        }
    }

    public static bool IsPositionEmpty(Vector3 position) {
        ConvertValidVectorPosition(position, out int x, out int y);
        return IsPositionEmpty(x, y);
    }

    /// <summary>
    /// Performs no bounds check, unlike the Vector3 overload, which clamps first.
    /// </summary>
    public static bool IsPositionEmpty(int x, int y) {
        return (singleArr[x, y] == null);
    }

    private static void ConvertVectorPosition(Vector3 position, out int x, out int y) {
        // The cast truncates toward zero. A position slightly below minXY, e.g. half a cell below,
        // gives 0 rather than -1.
        x = (int)((position.x - minXY.x) / quadrantSize);
        y = (int)((position.y - minXY.y) / quadrantSize);
    }
    /// <summary>
    /// Convert Vector3 to array position without exceeding array size
    /// </summary>
    /// <param name="position"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    private static void ConvertValidVectorPosition(Vector3 position, out int x, out int y) {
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
    /// Draws a square outline inset by 30% of quadrantSize from each edge of cell (x, y).
    /// </summary>
    private static void DebugRect(int x, int y, Color color) {

        float offset = 0.3f;

        Vector3 posTL = minXY + new Vector3(quadrantSize * x, quadrantSize * y) + new Vector3(quadrantSize * offset, quadrantSize * offset);
        Vector3 posTR = minXY + new Vector3(quadrantSize * x, quadrantSize * (y + 1)) + new Vector3(quadrantSize * offset, -quadrantSize * offset);
        Vector3 posDL = minXY + new Vector3(quadrantSize * (x + 1), quadrantSize * (y + 1)) + new Vector3(-quadrantSize * offset, -quadrantSize * offset);
        Vector3 posDR = minXY + new Vector3(quadrantSize * (x + 1), quadrantSize * y) + new Vector3(-quadrantSize * offset, quadrantSize * offset);

        Debug.DrawLine(posTL, posTR, color);
        Debug.DrawLine(posTR, posDL, color);
        Debug.DrawLine(posDL, posDR, color);
        Debug.DrawLine(posDR, posTL, color);
    }
    /// <summary>
    /// Draws the placement count at the cell's minimum corner and shows nothing when the count is
    /// 0.
    /// </summary>
    private static void DebugAmount(int x, int y) {
        Vector3 posTL = minXY + new Vector3(quadrantSize * x, quadrantSize * y) + new Vector3(quadrantSize * 0, quadrantSize * 0);
        string textToShow = singleArrAmt[x, y].ToString();
        if (singleArrAmt[x, y] == 0) {
            textToShow = string.Empty;
        }
        MyUtils.DebugDrawText(textToShow, posTL, Color.white, 7f);
    }

    /// <summary>
    /// Cell indices returned by AddObject and expected back by RemoveObject.
    /// </summary>
    public struct Quadrant {
        public int x;
        public int y;
    }
}

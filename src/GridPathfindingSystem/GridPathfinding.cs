/*
 * Finds walking paths across a rectangular grid held as a walkability array and a weight array,
 * indexed [x, y] and flattened to x * height + y inside the search. GetPath snaps the start and
 * end to walkable nodes, runs A* with a priority queue and an octile distance estimate, and
 * returns node centres. GetPathRouteWithShortcuts then drops the centres that a straight, no
 * heavier line can skip. SetWalkable, SetWeight, SetAllWeight and ModifySize change that shared
 * grid, and each later search reads it as it stands at that moment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GridPathfindingSystem {

    /// <summary>
    /// A* over a grid of nodes nodeSize apart, node (0, 0) centred on the lower left position. A
    /// step costs 10 straight or 14 diagonal plus the weight of the node entered; diagonal steps
    /// need both side nodes walkable.
    /// </summary>
    public class GridPathfinding : V_IPathfinding {

        /// <summary>
        /// 14 approximates 10 times the square root of 2, so costs stay integers.
        /// </summary>
        private const int MOVE_STRAIGHT_COST = 10;
        private const int MOVE_DIAGONAL_COST = 14;

        public class PathRoute {
            public List<Vector3> pathVectorList;
        }

        private Vector3 worldOrigin;
        private float nodeSize;
        private int width;
        private int height;
        private bool[,] walkableArr;
        private int[,] weightArr;
        /// <summary>
        /// The weight given to nodes that ModifySize adds; it is 0 until SetAllWeight is called, as
        /// are all weights.
        /// </summary>
        private int defaultWeight;

        public GridPathfinding(Vector3 lowerLeftPosition, Vector3 upperRightPosition, float nodeSize) {
            worldOrigin = lowerLeftPosition;
            this.nodeSize = nodeSize;
            // Node counts round to the nearest integer: from (0, 0) to (10, 5) with nodeSize 0.5
            // gives 20 by 10 nodes.
            width = Mathf.RoundToInt((upperRightPosition.x - lowerLeftPosition.x) / nodeSize);
            height = Mathf.RoundToInt((upperRightPosition.y - lowerLeftPosition.y) / nodeSize);
            walkableArr = new bool[width, height];
            weightArr = new int[width, height];
            for (int x = 0; x < width; x++) {
                for (int y = 0; y < height; y++) {
                    walkableArr[x, y] = true;
                }
            }
        }

        public float GetNodeSize() {
            return nodeSize;
        }

        private bool IsValid(int x, int y) {
            return x >= 0 && y >= 0 && x < width && y < height;
        }

        public void SetWalkable(int x, int y, bool walkable) {
            // Out-of-range coordinates are ignored without error.
            if (IsValid(x, y)) walkableArr[x, y] = walkable;
        }

        public void SetWeight(int x, int y, int weight) {
            if (IsValid(x, y)) weightArr[x, y] = weight;
        }

        /// <summary>
        /// Also the weight of nodes that ModifySize adds later.
        /// </summary>
        public void SetAllWeight(int weight) {
            defaultWeight = weight;
            for (int x = 0; x < width; x++) {
                for (int y = 0; y < height; y++) {
                    weightArr[x, y] = weight;
                }
            }
        }

        /// <summary>
        /// Grows or shrinks the grid at its upper and right sides; kept nodes keep their state.
        /// </summary>
        public void ModifySize(int modifyX, int modifyY) {
            int newWidth = width + modifyX;
            int newHeight = height + modifyY;
            bool[,] newWalkableArr = new bool[newWidth, newHeight];
            int[,] newWeightArr = new int[newWidth, newHeight];
            for (int x = 0; x < newWidth; x++) {
                for (int y = 0; y < newHeight; y++) {
                    // IsValid still reads the old width and height here, which is why the fields
                    // are replaced only after the copy.
                    bool kept = IsValid(x, y);
                    newWalkableArr[x, y] = kept ? walkableArr[x, y] : true;
                    newWeightArr[x, y] = kept ? weightArr[x, y] : defaultWeight;
                }
            }
            width = newWidth;
            height = newHeight;
            walkableArr = newWalkableArr;
            weightArr = newWeightArr;
        }

        private Vector3 GetWorldPosition(int x, int y) {
            return worldOrigin + new Vector3(x, y) * nodeSize;
        }

        private void GetXY(Vector3 worldPosition, out int x, out int y) {
            // Adding 0.5 before flooring rounds to the nearest node centre: with origin 0 and
            // nodeSize 1, x 2.4 gives 2, 2.6 gives 3, and -0.6 gives -1, outside the grid.
            x = Mathf.FloorToInt((worldPosition.x - worldOrigin.x) / nodeSize + .5f);
            y = Mathf.FloorToInt((worldPosition.y - worldOrigin.y) / nodeSize + .5f);
        }

        private bool IsWalkable(int x, int y) {
            return IsValid(x, y) && walkableArr[x, y];
        }

        /// <summary>
        /// The position itself when its node is walkable, otherwise the centre of the closest
        /// walkable node.
        /// </summary>
        public Vector3 GetClosestValidPosition(Vector3 worldPosition) {
            GetXY(worldPosition, out int x, out int y);
            if (IsWalkable(x, y)) return worldPosition;
            if (TryGetClosestWalkable(x, y, out int closestX, out int closestY)) return GetWorldPosition(closestX, closestY);
            // When no node anywhere is walkable, the position is returned unchanged.
            return worldPosition;
        }

        /// <summary>
        /// Searches square rings around the node, and in the first ring with walkable nodes picks
        /// the nearest one.
        /// </summary>
        private bool TryGetClosestWalkable(int x, int y, out int closestX, out int closestY) {
            closestX = x;
            closestY = y;
            // Large enough that the last ring reaches every grid node, even from a point outside
            // the grid.
            int maxRadius = Math.Max(width, height) + Math.Max(Math.Abs(x), Math.Abs(y));
            for (int radius = 0; radius <= maxRadius; radius++) {
                int bestDistance = int.MaxValue;
                for (int testX = x - radius; testX <= x + radius; testX++) {
                    for (int testY = y - radius; testY <= y + radius; testY++) {
                        // A Chebyshev distance equal to radius keeps only the ring's border;
                        // radius 0 tests the node itself.
                        if (Math.Max(Math.Abs(testX - x), Math.Abs(testY - y)) != radius || !IsWalkable(testX, testY)) continue;
                        int distance = (testX - x) * (testX - x) + (testY - y) * (testY - y);
                        // The strict comparison keeps the first of equal distances, which is the
                        // lowest testX and then the lowest testY. Example from (5, 5): in ring 1,
                        // (4, 5) at squared distance 1 beats (4, 4) at 2.
                        if (distance < bestDistance) {
                            bestDistance = distance;
                            closestX = testX;
                            closestY = testY;
                        }
                    }
                }
                if (bestDistance != int.MaxValue) return true;
            }
            return false;
        }

        /// <summary>
        /// Node centres from the start node to the end node; an unwalkable start or end is replaced by
        /// the closest walkable node. Empty when the end cannot be reached.
        /// </summary>
        public List<Vector3> GetPath(Vector3 startWorldPosition, Vector3 endWorldPosition) {
            List<Vector3> pathVectorList = new List<Vector3>();
            GetXY(startWorldPosition, out int startX, out int startY);
            GetXY(endWorldPosition, out int endX, out int endY);
            // Only the start is clamped; an end outside the grid is unwalkable, so it goes through
            // TryGetClosestWalkable.
            startX = Mathf.Clamp(startX, 0, width - 1);
            startY = Mathf.Clamp(startY, 0, height - 1);
            // A start on an unwalkable node (a worker inside a building) leaves by the closest walkable node.
            if (!IsWalkable(startX, startY)) TryGetClosestWalkable(startX, startY, out startX, out startY);
            if (!IsWalkable(endX, endY) && !TryGetClosestWalkable(endX, endY, out endX, out endY)) return pathVectorList;

            int nodeCount = width * height;
            int[] gCost = new int[nodeCount];
            int[] cameFrom = new int[nodeCount];
            bool[] closed = new bool[nodeCount];
            // int.MaxValue marks a node not yet reached, so any real cost is smaller at the
            // nextCost check.
            Array.Fill(gCost, int.MaxValue);
            PriorityQueue<int, int> openQueue = new PriorityQueue<int, int>();
            int startIndex = startX * height + startY;
            int endIndex = endX * height + endY;
            gCost[startIndex] = 0;
            cameFrom[startIndex] = -1;
            openQueue.Enqueue(startIndex, 0);

            while (openQueue.TryDequeue(out int current, out _)) {
                // A node can sit in the queue several times with older, larger priorities; those
                // stale copies are skipped here instead of being removed when a cheaper cost is
                // found.
                if (closed[current]) continue;
                closed[current] = true;
                // Stopping when the end is dequeued, rather than when it is first reached, gives
                // the lowest cost as long as weights are not negative, since the distance estimate
                // then never exceeds the remaining cost.
                if (current == endIndex) break;
                int currentX = current / height;
                int currentY = current % height;
                for (int dx = -1; dx <= 1; dx++) {
                    for (int dy = -1; dy <= 1; dy++) {
                        if (dx == 0 && dy == 0) continue;
                        int nextX = currentX + dx;
                        int nextY = currentY + dy;
                        if (!IsWalkable(nextX, nextY)) continue;
                        bool diagonal = dx != 0 && dy != 0;
                        // A diagonal step needs both orthogonal neighbours to be walkable, so
                        // paths never cut a blocked corner.
                        if (diagonal && (!IsWalkable(currentX + dx, currentY) || !IsWalkable(currentX, currentY + dy))) continue;
                        int next = nextX * height + nextY;
                        if (closed[next]) continue;
                        // Example: a straight step into a node of weight 5 costs 10 + 5 = 15, and
                        // a diagonal one costs 19.
                        int nextCost = gCost[current] + (diagonal ? MOVE_DIAGONAL_COST : MOVE_STRAIGHT_COST) + weightArr[nextX, nextY];
                        if (nextCost >= gCost[next]) continue;
                        gCost[next] = nextCost;
                        cameFrom[next] = current;
                        openQueue.Enqueue(next, nextCost + GetDistanceCost(nextX, nextY, endX, endY));
                    }
                }
            }
            // The end was never dequeued, so it cannot be reached from the start.
            if (!closed[endIndex]) return pathVectorList;

            // The walk runs from the end back to the start, includes the start node, and is then
            // reversed; a start equal to the end gives one point.
            for (int index = endIndex; index != -1; index = cameFrom[index]) {
                pathVectorList.Add(GetWorldPosition(index / height, index % height));
            }
            pathVectorList.Reverse();
            return pathVectorList;
        }

        private int GetDistanceCost(int ax, int ay, int bx, int by) {
            int distanceX = Math.Abs(ax - bx);
            int distanceY = Math.Abs(ay - by);
            // Octile distance that ignores weights: from (0, 0) to (3, 1) it is 14 * 1 + 10 * 2 =
            // 34.
            return MOVE_DIAGONAL_COST * Math.Min(distanceX, distanceY) + MOVE_STRAIGHT_COST * Math.Abs(distanceX - distanceY);
        }

        /// <summary>
        /// The path as points to walk through from the start position: the end position itself
        /// when its node is walkable, and node centres skipped wherever a straight line crosses
        /// only walkable nodes no heavier than the ones it skips.
        /// </summary>
        public PathRoute GetPathRouteWithShortcuts(Vector3 startWorldPosition, Vector3 endWorldPosition) {
            List<Vector3> nodePathList = GetPath(startWorldPosition, endWorldPosition);
            List<Vector3> pathVectorList = new List<Vector3>();
            if (nodePathList.Count == 0) return new PathRoute { pathVectorList = pathVectorList };

            GetXY(endWorldPosition, out int endX, out int endY);
            // Otherwise the path ends at the centre of the substitute node that GetPath chose.
            if (IsWalkable(endX, endY)) nodePathList[nodePathList.Count - 1] = endWorldPosition;

            // The start position itself is never added; it only serves as the first anchor that
            // lines are tested from.
            Vector3 anchor = startWorldPosition;
            int maxWeight = 0;
            for (int i = 0; i < nodePathList.Count; i++) {
                GetXY(nodePathList[i], out int x, out int y);
                // maxWeight is the heaviest node passed since the anchor, so a shortcut may only
                // cross ground no heavier than the path it replaces.
                maxWeight = Math.Max(maxWeight, IsValid(x, y) ? weightArr[x, y] : 0);
                // Node i is skipped when the line from the anchor to node i + 1 is clear, and the
                // last node always fails the index test, so it is always added. Example: for nodes
                // A, B, C, D with a clear line from the start to B but not to C, B is added and
                // becomes the anchor, and C is then skipped if the line from B to D is clear.
                if (i + 1 < nodePathList.Count && IsLineClear(anchor, nodePathList[i + 1], maxWeight)) continue;
                pathVectorList.Add(nodePathList[i]);
                anchor = nodePathList[i];
                maxWeight = 0;
            }
            return new PathRoute { pathVectorList = pathVectorList };
        }

        private bool IsLineClear(Vector3 from, Vector3 to, int maxWeight) {
            float distance = Vector3.Distance(from, to);
            // Samples every quarter of a node: a distance of 2 with nodeSize 1 gives 8 steps and 9
            // samples, and equal endpoints give 0 steps with one sample at from.
            int steps = Mathf.CeilToInt(distance / (nodeSize * .25f));
            for (int i = 0; i <= steps; i++) {
                Vector3 testPosition = Vector3.Lerp(from, to, steps == 0 ? 0f : (float)i / steps);
                GetXY(testPosition, out int x, out int y);
                // IsWalkable is checked first, so weightArr is never read outside the grid.
                if (!IsWalkable(x, y) || weightArr[x, y] > maxWeight) return false;
            }
            return true;
        }
    }
}

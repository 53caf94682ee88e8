/*
 * Finds paths over a fixed set of nodes with A*. The constructor links every pair of nodes once.
 * SetWalkable and SetWeight change the node nearest a given point, and each later search reads
 * those changes. GetPathVectorList snaps the start and end to the nearest walkable nodes, searches
 * from one to the other, and rebuilds the route by following cameFrom back from the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodePathfindingSystem {

    /// <summary>
    /// A* over free-standing nodes: two nodes are linked when they are at most linkDistance apart.
    /// A step costs its length plus the weight of the node entered. Grid coordinates (x, y) name the
    /// node nearest to that world point.
    /// </summary>
    public class NodePathfinding : V_IPathfinding {

        private Vector3[] positionArr;
        private bool[] walkableArr;
        private int[] weightArr;
        private List<int>[] linkListArr;

        /// <summary>
        /// Every ordered pair is checked, so building the links takes time in proportion to the
        /// square of the node count. Links are two-way because distance is the same both ways.
        /// </summary>
        public NodePathfinding(List<Vector3> nodePositionList, float linkDistance) {
            positionArr = nodePositionList.ToArray();
            walkableArr = new bool[positionArr.Length];
            weightArr = new int[positionArr.Length];
            linkListArr = new List<int>[positionArr.Length];
            for (int i = 0; i < positionArr.Length; i++) {
                walkableArr[i] = true;
                linkListArr[i] = new List<int>();
                for (int j = 0; j < positionArr.Length; j++) {
                    if (i != j && Vector3.Distance(positionArr[i], positionArr[j]) <= linkDistance) linkListArr[i].Add(j);
                }
            }
        }

        public void SetWalkable(int x, int y, bool walkable) {
            // The point is (x, y, 0). Unwalkable nodes are included here so that a blocked node
            // can be made walkable again.
            walkableArr[GetClosestNode(new Vector3(x, y), false)] = walkable;
        }

        public void SetWeight(int x, int y, int weight) {
            weightArr[GetClosestNode(new Vector3(x, y), false)] = weight;
        }

        public void SetAllWeight(int weight) {
            Array.Fill(weightArr, weight);
        }

        /// <summary>
        /// Returns -1 only when no node qualifies, for example an empty list or, with walkableOnly,
        /// no walkable node. Because the test is a strict &lt;, a tie keeps the lower index.
        /// </summary>
        private int GetClosestNode(Vector3 position, bool walkableOnly) {
            int closest = -1;
            for (int i = 0; i < positionArr.Length; i++) {
                if (walkableOnly && !walkableArr[i]) continue;
                if (closest == -1 || Vector3.Distance(position, positionArr[i]) < Vector3.Distance(position, positionArr[closest])) closest = i;
            }
            return closest;
        }

        /// <summary>
        /// From the walkable node nearest the start to the one nearest the end, ending at the end
        /// position itself. Empty when they are not connected.
        /// </summary>
        public List<Vector3> GetPathVectorList(Vector3 startPosition, Vector3 endPosition) {
            List<Vector3> pathVectorList = new List<Vector3>();
            int start = GetClosestNode(startPosition, true);
            int end = GetClosestNode(endPosition, true);
            if (start == -1 || end == -1) return pathVectorList;

            float[] gCost = new float[positionArr.Length];
            int[] cameFrom = new int[positionArr.Length];
            bool[] closed = new bool[positionArr.Length];
            Array.Fill(gCost, float.MaxValue);
            PriorityQueue<int, float> openQueue = new PriorityQueue<int, float>();
            gCost[start] = 0f;
            cameFrom[start] = -1;
            openQueue.Enqueue(start, 0f);
            while (openQueue.TryDequeue(out int current, out _)) {
                // A node can be queued more than once as cheaper routes are found, and this skips
                // the older, costlier copies.
                if (closed[current]) continue;
                closed[current] = true;
                if (current == end) break;
                foreach (int next in linkListArr[current]) {
                    if (!walkableArr[next] || closed[next]) continue;
                    // For example, a step from (0,0) to a node at (3,4) with weight 2 adds 5 + 2 =
                    // 7.
                    float nextCost = gCost[current] + Vector3.Distance(positionArr[current], positionArr[next]) + weightArr[next];
                    if (nextCost >= gCost[next]) continue;
                    gCost[next] = nextCost;
                    cameFrom[next] = current;
                    // The priority adds the straight-line distance to the end node.
                    openQueue.Enqueue(next, nextCost + Vector3.Distance(positionArr[next], positionArr[end]));
                }
            }
            // The queue ran out without closing the end node, so there is no route.
            if (!closed[end]) return pathVectorList;

            // The walk stops at the start, whose cameFrom is -1. If start and end are the same
            // node, the path holds one point.
            for (int node = end; node != -1; node = cameFrom[node]) {
                pathVectorList.Add(positionArr[node]);
            }
            pathVectorList.Reverse();
            // Unity's Vector3 inequality treats points that are almost equal as equal, so a nearly
            // identical end point is not appended.
            if (pathVectorList[pathVectorList.Count - 1] != endPosition) pathVectorList.Add(endPosition);
            return pathVectorList;
        }
    }
}

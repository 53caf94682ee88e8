// Stand-in for the A* Pathfinding Project: a grid graph (rows counted from the top) with a real 8-neighbour A* search.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
    public class AstarData {
        public GridGraph gridGraph = new GridGraph();
    }

    public class GraphNode {
        internal readonly int x, z;

        public bool Walkable { get; set; } = true;
        public uint Penalty { get; set; }

        internal GraphNode(int x, int z) {
            this.x = x;
            this.z = z;
        }
    }

    /// <summary>
    /// Node (x, z) lies at center + ((x + 0.5 - width/2), (depth/2 - z - 0.5)) * nodeSize: x runs right, z runs down.
    /// The default covers world (0,0) to (1280,960), the maps' area with the game's node size of 8.
    /// </summary>
    public class GridGraph {
        public int width = 160;
        public int depth = 120;
        public float nodeSize = 8f;
        public Vector3 center = new Vector3(640f, 480f);

        private GraphNode[,] nodes;

        public GraphNode GetGraphNode(int x, int z) {
            if (nodes == null) Scan();
            return nodes[x, z];
        }

        /// <summary>
        /// Rebuilding drops every Walkable and Penalty change; the real grid graph instead
        /// recomputes walkability from the scene's colliders.
        /// </summary>
        internal void Scan() {
            nodes = new GraphNode[width, depth];
            for (int x = 0; x < width; x++) {
                for (int z = 0; z < depth; z++) nodes[x, z] = new GraphNode(x, z);
            }
        }

        private Vector3 Position(GraphNode node) {
            return center + new Vector3((node.x + 0.5f - width / 2f) * nodeSize, (depth / 2f - node.z - 0.5f) * nodeSize);
        }

        private GraphNode NodeAt(Vector3 position) {
            int x = Mathf.FloorToInt((position.x - center.x) / nodeSize + width / 2f);
            int z = Mathf.FloorToInt(depth / 2f - (position.y - center.y) / nodeSize);
            return x >= 0 && x < width && z >= 0 && z < depth ? nodes[x, z] : null;
        }

        private GraphNode NearestWalkable(Vector3 position) {
            GraphNode inside = NodeAt(position);
            if (inside != null && inside.Walkable) return inside;
            GraphNode best = null;
            float bestDistance = float.MaxValue;
            foreach (GraphNode node in nodes) {
                if (!node.Walkable) continue;
                float distance = (Position(node) - position).sqrMagnitude;
                if (distance < bestDistance) {
                    bestDistance = distance;
                    best = node;
                }
            }
            return best;
        }

        /// <summary>
        /// World points from start to end through the cheapest walkable nodes (a move costs 1000 per world unit, entering a
        /// node adds its Penalty; diagonals need both side nodes walkable). Empty when end cannot be reached.
        /// </summary>
        internal List<Vector3> FindPath(Vector3 start, Vector3 end) {
            if (nodes == null) Scan();
            var result = new List<Vector3>();
            GraphNode from = NearestWalkable(start), to = NearestWalkable(end);
            if (from == null || to == null) return result;

            long straight = (long)Math.Round(nodeSize * 1000f), diagonal = (long)Math.Round(nodeSize * 1414.2136f);
            int count = width * depth, goal = to.x * depth + to.z;
            var cost = new long[count];
            var parent = new int[count];
            var closed = new bool[count];
            Array.Fill(cost, long.MaxValue);
            var open = new PriorityQueue<int, long>();
            int first = from.x * depth + from.z;
            cost[first] = 0;
            parent[first] = -1;
            open.Enqueue(first, 0);
            while (open.TryDequeue(out int current, out _)) {
                if (closed[current]) continue;
                closed[current] = true;
                if (current == goal) break;
                int cx = current / depth, cz = current % depth;
                for (int dx = -1; dx <= 1; dx++) {
                    for (int dz = -1; dz <= 1; dz++) {
                        int nx = cx + dx, nz = cz + dz;
                        if ((dx == 0 && dz == 0) || nx < 0 || nx >= width || nz < 0 || nz >= depth || !nodes[nx, nz].Walkable) continue;
                        if (dx != 0 && dz != 0 && (!nodes[cx + dx, cz].Walkable || !nodes[cx, cz + dz].Walkable)) continue;
                        int next = nx * depth + nz;
                        long nextCost = cost[current] + (dx != 0 && dz != 0 ? diagonal : straight) + nodes[nx, nz].Penalty;
                        if (closed[next] || nextCost >= cost[next]) continue;
                        cost[next] = nextCost;
                        parent[next] = current;
                        float ex = nx - to.x, ez = nz - to.z;
                        open.Enqueue(next, nextCost + (long)(Math.Sqrt(ex * ex + ez * ez) * straight));
                    }
                }
            }
            if (!closed[goal]) return result;

            for (int i = goal; i != -1; i = parent[i]) result.Add(Position(nodes[i / depth, i % depth]));
            result.Reverse();
            if (NodeAt(start) == from) result[0] = start;
            if (result.Count == 1) result.Add(result[0]);
            if (NodeAt(end) == to) result[result.Count - 1] = end;
            return result;
        }
    }
}

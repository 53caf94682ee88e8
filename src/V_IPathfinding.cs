using UnityEngine;

/// <summary>
/// A pathfinding graph whose nodes are addressed by grid coordinates: walls are unwalkable nodes
/// and a weight makes a node costlier to walk through.
/// </summary>
public interface V_IPathfinding {
    void SetWalkable(int x, int y, bool walkable);

    void SetWeight(int x, int y, int weight);

    void SetAllWeight(int weight);
}

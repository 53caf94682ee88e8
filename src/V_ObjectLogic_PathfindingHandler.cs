/*
 * Switches a multi-walker between a grid walker and a node walker to match the pathfinding system
 * in use, first giving the chosen walker the function it calls to get a path.
 */
using UnityEngine;

public class V_ObjectLogic_PathfindingHandler {

    private V_ObjectWalker_Multiple walkerMultiple;
    private V_ObjectWalker_Vector walkerGrid;
    private V_ObjectWalker_Vector walkerNode;

    public V_ObjectLogic_PathfindingHandler(V_ObjectWalker_Multiple walkerMultiple, V_ObjectWalker_Vector walkerGrid, V_ObjectWalker_Vector walkerNode) {
        this.walkerMultiple = walkerMultiple;
        this.walkerGrid = walkerGrid;
        this.walkerNode = walkerNode;
    }

    /// <summary>
    /// Dispatches on the runtime type to the typed overloads; any other type logs an error and
    /// leaves the active walker unchanged.
    /// </summary>
    public void SetActivePathfinding(V_IPathfinding pathfinding) {
        if (pathfinding is GridPathfindingSystem.GridPathfinding) {
            SetActivePathfinding(pathfinding as GridPathfindingSystem.GridPathfinding);
        } else if (pathfinding is NodePathfindingSystem.NodePathfinding) {
            SetActivePathfinding(pathfinding as NodePathfindingSystem.NodePathfinding);
        } else {
            Debug.LogError("Unknown Pathfinding Type");
        }
    }

    public void SetActivePathfinding(GridPathfindingSystem.GridPathfinding pathfindingGrid) {
        // The grid route is built with shortcuts, and only its list of points is handed to the
        // walker; the path function is set before the walker becomes active.
        walkerGrid.SetGetPathVectorList(delegate (Vector3 start, Vector3 end) {
            return pathfindingGrid.GetPathRouteWithShortcuts(start, end).pathVectorList;
        });
        walkerMultiple.SetActiveWalker(walkerGrid);
    }

    public void SetActivePathfinding(NodePathfindingSystem.NodePathfinding pathfindingNode) {
        // The node system's method is passed straight in as the path function.
        walkerNode.SetGetPathVectorList(pathfindingNode.GetPathVectorList);
        walkerMultiple.SetActiveWalker(walkerNode);
    }
}

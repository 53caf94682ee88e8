// Stand-in for the A* Pathfinding Project's Seeker component: searches the active grid graph and calls back on its next frame.
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour {
    private Vector3 start, end;
    private OnPathDelegate callback;

    /// <summary>Replaces any search still waiting; a straight line when no AstarPath is active.</summary>
    public void StartPath(Vector3 start, Vector3 end, OnPathDelegate callback) {
        this.start = start;
        this.end = end;
        this.callback = callback;
    }

    public void CancelPath() {
        callback = null;
    }

    public bool IsDone() {
        return callback == null;
    }

    private void Update() {
        if (callback == null) return;
        OnPathDelegate done = callback;
        callback = null;
        var path = new ABPath();
        if (AstarPath.active != null) path.vectorPath = AstarPath.active.astarData.gridGraph.FindPath(start, end);
        else path.vectorPath.AddRange(new[] { start, end });
        done(path);
    }
}

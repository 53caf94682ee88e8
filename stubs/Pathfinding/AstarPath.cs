// Stand-in for the A* Pathfinding Project's AstarPath component: holds the grid graph; Scan makes every node walkable again.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour {
    public static AstarPath active;

    public AstarData astarData = new AstarData();
    public ThreadCount threadCount = ThreadCount.None;

    private void Awake() {
        active = this;
    }

    private void OnDestroy() {
        if (active == this) active = null;
    }

    public void Scan() {
        astarData.gridGraph.Scan();
    }
}

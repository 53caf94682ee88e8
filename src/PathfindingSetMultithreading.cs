/*
 * At Awake, copies the pathfinding multithreading option into the assigned AstarPath.
 * AutomaticHighLoad lets the library pick its worker thread count, and None runs path searches
 * without separate threads.
 */
using UnityEngine;
using Pathfinding;

public class PathfindingSetMultithreading : MonoBehaviour {
    
    public AstarPath astarPath;
    private bool useMultithreading;

    private void Awake() {
        useMultithreading = Options.PathfindingUseMultithreading;
        if (useMultithreading) {
            Debug.Log("Pathfinding Multithreading: ENABLED");
            astarPath.threadCount = ThreadCount.AutomaticHighLoad;
        } else {
            Debug.Log("Pathfinding Multithreading: DISABLED");
            astarPath.threadCount = ThreadCount.None;
        }
    }
}

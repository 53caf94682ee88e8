// Stand-in for the A* Pathfinding Project: a computed path as world points, and the settings enums the game sets.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
    public delegate void OnPathDelegate(Path p);

    public enum ThreadCount { AutomaticHighLoad = -2, None = 0 }

    public abstract class Path {
        public List<Vector3> vectorPath = new List<Vector3>();
    }

    public class ABPath : Path { }
}

using UnityEngine;

/// <summary>
/// Lower meshes draw in front, as PositionSpriteSorter does for sprites; offset moves this one
/// ahead of others at the same height.
/// </summary>
public class PositionMeshSorter : MonoBehaviour {

    private const int sortingOrderBase = 5000;

    public int offset;

    private void LateUpdate() {
        GetComponent<Renderer>().sortingOrder = (int)(sortingOrderBase - transform.position.y) + offset;
    }
}

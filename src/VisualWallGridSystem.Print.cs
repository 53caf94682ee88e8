using UnityEngine;

public partial class VisualWallGridSystem {

    /// <summary>
    /// Redraws one cell: its old meshes go, and a wall cell gets the shape that its four direct
    /// neighbours give it.
    /// </summary>
    private void PrintWallInGrid(int x, int y) {
        if (destroyActionGrid[x, y] != null) {
            destroyActionGrid[x, y]();
            destroyAllAction -= destroyActionGrid[x, y];
            destroyActionGrid[x, y] = null;
        }
        if (!HasWallAt(x, y)) return;
        int rows = wallGrid.GetLength(0);
        int columns = wallGrid.GetLength(1);
        WallType wallType = GetWallType(
            y + 1 < columns && HasWallAt(x, y + 1),
            y > 0 && HasWallAt(x, y - 1),
            x > 0 && HasWallAt(x - 1, y),
            x + 1 < rows && HasWallAt(x + 1, y));
        Vector3 position = grid00Position + new Vector3(x, y) * gridSize;
        PrintWallMeshComplete(position, GetWallMeshComplete(position, wallType), ref destroyActionGrid[x, y]);
    }
}

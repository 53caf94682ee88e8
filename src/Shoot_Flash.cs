/*
 * Shows muzzle flashes as quads in a shared mesh. AddFlash records each quad's index with its hide
 * time, and Update_Static, the only place flashes are removed, clears the expired ones.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Muzzle flashes: a quad in the "Mesh_ShootFlash" mesh for a few hundredths of a second.
/// </summary>
public static class Shoot_Flash {

    private const string MESH_NAME = "Mesh_ShootFlash";
    private const float FLASH_TIME = .05f;

    private static readonly List<(int index, float hideTime)> flashList = new List<(int index, float hideTime)>();

    public static void AddFlash(Vector3 position) {
        // The index is read before the quad is added. A flash added at time 10.00 hides at the
        // first update at or after 10.05.
        flashList.Add((Generic_Mesh_Script.GetIndex(MESH_NAME), Time.time + FLASH_TIME));
        Generic_Mesh_Script.AddGeneric(MESH_NAME, position, Random.Range(0f, 360f), Vector2.zero, Vector2.one, Vector3.one * 4f, true);
    }

    public static void Update_Static() {
        flashList.RemoveAll(flash => {
            if (Time.time < flash.hideTime) return false;
            Generic_Mesh_Script.RemoveGeneric(MESH_NAME, flash.index);
            return true;
        });
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clumps of dirt kicked up by walkers. They slide a little in the "Mesh_Dirt" mesh and vanish
/// when they stop.
/// </summary>
public static class Dirt_Handler {

    private const string MESH_NAME = "Mesh_Dirt";
    private const float SPAWN_INTERVAL = .1f;

    private static List<Generic_Mesh_Script.SlidingQuad> dirtList = new List<Generic_Mesh_Script.SlidingQuad>();
    private static float spawnTimer;
    private static bool canSpawn;

    public static void ResetStatic() {
        dirtList = new List<Generic_Mesh_Script.SlidingQuad>();
        spawnTimer = 0f;
    }

    /// <summary>
    /// Spawns only on the frames that start a new interval, so a walker calling it every frame
    /// kicks up one clump each interval.
    /// </summary>
    public static void SpawnInterval(Vector3 position, Vector3 dir) {
        if (canSpawn) {
            dirtList.Add(new Generic_Mesh_Script.SlidingQuad(MESH_NAME, position, dir, Random.Range(10f, 20f), Vector3.one * Random.Range(.5f, 1f)));
        }
    }

    public static void Update_Static() {
        spawnTimer -= Time.deltaTime;
        canSpawn = spawnTimer <= 0f;
        if (canSpawn) spawnTimer += SPAWN_INTERVAL;
        dirtList.RemoveAll(dirt => {
            if (!dirt.Update(Time.deltaTime)) return false;
            Generic_Mesh_Script.RemoveGeneric(MESH_NAME, dirt.GetGenericMeshIndex());
            return true;
        });
    }
}

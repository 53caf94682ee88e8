using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blood drops thrown from a hit. They slide to a stop and stay on the ground in the "Mesh_Blood"
/// mesh until removed from it.
/// </summary>
public class Blood_Handler : Generic_Mesh_Script.SlidingQuad {

    private static List<Blood_Handler> slidingList = new List<Blood_Handler>();

    private Blood_Handler(Vector3 position, Vector3 dir)
        : base("Mesh_Blood", position, dir, Random.Range(20f, 60f), Vector3.one * Random.Range(1f, 2f)) {
    }

    public static void ResetStatic() {
        slidingList = new List<Blood_Handler>();
    }

    /// <summary>
    /// Each drop flies up to 30 degrees off dir.
    /// </summary>
    public static List<Blood_Handler> SpawnBlood(int amount, Vector3 position, Vector3 dir) {
        List<Blood_Handler> bloodList = new List<Blood_Handler>();
        for (int i = 0; i < amount; i++) {
            bloodList.Add(new Blood_Handler(position, Quaternion.Euler(0, 0, Random.Range(-30f, 30f)) * dir.normalized));
        }
        slidingList.AddRange(bloodList);
        return bloodList;
    }

    public static List<Blood_Handler> SpawnBlood(Vector3 position, Vector3 dir) {
        return SpawnBlood(1, position, dir);
    }

    public static void Update_Static() {
        slidingList.RemoveAll(blood => blood.Update(Time.deltaTime));
    }
}

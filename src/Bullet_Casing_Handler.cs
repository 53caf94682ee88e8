using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spent casings thrown from a gun. They slide to a stop and stay on the ground in the
/// "Mesh_Casing" mesh until removed from it.
/// </summary>
public class Bullet_Casing_Handler : Generic_Mesh_Script.SlidingQuad {

    private static readonly List<Bullet_Casing_Handler> slidingList = new List<Bullet_Casing_Handler>();

    private Bullet_Casing_Handler(Vector3 position, Vector3 dir)
        : base("Mesh_Casing", position, dir, Random.Range(30f, 50f), new Vector3(.5f, 1f)) {
    }

    public static Bullet_Casing_Handler SpawnBulletCasing(Vector3 position, Vector3 dir) {
        Bullet_Casing_Handler bulletCasing = new Bullet_Casing_Handler(position, dir);
        slidingList.Add(bulletCasing);
        return bulletCasing;
    }

    public static void Update_Static() {
        slidingList.RemoveAll(bulletCasing => bulletCasing.Update(Time.deltaTime));
    }
}

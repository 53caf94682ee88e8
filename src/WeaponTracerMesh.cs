/*
 * Draws bullet tracers as quads in a shared mesh named Mesh_Top, tracked in a static list. Create
 * works out placement, scale and UVs, AddWeaponTracer registers a new instance, and Update_Static
 * must be called each frame to advance every tracer, which moves its quad, shifts its UVs one
 * frame and removes itself after the fourth step. ResetStatic drops all tracked instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponTracerMesh {
    private float framerate = 0.016f;

    private int index;

    private int frame;
    private int frameBase;
    private float timer;

    private Vector3 currentPosition;
    private Vector3 shootDir;
    private float rot;
    private Vector3 scale;
    private Vector2 uv00;
    private Vector2 uv11;

    public WeaponTracerMesh(Vector3 pos, Vector3 scale, float rot, Vector3 shootDir, Vector2 uv00, Vector2 uv11) {
        this.shootDir = shootDir;
        this.scale = scale;
        this.rot = rot;
        currentPosition = pos;
        // The index is read before the quad is added and is reused for every later update and for
        // the removal.
        index = Generic_Mesh_Script.GetIndex("Mesh_Top");
        
        frameBase = UnityEngine.Random.Range(0,4); //up to four base frames of animation
        // The passed-in u values are overridden here; e.g. frameBase 3 gives u from 192/2048 to
        // 208/2048.
        uv00.x = 64 * frameBase / 2048f;
        uv11.x = uv00.x + 16f / 2048;

        this.uv00 = uv00;
        this.uv11 = uv11;

        Generic_Mesh_Script.AddGeneric("Mesh_Top", pos, rot, uv00, uv11, scale, true);
        
        timer = framerate;
    }

    public static void Create (Vector3 fromPosition, Vector3 targetPosition) {
        Vector3 shootDir = (targetPosition - fromPosition).normalized;
        float distance = Vector3.Distance(fromPosition, targetPosition);
        float eulerAngle = CodeMonkey.Utils.UtilsClass.GetAngleFromVectorFloat(shootDir);
        Vector3 pos = fromPosition + shootDir * distance * .5f;
        
        Vector2 uv00 = new Vector2(0f, 0.875f);
        Vector2 uv11 = new Vector2(16f / 2048, 1f);

        //Width of final sprite must match height. Uv11.y will be determined by height value.
        float SpriteHeight = 110f;
        // The V span grows with distance; e.g. distance 10 gives 0.875 + 256/110 * 10/2048, about
        // 0.886, clamped at 1 for long shots.
        uv11.y = uv00.y + 256f / SpriteHeight * distance / 2048;
        if(uv11.y >= 1) uv11.y = 1f;

        AddWeaponTracer(pos, new Vector3(2, distance * 0.5f), eulerAngle - 90f, shootDir, uv00, uv11);
    }

    private static List<WeaponTracerMesh> weaponTracerList = new List<WeaponTracerMesh>();
    public static void ResetStatic() {
        weaponTracerList = new List<WeaponTracerMesh>();
    }

    private void Update() {
        //Animation
        timer -= deltaTime;
        // Only one frame advances per call, even when deltaTime covers several frame intervals.
        if (timer < 0) {
            timer += framerate;
            
            frame++;
            uv00.x += 16f / 2048;
            uv11.x += 16f / 2048;

            if (frame >= 4) {
                //Remove from existence
                Generic_Mesh_Script.RemoveGeneric("Mesh_Top", index);

                weaponTracerList.Remove(this);
            } else {
                //Move and update UV
                currentPosition +=  shootDir * 2f;
                Generic_Mesh_Script.UpdateGeneric("Mesh_Top", index, currentPosition, rot, uv00, uv11, scale, true);
            }
        }
    }

    public static void AddWeaponTracer(Vector3 pos, Vector3 scale, float rot, Vector3 shootDir, Vector2 uv00, Vector2 uv11)
    {
        WeaponTracerMesh tracerWeaponMesh = new WeaponTracerMesh(pos, scale, rot, shootDir, uv00, uv11);
        weaponTracerList.Add(tracerWeaponMesh);
    }

    private static float deltaTime;

    public static void Update_Static() {
        deltaTime = Time.deltaTime;

        // Iterates a copy because Update removes finished tracers from the shared list.
        List<WeaponTracerMesh> weaponTracerMeshList
                    = new List<WeaponTracerMesh>(weaponTracerList);

        for (int i = 0; i < weaponTracerMeshList.Count; i++) {
            weaponTracerMeshList[i].Update();
        }
    }
}

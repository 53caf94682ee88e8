/*
 * Spawns a short-lived bullet tracer quad stretched between two points and animates it with a
 * per-frame callback. The quad sits at the midpoint, rotated along the shot, with its own material
 * copy, then steps through four sprite frames while sliding forward, and the mesh and material are
 * destroyed after the last.
 */
using CodeMonkey.Utils;


public class WeaponTracer {
    
    public static void Create (UnityEngine.Vector3 fromPosition, UnityEngine.Vector3 targetPosition) {
        UnityEngine.Vector3 shootDir = (targetPosition - fromPosition).normalized;
        float distance = UnityEngine.Vector3.Distance(fromPosition, targetPosition);
        float eulerAngle = UtilsClass.GetAngleFromVectorFloat(shootDir);

        UnityEngine.Vector3 pos = fromPosition + shootDir * distance * .5f;
        
        // The material is copied so the distance-based texture scale stays per tracer, which is
        // why the copy is destroyed along with the mesh.
        UnityEngine.Material tracerMaterial = new UnityEngine.Material(BattleRoyaleTycoon.Assets.i.m_WeaponTracer);
        // Set texture scale based on distance
        tracerMaterial.SetTextureScale("_MainTex", new UnityEngine.Vector2(1f, distance / 256f));

        World_Mesh tracerMesh = new World_Mesh(null, pos, new UnityEngine.Vector3(1,1), eulerAngle - 90f, 6f, distance, tracerMaterial, new World_Mesh.UVCoords(0, 0, 16, 256), 10000);

        int frame = 0;
        // Picks one of four 64-pixel column groups; e.g. frameBase 2 at frame 1 reads from u = 16
        // + 128 = 144.
        int frameBase = UnityEngine.Random.Range(0,4);
        tracerMesh.SetUVCoords(new World_Mesh.UVCoords(16*frame + 64*frameBase, 0, 16, 256));

        float framerate = 0.016f;
        float timer = framerate;
        FunctionUpdater.Create (() => {
            timer -= UnityEngine.Time.deltaTime;
            if (timer < 0) {
                timer += framerate;
                frame++;
                if (frame >= 4) {
                    // Remove from Existence
                    tracerMesh.DestroySelf();
                    UnityEngine.Object.Destroy(tracerMaterial);
                    return true;
                } else {

                    tracerMesh.AddPosition(shootDir * 2f);
                    tracerMesh.SetUVCoords(new World_Mesh.UVCoords(16*frame + 64*frameBase, 0, 16, 256));
                }
            }
            return false;
        });
    }

}

/*
 * Wraps a Transform as a mesh body, reading and setting its mesh and material through the
 * MeshFilter and MeshRenderer it looks up on each call. The transform must carry both components.
 * The constructor applies a material only when one is passed.
 */
using UnityEngine;

public class V_ObjectTransformBody : V_IObjectTransformBody {

    private Transform bodyTransform;

    public V_ObjectTransformBody(Transform bodyTransform, Material material = null) {
        this.bodyTransform = bodyTransform;
        if (material != null) {
            SetBodyMaterial(material);
        }
    }

    public Vector3 ConvertBodyLocalPositionToWorldPosition(Vector3 position) {
        return GetBodyTransform().TransformPoint(position);
    }

    public void SetBodyMesh(Mesh mesh) {
        GetBodyTransform().GetComponent<MeshFilter>().mesh = mesh;
    }

    public void SetBodyMaterial(Material material) {
        GetBodyTransform().GetComponent<MeshRenderer>().material = material;
    }

    public Transform GetBodyTransform() {
        return bodyTransform;
    }

    public Material GetBodyMaterial() {
        // In Unity, reading MeshRenderer.material gives this renderer its own material instance
        // rather than the shared one.
        return GetBodyTransform().GetComponent<MeshRenderer>().material;
    }
}

/*
 * Access to a body's Transform and material, with mesh and material setters and a body-local to
 * world position conversion.
 */
using UnityEngine;

public interface V_IObjectTransformBody {
    Vector3 ConvertBodyLocalPositionToWorldPosition(Vector3 position);

    void SetBodyMesh(Mesh mesh);
    void SetBodyMaterial(Material material);

    public Transform GetBodyTransform();
    public Material GetBodyMaterial();
}

/*
 * Gets and sets position, scale, full Euler rotation or only its Z angle, and exposes the
 * underlying Transform.
 */
using UnityEngine;

public interface V_IObjectTransform {
    void SetPosition(Vector3 position);

    Vector3 GetPosition();

    void SetScale(Vector3 scale);

    Vector3 GetScale();

    void SetEuler(Vector3 euler);

    Vector3 GetEuler();

    void SetEulerZ(float eulerZ);

    float GetEulerZ();

    Transform GetTransform();
}

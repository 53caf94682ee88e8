/*
 * Gets, sets or resets a per-object delta time modifier value.
 */
using UnityEngine;

public interface V_IDeltaTimeModifier {
    void SetDeltaTimeModifier(float deltaTimeModifier);

    void ResetDeltaTimeModifier();

    float GetDeltaTimeModifier();
}

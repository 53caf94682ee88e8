using UnityEngine;

/// <summary>
/// To temporarily slow down or increse certain things like Attack CD speed
/// </summary>
public class V_IDeltaTimeModifier_Class {
    private float deltaTimeModifier;

    public V_IDeltaTimeModifier_Class() {
        deltaTimeModifier = 1f;
    }

    /// <summary>
    /// Acts as a multiplier; 1 leaves time unchanged, and a value such as 0.5 halves the rate of
    /// whatever uses it.
    /// </summary>
    public void SetDeltaTimeModifier(float deltaTimeModifier) {
        this.deltaTimeModifier = deltaTimeModifier;
    }

    public void ResetDeltaTimeModifier() {
        deltaTimeModifier = 1f;
    }

    public float GetDeltaTimeModifier() {
        return deltaTimeModifier;
    }
}

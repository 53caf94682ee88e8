/*
 * A cooldown that is never ready: the setters, reset and update do nothing, and both values read 0
 * even though it is never over. IsCooldownOver and both TryUpdate methods always return false.
 * GetInstance lazily creates one shared instance that holds no state.
 */
using UnityEngine;

/// <summary>
/// An ICooldown System that is NeverOver
/// </summary>
public class V_ICooldown_NeverOver : V_ICooldown {

    private static V_ICooldown_NeverOver instance;

    public static V_ICooldown_NeverOver GetInstance() {
        if (instance == null) instance = new V_ICooldown_NeverOver();
        return instance;
    }

    public void ResetCooldown() { }

    public void Randomize() { }

    public float GetCooldown() {
        return 0f;
    }

    public float GetCooldownMax() {
        return 0f;
    }

    public void SetCooldown(float cooldown) { }
    public void SetCooldownMax(float cooldownMax) { }

    public void Update(float deltaTime) { }

    public bool TryUpdateAutoReset(float deltaTime) {
        return IsCooldownOver();
    }

    public bool TryUpdateAutoResetNotZero(float deltaTime) {
        return IsCooldownOver();
    }

    // Returns TRUE if the cooldown is over
    public bool IsCooldownOver() {
        return false;
    }
}

using UnityEngine;

/// <summary>
/// Cooldown
/// </summary>
public class V_ICooldown_Class : V_ICooldown {
    private float cooldownMax;
    private float cooldown;

    /// <summary>
    /// By default the cooldown starts finished, ready at once; pass false to start with a full
    /// wait.
    /// </summary>
    public V_ICooldown_Class(float cooldownMax, bool setCurrentCooldownZero = true) {
        this.cooldownMax = cooldownMax;
        if (setCurrentCooldownZero) {
            cooldown = 0f;
        } else {
            cooldown = cooldownMax;
        }
    }

    /// <summary>
    /// Set the max cooldown
    /// </summary>
    public void SetCooldownMax(float cooldownMax) {
        if (float.IsInfinity(cooldownMax)) {
            Debug.LogError("COOLDOWN INFINITY!");
        }
        if (float.IsNaN(cooldownMax)) {
            Debug.LogError("COOLDOWN NAN!");
        }

        this.cooldownMax = cooldownMax;
    }

    // Randomizes the cooldown
    public void Randomize() {
        // Any value from 0 to cooldownMax, which spreads out the first trigger.
        cooldown = Random.Range(0f, cooldownMax);
    }

    // Resets the cooldown to max
    public void ResetCooldown() {
        cooldown = cooldownMax;
    }

    // Resets the cooldown to max IF the cooldown is over
    public void ResetCooldownIfOver() {
        if (IsCooldownOver()) {
            ResetCooldown();
        }
    }

    // Returns the current cooldown amount (Counts down)
    public float GetCooldown() {
        return cooldown;
    }

    // Returns the max cooldown set
    public float GetCooldownMax() {
        return cooldownMax;
    }
    /// <summary>
    /// Set the current cooldown
    /// </summary>
    public void SetCooldown(float cooldown) {
        // Problems are only logged; the value is still stored. Negative values are clamped to 0.
        if (float.IsInfinity(cooldownMax)) {
            Debug.LogError("COOLDOWN INFINITY!");
        }
        if (float.IsNaN(cooldown)) {
            Debug.LogError("COOLDOWN NAN!");
        }
        if (cooldown < 0f) {
            cooldown = 0f;
        }

        this.cooldown = cooldown;
    }

    // Update the cooldown
    public void Update(float deltaTime) {
        if (cooldown > 0) {
            cooldown -= deltaTime;
            if (cooldown < 0f) {
                // Not allowed below zero
                cooldown = 0f;
            }
        }
    }

    // Update the cooldown, reset if over
    public bool TryUpdateAutoReset(float deltaTime) {
        // Resets to the full max, so any overshoot below zero is lost and the next cycle can drift
        // on long frames.
        if (cooldown >= 0) {
            cooldown -= deltaTime;
            if (IsCooldownOver()) {
                ResetCooldown();
                return true;
            }
        }

        return false;
    }

    // Update the cooldown, reset without going to 0 (Prevents "skipping a beat" on frame drops)
    public bool TryUpdateAutoResetNotZero(float deltaTime) {
        // Carries the overshoot into the next cycle; for example, max 1 at 0.1 with delta 0.3
        // gives 0.8. A delta longer than max still triggers only once per call.
        cooldown -= deltaTime;
        if (IsCooldownOver()) {
            cooldown += cooldownMax;
            return true;
        }

        return false;
    }

    // Returns TRUE if the cooldown is over
    public bool IsCooldownOver() {
        return cooldown <= 0f;
    }

}

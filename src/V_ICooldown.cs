using UnityEngine;

/// <summary>
/// A countdown that falls toward 0 and then restarts at its maximum.
/// </summary>
public interface V_ICooldown {
    /// <summary> Resets cooldown back to full once cooldown is over </summary>
    void ResetCooldown();
    float GetCooldown();
    float GetCooldownMax();
    void SetCooldown(float cooldown);
    void SetCooldownMax(float cooldownMax);

    void Update(float deltaTime);

    /// <summary>
    /// Returns true on the update where the cooldown runs out, and resets it in the same call.
    /// </summary>
    bool TryUpdateAutoReset(float deltaTime);
    /// <summary>
    /// Like TryUpdateAutoReset, but by its name a maximum of zero is not counted as firing every
    /// update.
    /// </summary>
    bool TryUpdateAutoResetNotZero(float deltaTime);

    /// <summary> If cooldown is 0f done basically </summary>
    bool IsCooldownOver();
    /// <summary>
    /// Sets a random starting point so that many units do not all fire on the same frame.
    /// </summary>
    void Randomize();
}

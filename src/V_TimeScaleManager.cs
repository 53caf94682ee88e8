using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets Time.timeScale from the active time effects: the product of their scales.
/// </summary>
public static class V_TimeScaleManager {

    public enum Effect {
        Combo_Slowdown,
    }

    private static readonly List<Effect> activeEffectList = new List<Effect>();

    public static void Init() {
        ResetEffects();
    }

    public static void ResetEffects() {
        activeEffectList.Clear();
        Refresh();
    }

    /// <summary>
    /// With allowStacking false an effect that is already active is not added again.
    /// </summary>
    public static void AddEffect(Effect effect, bool allowStacking) {
        if (!allowStacking && activeEffectList.Contains(effect)) return;
        activeEffectList.Add(effect);
        Refresh();
    }

    public static void RemoveEffect(Effect effect) {
        activeEffectList.Remove(effect);
        Refresh();
    }

    private static float GetTimeScale(Effect effect) {
        switch (effect) {
            default:
            case Effect.Combo_Slowdown: return .1f;
        }
    }

    private static void Refresh() {
        float timeScale = 1f;
        foreach (Effect effect in activeEffectList) {
            timeScale *= GetTimeScale(effect);
        }
        Time.timeScale = timeScale;
    }
}

using V_AnimationSystem;

/// <summary>
/// Animations the game's code plays by itself.
/// </summary>
public static class UnitAnimDefault {

    public static UnitAnim EffectDash;

    public static void Init() {
        EffectDash = UnitAnim.GetUnitAnim("EffectDash");
    }
}

using V_AnimationSystem;

/// <summary>
/// The minion's animation types, which units without their own use.
/// </summary>
public static class UnitAnimTypeDefault {

    public static UnitAnimType Idle;
    public static UnitAnimType Walk;
    public static UnitAnimType MinionAttack;
    public static UnitAnimType MinionVictory;

    public static void Init() {
        Idle = UnitAnimType.GetUnitAnimType("dMinion_Idle");
        Walk = UnitAnimType.GetUnitAnimType("dMinion_Walk");
        MinionAttack = UnitAnimType.GetUnitAnimType("dMinion_Attack");
        MinionVictory = UnitAnimType.GetUnitAnimType("dMinion_Victory");
    }
}

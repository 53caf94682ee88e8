/*
 * Describes a target that others may aim at. It has a live position, a team, and switchable flags
 * for whether it can be targeted and which kinds of damage it accepts.
 */
using System;
using UnityEngine;

public class V_ITarget_Actee_Class : V_ITarget_Actee {

    bool canBeTargeted;
    bool canTakeButtonDamage;
    bool canTakeNumberDamage;
    Func<Vector3> GetPositionFunc;
    Team team;

    public V_ITarget_Actee_Class(Func<Vector3> GetPositionFunc, Team team, bool canBeTargeted, bool canTakeButtonDamage, bool canTakeNumberDamage) {
        this.GetPositionFunc = GetPositionFunc;
        this.team = team;
        this.canBeTargeted = canBeTargeted;
        this.canTakeButtonDamage = canTakeButtonDamage;
        this.canTakeNumberDamage = canTakeNumberDamage;
    }

    public Vector3 GetPosition() {
        return GetPositionFunc();
    }

    public bool IsTeam(Team testTeam) {
        return team.IsTeam(testTeam);
    }

    /// <summary>
    /// Targeting must be enabled and the two sides must share at least one damage kind. For
    /// example, an actee that takes only number damage rejects an actor that causes only button
    /// damage.
    /// </summary>
    public bool CanBeTargeted(V_ITarget_Actor targetActor) {
        return canBeTargeted && ((canTakeButtonDamage && targetActor.CanCauseButtonDamage()) || (canTakeNumberDamage && targetActor.CanCauseNumberDamage()));
    }

    public void SetCanBeTargeted(bool set) {
        canBeTargeted = set;
    }


    public void SetCanTakeButtonDamage(bool set) {
        canTakeButtonDamage = set;
    }

    public void SetCanTakeNumberDamage(bool set) {
        canTakeNumberDamage = set;
    }
}

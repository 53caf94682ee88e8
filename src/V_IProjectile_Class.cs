/*
 * Describes a projectile for deflection checks. Its position is read live from a supplied
 * function, its team and deflectability are fixed at construction, and Deflect simply invokes the
 * supplied callback.
 */
using System;
using UnityEngine;

public class V_IProjectile_Class : V_IProjectile {

    Func<Vector3> GetPositionFunc;
    Team team;
    bool canBeDeflected;
    Action OnDeflect;

    public V_IProjectile_Class(Func<Vector3> GetPositionFunc, Team team, bool canBeDeflected, Action OnDeflect) {
        this.GetPositionFunc = GetPositionFunc;
        this.team = team;
        this.canBeDeflected = canBeDeflected;
        this.OnDeflect = OnDeflect;
    }

    public Vector3 GetPosition() {
        return GetPositionFunc();
    }

    public Team GetTeam() {
        return team;
    }


    public bool CanBeDeflected() {
        return canBeDeflected;
    }

    public void Deflect() {
        OnDeflect();
    }
}

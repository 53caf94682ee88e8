/*
 * A projectile with a position and a team that may be deflected.
 */
using UnityEngine;

public interface V_IProjectile {
    Vector3 GetPosition();

    Team GetTeam();

    bool CanBeDeflected();

    void Deflect();

}

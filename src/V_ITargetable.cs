/*
 * A targetable object with a position, size and team that adds and removes attacking V_Object
 * instances.
 */
using UnityEngine;

public interface V_ITargetable {
    Vector3 GetPosition();

    Vector3 GetSize();

    Team GetTeam();

    bool IsTeam(Team testTeam);

    bool CanBeTargeted();

    void SetCanBeTargeted(bool set);

    void AddAttacker(V_Object attacker);

    void RemoveAttacker(V_Object attacker);
}

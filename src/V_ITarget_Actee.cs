/*
 * A target that screens actors through CanBeTargeted and toggles targetability and button or
 * number damage.
 */
using UnityEngine;

public interface V_ITarget_Actee {
    Vector3 GetPosition();

    bool IsTeam(Team testTeam);

    bool CanBeTargeted(V_ITarget_Actor targetActor);

    void SetCanBeTargeted(bool set);

    void SetCanTakeButtonDamage(bool set);

    void SetCanTakeNumberDamage(bool set);

}

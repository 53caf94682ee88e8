/*
 * Lets code query a building's world position and owning team.
 */
using UnityEngine;

public interface V_IBuilding {
    Vector3 GetPosition();
    Team GetTeam();
}

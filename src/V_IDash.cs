/*
 * Dashes along a direction; CanDash takes identical arguments for testing first.
 */
using UnityEngine;

public interface V_IDash {

    void Dash(Vector3 dir, float distance);
    bool CanDash(Vector3 dir, float distance);
}

/*
 * Moves an object at once through a supplied position setter. Teleport writes the given position
 * as it is, with no collision or distance check. The raycast helpers test for path blockers along
 * a direction from the current position.
 */
using System;
using UnityEngine;

public class V_ITeleport_Class : V_ITeleport {

    Action<Vector3> SetPosition;
    Func<Vector3> GetPosition;

    public V_ITeleport_Class(Action<Vector3> SetPosition, Func<Vector3> GetPosition) {
        this.SetPosition = SetPosition;
        this.GetPosition = GetPosition;
    }

    public void Teleport(Vector3 position) {
        SetPosition(position);
    }

    RaycastHit2D TestRaycast(Vector3 dir, float distance) {
        return TestRaycast(GetPosition(), dir, distance);
    }

    RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance) {
        RaycastHit2D raycastHit2D;
        raycastHit2D = Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskPathBlockers);
        return raycastHit2D;
    }
}

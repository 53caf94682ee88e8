/*
 * Moves an object in a direction by a distance and stops short at the first path-blocking
 * collider, using delegates to read and write the owner's position. Dash and CanDash share one
 * raycast from the current position against GameHandler.layerMaskPathBlockers.
 */
using UnityEngine;

/// <summary>
/// Dash
/// </summary>
public class V_IDash_Class : V_IDash {

    // Actions and Functions
    private System.Action<Vector3> SetPosition;
    private System.Func<Vector3> GetPosition;

    public V_IDash_Class(System.Action<Vector3> SetPosition, System.Func<Vector3> GetPosition) {
        this.SetPosition = SetPosition;
        this.GetPosition = GetPosition;
    }

    public void Dash(Vector3 dir, float distance) {
        dir.z = 0;
        // Dropping z before normalizing keeps the step in the XY plane, with a length equal to
        // distance.
        dir = dir.normalized;
        RaycastHit2D raycastHit2D = TestRaycast(dir, distance);

        if (raycastHit2D.collider != null) {
            // Hit collider
            distance = raycastHit2D.distance;
        }

        // Example: a distance of 5 with a wall hit at 2 moves the object 2 units, up to the hit
        // point.
        SetPosition(GetPosition() + dir * distance);
    }

    public bool CanDash(Vector3 dir, float distance) {
        dir.z = 0;
        RaycastHit2D raycastHit2D = TestRaycast(dir, distance);
        bool result = raycastHit2D.collider == null;

        return result;
    }

    private RaycastHit2D TestRaycast(Vector3 dir, float distance) {
        return TestRaycast(GetPosition(), dir, distance);
    }

    private RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance) {
        return Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskPathBlockers);
    }
}

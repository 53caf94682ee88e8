/*
 * Throws a rock in a straight line from a start point to a fixed target at 500 units per second.
 * In flight it spins at 1440 degrees per second and shrinks from scale 3 toward 0.7 over the
 * expected flight time. When the rock comes within 10 units of the target, or has passed it, it
 * reports the target position, spawns debris, shakes the camera, plays a hit sound and destroys
 * itself.
 */
using UnityEngine;

public class V_ObjectLogic_ObjectTrebuchetRock : V_IObjectActiveLogic {

    private const float HIT_TARGET_DISTANCE = 10f;

    public delegate void DelOnHitTargetPosition(V_Object rockObject, Vector3 targetPosition);

    private V_Object parentObject;
    private V_Object arrowFiredFromObject;
    private V_IObjectTransform objectTransform;
    private Vector3 position;
    private Vector3 targetPosition;
    private Vector3 dir;
    private float speed;
    private float eulerAngle;

    private const float startSize = 3f;
    private const float endSize = 0.7f;
    private Vector3 scale;
    private float sizeChanger;

    private DelOnHitTargetPosition OnHitTargetPosition;
    private System.Action DestroySelf;

    public V_ObjectLogic_ObjectTrebuchetRock(V_IObjectTransform objectTransform, V_Object parentObject, Vector3 position, Vector3 targetPosition, DelOnHitTargetPosition OnHitTargetPosition, System.Action DestroySelf) {
        this.objectTransform = objectTransform;
        this.parentObject = parentObject;
        this.position = position;
        this.targetPosition = targetPosition;
        this.OnHitTargetPosition = OnHitTargetPosition;
        this.DestroySelf = DestroySelf;

        objectTransform.SetPosition(position);
        dir = (targetPosition - position).normalized;
        eulerAngle = Mathf.Atan2(dir.y, dir.x) * 57.2957795f;
        objectTransform.SetEulerZ(eulerAngle);
        speed = 500f;

        scale = new Vector3(startSize, startSize);
        objectTransform.SetScale(scale);

        // Change scale from startSize to endSize in time take to travel to target
        sizeChanger = (endSize - startSize) / (Vector3.Distance(position, targetPosition) / speed);
    }

    public Vector3 GetPosition() {
        return position;
    }

    public void Update(float deltaTime) {
        // 1440 degrees per second is four full turns.
        eulerAngle += 1440f * deltaTime;
        objectTransform.SetEulerZ(eulerAngle);

        position += dir * speed * deltaTime;
        objectTransform.SetPosition(position);

        // Only x and y shrink; z keeps the value set in the constructor.
        scale.x += sizeChanger * deltaTime;
        scale.y += sizeChanger * deltaTime;
        objectTransform.SetScale(scale);

        // Tested every frame; a rock that has moved past the target in one long frame also
        // triggers.
        if (Vector3.Distance(GetPosition(), targetPosition) < HIT_TARGET_DISTANCE || Vector3.Dot(targetPosition - GetPosition(), dir) <= 0f) {
            // The callback gets the planned target position, not the rock's actual position.
            OnHitTargetPosition(parentObject, targetPosition);
            Emiter_DebrisFlying.Spawn(GetPosition(), dir);
            V_ObjectLogic_Camera_Fov.ShakeCamera(2f);
            Sound_Manager.PlaySound(Sound_Manager.Sound.CrateHit, GetPosition());
            DestroySelf();
        }
    }

    // V_IObjectActiveLogic
    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    // V_IObjectActiveLogic
    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

}

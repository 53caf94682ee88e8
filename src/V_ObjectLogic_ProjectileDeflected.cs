/*
 * Animates a projectile after it has been deflected. It drifts along its new direction at a third
 * of the original speed, spins fast on z, shrinks, and calls DestroySelf after 2 seconds. It
 * updates the same way whether active or inactive.
 */
using UnityEngine;

public class V_ObjectLogic_ProjectileDeflected : V_IObjectActiveLogic {

    private V_IObjectTransform objectTransform;
    private Vector3 position;
    private Vector3 moveDir;
    private float moveSpeed;
    private Vector3 eulerAngles;
    private float eulerAngleIncreaseAmount;
    private Vector3 scale;
    private Vector3 scaleIncreaseAmount;
    private float destroySelfTimer;
    private System.Action DestroySelf;

    public V_ObjectLogic_ProjectileDeflected(V_IObjectTransform objectTransform, Vector3 position, Vector3 moveDir, float speed, System.Action DestroySelf) {
        this.objectTransform = objectTransform;
        this.position = position;
        this.DestroySelf = DestroySelf;

        this.moveDir = moveDir;
        // A speed of 60 gives 20, which is raised to the 30 minimum.
        moveSpeed = speed / 3f;
        if (moveSpeed < 30f) moveSpeed = 30f;
        // The starting Euler vector is moveDir turned by a random 90 or -90 degrees; Update then
        // changes only its z.
        eulerAngles = CodeMonkey.Utils.UtilsClass.ApplyRotationToVector(moveDir, UnityEngine.Random.Range(0, 2) == 0 ? 90 : -90);
        // 1800 degrees per second, five turns.
        eulerAngleIncreaseAmount = 180f * 10f;
        scale = objectTransform.GetScale();
        // Shrinks by 0.5 per second, so a starting scale of 1 reaches 0 at the 2-second destroy
        // time.
        scaleIncreaseAmount = new Vector3(-.5f, -.5f);
        destroySelfTimer = 2f;
    }

    public void Update(float deltaTime) {
        position += moveDir * moveSpeed * deltaTime;
        eulerAngles.z += eulerAngleIncreaseAmount * deltaTime;
        scale += scaleIncreaseAmount * deltaTime;
        objectTransform.SetPosition(position);
        objectTransform.SetEuler(eulerAngles);
        objectTransform.SetScale(scale);

        destroySelfTimer -= deltaTime;
        if (destroySelfTimer <= 0f) {
            DestroySelf();
        }
    }

    // V_IObjectActiveLogic
    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    // V_IObjectActiveLogic
    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

}

/*
 * Moves a body in a straight line away from a given origin at 400 units per second while spinning
 * it, growing its scale up to a cap of 2 and spawning blood behind it, then calls the supplied
 * destroy action once a countdown runs out. Each Update can first pass the current position and
 * planned move to an optional callback, whose answer may reset the countdown, force destruction or
 * bounce the body. The move is then rebuilt from the possibly changed direction before it is
 * applied. The scale helper is dropped once the applied x reaches 2, so later updates skip it.
 */
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;
using static MyUtils;
using System;

public class V_ObjectLogic_Challenges_MinionFootball_Enemy_DeadBody : V_IObjectActiveLogic {

    /// <summary>
    /// Returning null leaves the body unchanged; a non-null result applies each field that is set.
    /// </summary>
    public delegate rModifyValues? DelTestModifyValues(Vector3 position, Vector3 moveVector);
    /// <summary>
    /// Update checks only whether destroySelf and reverseDirection are set, so a value of false
    /// acts the same as true.
    /// </summary>
    public struct rModifyValues {
        public float? timer;
        public bool? destroySelf;
        public bool? reverseDirection;
    }

    private Vector3 moveDir;
    private float moveDirSpeed;
    private float timer;
    private V_IObjectTransform objectTransform;
    private Action DestroyObject;
    private DelTestModifyValues TestModifyValues;

    private V_ObjectLogic_VectorIncreaser scaleIncreaser;
    private V_ObjectLogic_VectorIncreaser rotationIncreaser;
    private V_ObjectLogic_BloodSpawner bloodSpawner;


    public V_ObjectLogic_Challenges_MinionFootball_Enemy_DeadBody(Vector3 fromPos, DelTestModifyValues TestModifyValues, V_IObjectTransform objectTransform, Action DestroyObject) {
        this.TestModifyValues = TestModifyValues;
        this.objectTransform = objectTransform;
        this.DestroyObject = DestroyObject;

        Vector3 objToPos = objectTransform.GetPosition();
        // The direction points from fromPos to the body's current position, so the body flies away
        // from the origin.
        moveDir = (objToPos - fromPos).normalized;
        moveDirSpeed = 400f;

        timer = 2f;

        {
            Vector3 scaleIncreaseAmount = new Vector3(20f, 20f);
            // The clamp sets both x and y to 2 as soon as x goes above 2, so an overshoot such as
            // 2.3 is written as 2.
            scaleIncreaser = new V_ObjectLogic_VectorIncreaser(objectTransform.SetScale, objectTransform.GetScale, () => scaleIncreaseAmount, vec => {
                if (vec.x > 2f) {
                    vec.x = vec.y = 2f;
                }
                return vec;
            }, false);
            // Clearing the field is what stops the scale from changing, because Update tests it
            // for null.
            scaleIncreaser.OnAfterSetVector += (object sender, V_ObjectLogic_VectorIncreaser.OnAfterSetVectorEventArgs e) => {
                if (e.vector.x >= 2f) {
                    // Scale increase done
                    scaleIncreaser = null;
                }
            };
        }

        {
            float randomSpin = UnityEngine.Random.Range(6f, 10f);
            // Total spin of 6 to 10 turns on z; a roll of 8 gives 2880 degrees.
            Vector3 rotationIncreaseAmount = new Vector3(0, 0, 360f) * randomSpin;
            rotationIncreaser = new V_ObjectLogic_VectorIncreaser(objectTransform.SetEuler, objectTransform.GetEuler, () => rotationIncreaseAmount);
        }

        {
            // The direction lambda reads moveDir on each call, so blood follows the body after a
            // bounce.
            bloodSpawner = new V_ObjectLogic_BloodSpawner(
                () => 0.01f,
                () => 6,
                objectTransform.GetPosition,
                () => -moveDir
            );
            
        }
    }

    public void Update(float deltaTime) {
        bloodSpawner.Update(deltaTime);

        // At 400 units per second and a deltaTime of 0.02, the body moves 8 units this frame.
        Vector3 moveAmount = moveDir * moveDirSpeed * deltaTime;
        if (TestModifyValues != null) {
            var testValue = TestModifyValues(objectTransform.GetPosition(), moveAmount);
            if (testValue != null) {
                rModifyValues modifyValues = testValue.Value;
                if (modifyValues.timer != null) {
                    timer = modifyValues.timer.Value;
                }
                if (modifyValues.destroySelf != null) {
                    timer = 0f;
                }
                if (modifyValues.reverseDirection != null) {
                    moveDir *= -1f;
                    // Integer Random.Range excludes the upper bound, giving -40 to 39; the next
                    // two lines push -9..-1 to -10 and 0..9 to 10, so a roll of 3 turns the body
                    // by 10 degrees.
                    int randomAngle = UnityEngine.Random.Range(-40, 40);
                    if (randomAngle > -10 && randomAngle < 0) randomAngle = -10;
                    if (randomAngle < 10 && randomAngle >= 0) randomAngle = 10;
                    moveDir = UtilsClass.ApplyRotationToVector(moveDir, randomAngle);
                }
                // Recomputed so a bounce already changes this frame's move.
                moveAmount = moveDir * moveDirSpeed * deltaTime;
            }
        }

        objectTransform.SetPosition(objectTransform.GetPosition() + moveAmount);

        rotationIncreaser.Update(deltaTime);
        if (scaleIncreaser != null) {
            scaleIncreaser.Update(deltaTime);
        }

        // Checked after moving, so a forced destroy still applies the last move before
        // DestroyObject runs.
        timer -= deltaTime;
        if (timer <= 0f) {
            DestroyObject();
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    /// <summary>
    /// No body: the corpse stays frozen while another logic is in control.
    /// </summary>
    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }
}

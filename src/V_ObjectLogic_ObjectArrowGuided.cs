/*
 * Flies an arrow that steers toward a given target object and flies straight once that target is
 * destroyed. The constructor subscribes to the target's OnDestroySelf, and the handler clears the
 * reference, which is what Update tests before steering. Each frame the arrow turns, moves and
 * looks for hits. A candidate must be on a target team, targetable by this arrow's actor and not
 * dead. Within 5 units, the object's deflector may turn the arrow back into a new deflected arrow;
 * otherwise the hit callback decides whether it is used up. The lifetime countdown also ends it
 * through DestroySelf.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey;
using V_MapTileSystem;
using CodeMonkey.Utils;

public class V_ObjectLogic_ObjectArrowGuided : V_IObjectActiveLogic, V_IProjectile {

    /// <summary>
    /// Hit radius; the starting offset in the constructor is 10 units rather than this value.
    /// </summary>
    private const float HIT_TARGET_DISTANCE = 5f;

    public delegate bool DelOnHitTarget(V_Object arrowObject, V_Object arrowFiredFromObject, V_Object hitObject);

    private V_Object objectParent;
    private V_Object arrowFiredFromObject;
    private V_IObjectTransform objectTransform;
    private Vector3 position;
    private V_Object objectTarget;
    private Vector3 dir;
    private float guidedToTargetAmount;
    private float speed;
    private Team team;
    private Team.Combined targetTeamCombined;
    private V_ITarget_Actor targetActor;
    private float aliveTime;
    private DelOnHitTarget OnHitTarget;
    private System.Action DestroySelf;

    public V_ObjectLogic_ObjectArrowGuided(V_IObjectTransform objectTransform, V_Object objectParent, V_Object arrowFiredFromObject, Vector3 position, Vector3 dir, V_Object objectTarget, float guidedToTargetAmount, float speed, Team team, Team.Combined targetTeamCombined, V_ITarget_Actor targetActor, DelOnHitTarget OnHitTarget, System.Action DestroySelf, float aliveTime = 10f) {
        this.objectTransform = objectTransform;
        this.objectParent = objectParent;
        this.arrowFiredFromObject = arrowFiredFromObject;
        this.objectTarget = objectTarget;
        this.dir = dir;
        this.guidedToTargetAmount = guidedToTargetAmount;
        this.speed = speed;
        this.team = team;
        this.targetTeamCombined = targetTeamCombined;
        this.targetActor = targetActor;
        this.OnHitTarget = OnHitTarget;
        this.DestroySelf = DestroySelf;
        this.aliveTime = aliveTime;
        // The stored position starts 10 units ahead along dir, while the next line places the
        // transform at the unshifted parameter until the first Update.
        this.position = position + dir * 10f;
        objectTransform.SetPosition(position);
        float angle = Mathf.Atan2(dir.y, dir.x) * 57.2957795f;
        objectTransform.SetEulerZ(angle);
        // objectTarget must be non-null here, since the subscription is made right away.
        objectTarget.OnDestroySelf += ObjectTargetOnDestroySelf;
    }

    private void ObjectTargetOnDestroySelf(object sender, System.EventArgs e) {
        // With the reference cleared, Update stops steering and keeps the last direction.
        objectTarget = null;
    }

    private List<V_Object> GetTargetList() {
        // The 30-unit search is a coarse pass; Update applies the 5-unit hit distance.
        List<V_Object> vObjectList = V_Object.GetList(position, 30f);
        vObjectList = V_Object.FilterObjectList(vObjectList, (V_Object vObject) => {
            bool teamMatch = targetTeamCombined.ContainsTeam(vObject.GetTeam());
            V_ITarget_Actee targetActee = vObject.GetLogic<V_ITarget_Actee>();
            V_HealthSystem healthSystem = vObject.GetLogic<V_HealthSystem>();
            return teamMatch
                && targetActee != null && targetActee.CanBeTargeted(targetActor)
                && healthSystem != null && !healthSystem.IsDead();
        });
        return vObjectList;
    }

    // V_IProjectile
    public Vector3 GetPosition() {
        return position;
    }

    // V_IProjectile
    public Team GetTeam() {
        return team;
    }

    // V_IProjectile
    public bool CanBeDeflected() {
        return true;
    }

    // V_IProjectile
    public void Deflect() {
        // Truncating the float range to an int gives a new arrow 135 to 225 degrees from dir at
        // the same speed, and this arrow is removed.
        V_Object.CreateArrowDeflected(position, UtilsClass.ApplyRotationToVector(dir, 180 + (int)UnityEngine.Random.Range(-45f, 45f)).normalized, speed);
        DestroySelf();
    }


    // V_IProjectile
    public Vector3 GetDir() {
        // Unit length after any steering step; before that it is whatever the constructor
        // received.
        return dir;
    }

    public void Update(float deltaTime) {
        if (objectTarget != null) {
            // Guide to target
            Vector3 targetDir = (objectTarget.GetPosition() - position).normalized;
            // Turns dir a fraction deltaTime * guidedToTargetAmount of the way to targetDir: from
            // (1,0) toward (0,1) with amount 5 and deltaTime 0.02, dir becomes (0.9,0.1), about a
            // 6.3 degree turn after normalizing.
            Vector3 dirChange = targetDir - dir;
            dir = dir + dirChange * deltaTime * guidedToTargetAmount;
            dir.Normalize();
            // The sprite is turned only while steering, because without a target dir no longer
            // changes.
            float angle = Mathf.Atan2(dir.y, dir.x) * 57.2957795f;
            objectTransform.SetEulerZ(angle);
        }
        // The arrow moves after steering so this frame already uses the new direction.
        position += dir * speed * deltaTime;
        objectTransform.SetPosition(position);

        List<V_Object> hitObjectList = GetTargetList();
        foreach (V_Object hitObject in hitObjectList) {
            if (Vector3.Distance(position, hitObject.GetPosition()) < HIT_TARGET_DISTANCE) {
                V_IProjectileDeflector hitProjectileDeflector = hitObject.GetLogic<V_IProjectileDeflector>();
                // A deflector is asked only for objects in range, since each true answer may use
                // up one of its charges.
                if (hitProjectileDeflector != null && hitProjectileDeflector.ShouldDeflect(this)) {
                    // Will deflect
                    Deflect();
                    break;
                } else {
                    // A false result leaves the arrow flying and lets later objects in the list be
                    // tested.
                    if (OnHitTarget(objectParent, arrowFiredFromObject, hitObject)) {
                        DestroySelf();
                        break;
                    }
                }
            }
        }

        // Lifetime in seconds, 10 by default.
        aliveTime -= deltaTime;
        if (aliveTime <= 0f) {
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

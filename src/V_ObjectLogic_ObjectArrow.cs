/*
 * Flies an arrow in a straight line and, on each frame, looks for objects that could be hit. A
 * candidate must be on a target team, be targetable by this arrow's actor, and have a health
 * system that is not dead. When such an object is within 5 units, its deflector, if it has one and
 * agrees, turns the arrow back into a new deflected arrow. Otherwise the hit callback decides
 * whether the arrow is used up. Lifetime runs down every frame and ends with DestroySelf.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey;
using V_MapTileSystem;
using CodeMonkey.Utils;

public class V_ObjectLogic_ObjectArrow : V_IObjectActiveLogic, V_IProjectile {

    /// <summary>
    /// Hit radius, also used as the forward offset of the starting logical position.
    /// </summary>
    private const float HIT_TARGET_DISTANCE = 5f;

    public delegate bool DelOnHitTarget(V_Object arrowObject, V_Object arrowFiredFromObject, V_Object hitObject);

    private V_Object objectParent;
    private V_Object arrowFiredFromObject;
    private V_IObjectTransform objectTransform;
    private Vector3 position;
    private Vector3 dir;
    private float speed;
    private Team team;
    private Team.Combined targetTeamCombined;
    private V_ITarget_Actor targetActor;
    private float aliveTime;
    private DelOnHitTarget OnHitTarget;
    private System.Action DestroySelf;

    public V_ObjectLogic_ObjectArrow(V_IObjectTransform objectTransform, V_Object objectParent, V_Object arrowFiredFromObject, Vector3 position, Vector3 dir, float speed, Team team, Team.Combined targetTeamCombined, V_ITarget_Actor targetActor, DelOnHitTarget OnHitTarget, System.Action DestroySelf, float aliveTime=10f) {
        this.objectTransform = objectTransform;
        this.objectParent = objectParent;
        this.arrowFiredFromObject = arrowFiredFromObject;
        this.dir = dir;
        this.speed = speed;
        this.team = team;
        this.targetTeamCombined = targetTeamCombined;
        this.targetActor = targetActor;
        this.OnHitTarget = OnHitTarget;
        this.DestroySelf = DestroySelf;
        this.aliveTime = aliveTime;
        // The stored position starts 5 units ahead along dir, while the next line still places the
        // transform at the unshifted parameter; the first Update moves the transform onto the
        // stored path.
        this.position = position + dir * HIT_TARGET_DISTANCE;
        objectTransform.SetPosition(position);
        // 57.2957795 converts radians to degrees, so a dir of (0, 1) points the sprite at 90
        // degrees.
        float angle = Mathf.Atan2(dir.y, dir.x) * 57.2957795f;
        objectTransform.SetEulerZ(angle);
    }

    private List<V_Object> GetTargetList() {
        // The 30-unit search is a coarse pass; Update then applies the 5-unit hit distance.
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
        // The float range is truncated to an int, so the new arrow leaves at 135 to 225 degrees
        // from dir, at the same speed; this arrow is then removed.
        V_Object.CreateArrowDeflected(position, UtilsClass.ApplyRotationToVector(dir, 180 + (int)UnityEngine.Random.Range(-45f, 45f)).normalized, speed);
        DestroySelf();
    }

    public void Update(float deltaTime) {
        // The arrow moves before hits are tested, so distances use the new position.
        position += dir * speed * deltaTime;
        objectTransform.SetPosition(position);

        List<V_Object> hitObjectList = GetTargetList();
        foreach (V_Object hitObject in hitObjectList) {
            if (Vector3.Distance(position, hitObject.GetPosition()) < HIT_TARGET_DISTANCE) {
                V_IProjectileDeflector hitProjectileDeflector = hitObject.GetLogic<V_IProjectileDeflector>();
                // ShouldDeflect is only asked for objects already in range, since a deflector may
                // use up a charge on each true answer.
                if (hitProjectileDeflector != null && hitProjectileDeflector.ShouldDeflect(this)) {
                    // Will deflect
                    Deflect();
                    break;
                } else {
                    // When the callback returns false, the arrow keeps flying and later objects in
                    // the list are still tested.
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
        // Active and direct updates behave the same; while inactive the arrow neither moves nor
        // ages.
        Update(deltaTime);
    }

    // V_IObjectActiveLogic
    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

}

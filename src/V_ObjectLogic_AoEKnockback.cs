/*
 * Knocks back every valid enemy around a position each time a cooldown elapses. The constructor
 * picks the enemy quadrant bucket once from objectTeam. On each tick, a query collects living
 * objects within targetRange that have knockback logic, and each is pushed away from the source
 * position by knockbackDistance. The position comes from a Func, so the source can move between
 * ticks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class V_ObjectLogic_AoEKnockback : V_IObjectActiveLogic {

    private V_Object parentObject;
    private V_IKnockback_Actor knocbackActor;
    private V_ICooldown cooldown;
    private Func<Vector3> GetPosition;
    private Team objectTeam;
    private float targetRange;
    private float knockbackDistance;
    private QuadrantSystem.Single.Type targetQuadrantType;

    public V_ObjectLogic_AoEKnockback(V_Object parentObject, V_IKnockback_Actor knocbackActor, V_ICooldown cooldown, Func<Vector3> GetPosition, Team objectTeam, float targetRange, float knockbackDistance) {
        this.parentObject = parentObject;
        this.knocbackActor = knocbackActor;
        this.cooldown = cooldown;
        this.GetPosition = GetPosition;
        this.objectTeam = objectTeam;
        this.targetRange = targetRange;
        this.knockbackDistance = knockbackDistance;
        // Team_Good wins when the enemy set contains both Evil and Good, because it is checked
        // last.
        targetQuadrantType = QuadrantSystem.Single.Type.Object;
        if (Team.GetEnemyTeamCombined(objectTeam).ContainsTeam(Team.GetEvil())) {
            targetQuadrantType = QuadrantSystem.Single.Type.Team_Evil;
        }
        if (Team.GetEnemyTeamCombined(objectTeam).ContainsTeam(Team.GetGood())) {
            targetQuadrantType = QuadrantSystem.Single.Type.Team_Good;
        }
    }

    private List<V_Object> GetTargetList() {
        Vector3 myPosition = GetPosition();
        // Limit passed to V_Object.GetList for each pulse.
        int maxTestTargetAmount = 10;
        List<V_Object> targetList = V_Object.GetList(myPosition, targetRange, targetQuadrantType, delegate (V_Object vObject) {
            if (Vector3.Distance(myPosition, vObject.GetPosition()) > targetRange) {
                return false;
            }
            V_IKnockback_Actee knockbackActee = vObject.GetLogic<V_IKnockback_Actee>();
            V_HealthSystem targetHealthSystem = vObject.GetLogic<V_HealthSystem>();
            // No CanBeTargeted check is made here; any object with knockback logic and a live
            // health system qualifies.
            return knockbackActee != null && targetHealthSystem != null && !targetHealthSystem.IsDead(); ;
        }, maxTestTargetAmount);
        return targetList;
    }

    public void Update(float deltaTime) {
        if (cooldown.TryUpdateAutoReset(deltaTime)) {
            List<V_Object> targetList = GetTargetList();
            foreach (V_Object target in targetList) {
                // GetPosition is read again for each target, and the filter has already made sure
                // the knockback logic exists.
                target.GetLogic<V_IKnockback_Actee>().Knockback(GetPosition(), knockbackDistance);
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }
}

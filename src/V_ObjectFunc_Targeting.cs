/*
 * Finds living, targetable objects within a fixed range of a parent object. It searches the
 * quadrant bucket of the enemy team and keeps a candidate only if it is within exact distance, has
 * a V_ITarget_Actee that accepts the actor, and has a health system that is not dead. The instance
 * methods all run one private query and differ only in the candidate limit and in what they take
 * from the result: the nearest, the first, or the whole list. The static wrappers build a new
 * instance on every call, while the condition factories capture one instance and rerun the query
 * each time the condition is tested. The raycast helpers test 2D obstacles between points and are
 * separate from targeting.
 */
using CodeMonkey;
using System;
using System.Collections.Generic;
using UnityEngine;

/* 
 * Get all targets/the first/the closest around the current object.
 */ 
public class V_ObjectFunc_Targeting {

    private V_Object parentObject;
    private V_ITarget_Actor targetActor;
    /// <summary>
    /// Quadrant bucket to search; the constructor sets it once and nothing changes it afterward.
    /// </summary>
    private QuadrantSystem.Single.Type targetQuadrantType;
    private float targetRange;

    public V_ObjectFunc_Targeting(V_Object parentObject, Team unitTeam, V_ITarget_Actor targetActor, float targetRange) {
        this.parentObject = parentObject;
        this.targetActor = targetActor;
        this.targetRange = targetRange;
        // Starts as Object and is then overridden by the enemy teams. The checks run in order, so
        // if the enemy set holds both Evil and Good, Team_Good wins. For example, a Good unit
        // whose enemies contain only Evil searches Team_Evil.
        targetQuadrantType = QuadrantSystem.Single.Type.Object;
        Team.Combined enemyListCombined = Team.GetEnemyTeamCombined(unitTeam);
        if (enemyListCombined.ContainsTeam(Team.GetEvil())) {
            targetQuadrantType = QuadrantSystem.Single.Type.Team_Evil;
        }
        if (enemyListCombined.ContainsTeam(Team.GetGood())) {
            targetQuadrantType = QuadrantSystem.Single.Type.Team_Good;
        }
    }

    /// <summary>
    /// Makes the same quadrant choice as the other constructor, but takes the set of teams to
    /// target directly instead of deriving the enemies of one team.
    /// </summary>
    public V_ObjectFunc_Targeting(V_Object parentObject, Team.Combined teamCombined, V_ITarget_Actor targetActor, float targetRange) {
        this.parentObject = parentObject;
        this.targetActor = targetActor;
        this.targetRange = targetRange;
        targetQuadrantType = QuadrantSystem.Single.Type.Object;
        if (teamCombined.ContainsTeam(Team.GetEvil())) {
            targetQuadrantType = QuadrantSystem.Single.Type.Team_Evil;
        }
        if (teamCombined.ContainsTeam(Team.GetGood())) {
            targetQuadrantType = QuadrantSystem.Single.Type.Team_Good;
        }
    }

    /// <summary>
    /// Runs one V_Object.GetList query around the parent's position at the time of the call, with
    /// maxTestTargetAmount as the limit; the delegate decides which candidates count.
    /// </summary>
    private List<V_Object> GetTargetList(int maxTestTargetAmount) {
        Vector3 myPosition = parentObject.GetPosition();
        List<V_Object> targetList = V_Object.GetList(myPosition, targetRange, targetQuadrantType, delegate (V_Object vObject) {
                // Rechecks the true distance, so any candidate the spatial lookup returns beyond
                // targetRange is rejected.
                if (Vector3.Distance(myPosition, vObject.GetPosition()) > targetRange) {
                    return false;
                }
                V_ITarget_Actee targetActee = vObject.GetLogic<V_ITarget_Actee>();
                V_HealthSystem targetHealthSystem = vObject.GetLogic<V_HealthSystem>();
                // Short-circuit evaluation puts each null check before the call that depends on
                // it, so an object missing either logic is skipped instead of throwing.
                return targetActee != null && targetActee.CanBeTargeted(targetActor) && targetHealthSystem != null && !targetHealthSystem.IsDead();
            }, maxTestTargetAmount);
        return targetList;
    }

    /// <summary>
    /// Queries with a limit of 20 and returns the nearest of the returned candidates, or null when
    /// none qualify.
    /// </summary>
    public V_Object GetClosestTarget() {
        int maxTestTargetAmount = 20;
        List<V_Object> targetList = GetTargetList(maxTestTargetAmount);
        if (targetList.Count == 0) {
            return null;
        }
        // Get closest target
        V_Object closestTarget = targetList[0];
        for (int i = 1; i < targetList.Count; i++) {
            // Strict less-than keeps the earlier entry on ties; both distances are recomputed from
            // the parent's position on each pass.
            if (Vector3.Distance(parentObject.GetPosition(), targetList[i].GetPosition()) < Vector3.Distance(parentObject.GetPosition(), closestTarget.GetPosition())) {
                closestTarget = targetList[i];
            }
        }
        return closestTarget;
    }

    public V_Object GetFirstTarget() {
        // A limit of one means the result is whichever valid object the query yields first, which
        // is not necessarily the nearest.
        int maxTestTargetAmount = 1;
        List<V_Object> targetList = GetTargetList(maxTestTargetAmount);
        if (targetList.Count == 0) {
            return null;
        }
        return targetList[0];
    }
    
    public List<V_Object> GetAllTargets() {
        int maxTestTargetAmount = 20;
        return GetAllTargets(maxTestTargetAmount);
    }

    public List<V_Object> GetAllTargets(int maxTestTargetAmount) {
        return GetTargetList(maxTestTargetAmount);
    }

    public bool HasTarget() {
        // Runs the full one-candidate query on every call; nothing is cached.
        return GetFirstTarget() != null;
    }

    /*
     * Static Methods below
     * For easy access within action-event-chains
     */

    public static V_Object GetClosestTarget(V_Object parentObject, Team unitTeam, V_ITarget_Actor targetActor, float targetRange) {
        // Each static call constructs a new instance, so the quadrant type is recomputed every
        // time.
        V_ObjectFunc_Targeting functionTargeting = new V_ObjectFunc_Targeting(parentObject, unitTeam, targetActor, targetRange);
        return functionTargeting.GetClosestTarget();
    }
    
    public static V_Object GetFirstTarget(V_Object parentObject, Team unitTeam, V_ITarget_Actor targetActor, float targetRange) {
        V_ObjectFunc_Targeting functionTargeting = new V_ObjectFunc_Targeting(parentObject, unitTeam, targetActor, targetRange);
        return functionTargeting.GetFirstTarget();
    }

    public static List<V_Object> GetAllTargets(V_Object parentObject, Team unitTeam, V_ITarget_Actor targetActor, float targetRange) {
        V_ObjectFunc_Targeting functionTargeting = new V_ObjectFunc_Targeting(parentObject, unitTeam, targetActor, targetRange);
        return functionTargeting.GetAllTargets();
    }

    public static List<V_Object> GetAllTargets(V_Object parentObject, Team unitTeam, V_ITarget_Actor targetActor, float targetRange, int maxTestTargetAmount) {
        V_ObjectFunc_Targeting functionTargeting = new V_ObjectFunc_Targeting(parentObject, unitTeam, targetActor, targetRange);
        return functionTargeting.GetAllTargets(maxTestTargetAmount);
    }

    public static List<V_Object> GetAllTargets(V_Object parentObject, Team.Combined teamCombined, V_ITarget_Actor targetActor, float targetRange, int maxTestTargetAmount) {
        V_ObjectFunc_Targeting functionTargeting = new V_ObjectFunc_Targeting(parentObject, teamCombined, targetActor, targetRange);
        return functionTargeting.GetAllTargets(maxTestTargetAmount);
    }

    // Returns a true for HasTarget if there is at least any 1 target in range that this object can attack.
    public static V_Condition GetCondition_HasTarget(V_Object parentObject, Team unitTeam, V_ITarget_Actor targetActor, float targetRange) {
        // The instance is built once here. The returned condition reruns the query each time it is
        // tested, so it follows the parent's current position but keeps the range and teams given
        // now.
        V_ObjectFunc_Targeting functionTargeting = new V_ObjectFunc_Targeting(parentObject, unitTeam, targetActor, targetRange);
        return new V_Condition(delegate () {
            return functionTargeting.GetFirstTarget() != null;
        });
    }

    public static V_Condition GetCondition_HasTargetAmount(V_Object parentObject, Team unitTeam, V_ITarget_Actor targetActor, float targetRange, int targetAmount) {
        // Asks for at most targetAmount candidates and is true only when the returned list holds
        // at least that many; a targetAmount of 0 is always true.
        V_ObjectFunc_Targeting functionTargeting = new V_ObjectFunc_Targeting(parentObject, unitTeam, targetActor, targetRange);
        return new V_Condition(delegate () {
            return functionTargeting.GetAllTargets(targetAmount).Count >= targetAmount;
        });
    }

    public static float GetMaxValidDistance(Vector3 from, Vector3 dir, float maxDistance) {
        // Returns the distance to the first obstacle hit along dir, or maxDistance when nothing is
        // hit within that length.
        RaycastHit2D raycastHit = TestRaycast(from, dir, maxDistance);
        if (raycastHit.collider != null) {
            return raycastHit.distance;
        }
        return maxDistance;
    }

    public static bool HasClearLineOfSight(Vector3 from, Vector3 to) {
        // True only when the segment from from to to hits nothing on the obstacle layer.
        RaycastHit2D raycastHit = TestRaycast(from, to);
        if (raycastHit.collider != null) {
            return false;
        }
        return true;
    }

    public static RaycastHit2D TestRaycast(Vector3 from, Vector3 to) {
        // Turns the point pair into a direction and a length so the ray ends exactly at to. For
        // example, from (0,0) to (3,4) casts along (0.6,0.8) for 5 units.
        float distance = Vector3.Distance(from, to);
        Vector3 dir = (to - from).normalized;
        return TestRaycast(from, dir, distance);
    }

    public static RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance) {
        // Only colliders on GameHandler.layerMaskObstacles are tested; when nothing is hit, the
        // result's collider is null, which is what the callers check.
        RaycastHit2D raycastHit = Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskObstacles);
        return raycastHit;
    }

}

/*
 * Periodically picks the nearest object from a target list, skipping any in an ignore list, and
 * hands it to FoundTarget. Timing comes from a cooldown; a null cooldown is replaced by one that
 * is always over, so the search runs on every update. While the superlogic is inactive the
 * cooldown still ticks, but no search happens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class V_ObjectLogic_GetClosestTarget : V_IObjectActiveLogic {

    private static List<V_Object> EMPTY_OBJECT_LIST = new List<V_Object>();

    Func<Vector3> GetPosition;
    Func<List<V_Object>> GetTargetList;
    Func<List<V_Object>> GetIgnoreTargetList;
    Action<V_Object> FoundTarget;

    V_ICooldown cooldown;

    String debugString = "";

    public V_ObjectLogic_GetClosestTarget(V_ICooldown cooldown, Func<Vector3> GetPosition, Func<List<V_Object>> GetTargetList, Func<List<V_Object>> GetIgnoreTargetList, Action<V_Object> FoundTarget) {
        if (cooldown == null) {
            cooldown = V_ICooldown_AlwaysOver.GetInstance();
        }
        this.cooldown = cooldown;
        this.GetPosition = GetPosition;
        this.GetTargetList = GetTargetList;
        this.GetIgnoreTargetList = GetIgnoreTargetList;
        this.FoundTarget = FoundTarget;
    }

    public V_ICooldown GetCooldown() {
        return cooldown;
    }

    public void Update(float deltaTime) {
        cooldown.Update(deltaTime);
        if (!cooldown.IsCooldownOver()) return;

        // The cooldown is reset before scanning, so the next search waits a full cooldown even
        // when nothing is found.
        cooldown.ResetCooldown();

        V_Object closestTarget = null;
        float closestTargetDist = float.MaxValue;
        List<V_Object> targetList = GetTargetList();
        // A null ignore-list function means nothing is ignored.
        List<V_Object> ignoreTargetList = (GetIgnoreTargetList != null) ? GetIgnoreTargetList() : EMPTY_OBJECT_LIST;

        for (int i = 0; i < targetList.Count; i++) {
            if (ignoreTargetList.IndexOf(targetList[i]) != -1) {
                continue;
            }

            // This object's own position is read once per candidate, not once per search.
            float dist = Vector3.Distance(GetPosition(), targetList[i].GetPosition());
            if (closestTarget == null) {
                closestTarget = targetList[i];
                closestTargetDist = dist;
            }
            else {
                // Strict less-than keeps the earlier entry on a tie.
                if (dist < closestTargetDist) {
                    closestTarget = targetList[i];
                    closestTargetDist = dist;
                }
            }
        }

        // An empty or fully ignored list calls nothing.
        if (closestTarget != null) {
            FoundTarget(closestTarget);
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        this.Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        cooldown.Update(deltaTime);
    }

    public string DebugText() {
        return debugString;
    }
}

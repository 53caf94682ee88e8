/*
 * Shows counter markers over nearby enemies that can currently be countered, refreshing on a
 * cooldown instead of every frame. On each tick it hides every marker shown on the previous tick.
 * It then looks up objects within 50 units of its own position and keeps those on the enemy team
 * that can be countered and are within their max counter distance. For each one it shows the
 * V_ObjectTransform_Counterable and queues a hide for the next tick.
 */
using BattleLib;
using System;
using System.Collections.Generic;
using UnityEngine;

public class V_ObjectLogic_CounterableVisualHandler : V_IObjectActiveLogic {

    private V_ICooldown cooldown;
    private V_IHasWorldPosition hasWorldPosition;
    private Team.Combined enemyTeamCombined;

    /// <summary>
    /// This is a multicast delegate of hide actions for the markers shown last tick; it is invoked
    /// and cleared at the start of each tick.
    /// </summary>
    private Action hideTransformCounterable;

    public V_ObjectLogic_CounterableVisualHandler(V_IHasWorldPosition hasWorldPosition, Team.Combined enemyTeamCombined) {
        this.hasWorldPosition = hasWorldPosition;
        this.enemyTeamCombined = enemyTeamCombined;

        // Scans only run when this cooldown, built with .1f, reports through TryUpdateAutoReset.
        cooldown = new V_ICooldown_Class(.1f, true);
    }

    public void Update(float deltaTime) {
        if (cooldown.TryUpdateAutoReset(deltaTime)) {
            if (hideTransformCounterable != null) hideTransformCounterable();
            hideTransformCounterable = null;

            // 50 is only the search radius for GetList; each target's own max counter distance is
            // checked separately below.
            float radius = 50f;
            List<V_ICounter_Actee> nearbyCounterableLogicList = new List<V_ICounter_Actee>();
            List<V_Object> nearbyCharactersList = V_Object.GetList(hasWorldPosition.GetPosition(), radius);
            foreach (V_Object characterObjectNearby in nearbyCharactersList) {
                // Objects not on the enemy team are skipped before any logic lookup.
                if (!enemyTeamCombined.ContainsTeam(characterObjectNearby.GetTeam())) continue;

                V_ICounter_Actee counterableLogic = characterObjectNearby.GetLogic<V_ICounter_Actee>();
                if (counterableLogic != null && counterableLogic.CanBeCountered()) {
                    if (Vector3.Distance(hasWorldPosition.GetPosition(), characterObjectNearby.GetPosition()) < counterableLogic.GetMaxCounterDistance()) {
                        V_ObjectTransform_Counterable transformCounterable = counterableLogic.GetParentObject().GetLogic<V_ObjectTransform_Counterable>();
                        if (transformCounterable != null) {
                            transformCounterable.SetVisible(true);
                            // transformCounterable is declared inside the loop, so each lambda
                            // captures its own marker.
                            hideTransformCounterable += () => {
                                if (transformCounterable != null) transformCounterable.SetVisible(false);
                            };
                        }
                    }
                }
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

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Minion football: a ring of enemy minions that only a combo can beat stands around the player. A
/// combo entered right kicks every one in range away as a spinning dead body that bounces off the
/// map's edges; the counter counts the kicked minions and a wrong combo resets it.
/// </summary>
public class V_GameHandlerLogic_Challenge_Sabotage : V_GameHandlerLogic_Challenge_MaxCombo {

    private const float KICK_RANGE = 80f;

    private List<V_Object> enemyList = new List<V_Object>();

    public override void Start() {
        for (int i = 0; i < 6; i++) {
            V_Object enemy = V_Object.CreateBasicUnit(player.GetPosition() + Quaternion.Euler(0, 0, i * 60f) * new Vector3(60f, 0), Team.GetEvil(), 20f, 10, SpriteHolder.instance.m_EnemyMinionFootball, null, UnitInfo.Minion);
            V_HealthSystemButton_MinionFootball healthSystemButton = new V_HealthSystemButton_MinionFootball();
            enemy.AddRelatedObject(healthSystemButton);
            healthSystemButton.OnDeadByCombo += (object sender, V_IHealthSystemButton_Class.OnDeadByComboEventArgs e) => {
                Kick(enemy, e.attacker.GetPosition());
            };
            enemyList.Add(enemy);
        }
    }

    protected override void ComboComplete(V_ComboInfo combo) {
        V_TimeScaleManager.RemoveEffect(V_TimeScaleManager.Effect.Combo_Slowdown);
        if (combo == null) {
            comboCounter.ResetCounter();
            return;
        }
        foreach (V_Object enemy in enemyList.ToArray()) {
            if (Vector3.Distance(enemy.GetPosition(), player.GetPosition()) < KICK_RANGE) {
                enemy.GetLogic<V_HealthSystemButton_MinionFootball>().DamageCombo(player, combo);
            }
        }
    }

    /// <summary>
    /// The minion is replaced by a dead body flying away from the kicker.
    /// </summary>
    private void Kick(V_Object enemy, Vector3 fromPosition) {
        Vector3 position = enemy.GetPosition();
        enemyList.Remove(enemy);
        enemy.DestroySelf();
        comboCounter.AddCounter(1);

        Vector3 mapAreasMin = mapInfo.Find("MapAreas_Min").localPosition;
        Vector3 mapAreasMax = mapInfo.Find("MapAreas_Max").localPosition;
        V_Object deadBody = V_Object.CreateObjectPrefab(SpriteHolder.instance.t_pfV_Unit_Basic.gameObject, position);
        deadBody.AddActiveLogic(new V_ObjectLogic_Challenges_MinionFootball_Enemy_DeadBody(fromPosition, (Vector3 bodyPosition, Vector3 moveVector) => {
            Vector3 nextPosition = bodyPosition + moveVector;
            if (nextPosition.x < mapAreasMin.x || nextPosition.y < mapAreasMin.y || nextPosition.x > mapAreasMax.x || nextPosition.y > mapAreasMax.y) {
                return new V_ObjectLogic_Challenges_MinionFootball_Enemy_DeadBody.rModifyValues { reverseDirection = true };
            }
            return null;
        }, deadBody.GetLogic<V_IObjectTransform>(), deadBody.DestroySelf));
    }
}

/*
 * Tracks an integer health value between 0 and a maximum, and raises events on damage and heal.
 * Damage lowers health unless invulnerable and raises OnDamaged. It then either clamps health to
 * zero and raises OnDead, or raises OnDamagedStillAlive. Heal adds health but caps it at the
 * maximum, and SetHealthMax refills health to the new maximum.
 */
using UnityEngine;

using static V_IHealthSystemNumber_Class;

/// <summary>
/// Health System using numbers
/// </summary>
public class V_HealthSystemNumber : V_IObjectPassiveLogic, V_IHealthSystemNumber, V_IObjectLogic {

    private int health;
    private int healthMax;
    private bool invulnerable;

    public V_HealthSystemNumber(int healthMax) {
        this.healthMax = healthMax;
        health = healthMax;
    }

    public event System.EventHandler<OnDeadEventArgs> OnDead;
    public event System.EventHandler<OnDamagedEventArgs> OnDamaged;
    public event System.EventHandler<OnDamagedEventArgs> OnDamagedStillAlive;
    public event System.EventHandler<OnHealEventArgs> OnHeal;

    public bool IsDead() {
        return health <= 0;
    }

    public void Damage(V_Object attacker, int damageAmount) {
        // Read before subtracting, so OnDead can tell a fresh death from a hit on a unit already
        // at zero. OnDead is raised again on every later hit.
        bool wasAlreadyDead = IsDead();

        if (!invulnerable) {
            health -= damageAmount;
        }

        if (OnDamaged != null) OnDamaged(this, new OnDamagedEventArgs {
            attacker = attacker,
            damageAmount = damageAmount,
            invulnerable = invulnerable,
        });

        // Example: health 3 and damage 5 give -2, which is clamped to 0, then OnDead fires. A hit
        // of 0 on a dead unit also ends up here.
        if (health <= 0) {
            health = 0;
            if (OnDead != null) OnDead(this, new OnDeadEventArgs {
                attacker = attacker,
                damageAmount = damageAmount,
                wasAlreadyDead = wasAlreadyDead,
            });
        } else {
            if (OnDamagedStillAlive != null) OnDamagedStillAlive(this, new OnDamagedEventArgs {
                attacker = attacker,
                damageAmount = damageAmount,
                invulnerable = invulnerable,
            });
        }
    }

    public void Heal(V_IHeal_Actor healActor, int healAmount) {
        // Healing a dead unit lifts health above zero, so IsDead becomes false again. OnHeal
        // reports the amount asked for, not the amount left after capping.
        health += healAmount;
        if (health > healthMax) {
            health = healthMax;
        }
        if (OnHeal != null) OnHeal(this, new OnHealEventArgs {
            healActor = healActor,
            healAmount = healAmount
        });
    }

    public int GetHealth() {
        return health;
    }

    public int GetHealthMax() {
        return healthMax;
    }

    public void SetHealthMax(int healthMax) {
        this.healthMax = healthMax;
        health = healthMax;
    }

    public float GetHealthRatio() {
        // Example: health 25 of a maximum 100 gives 0.25.
        return (float)health / healthMax;
    }

    public void SetInvulnerable(bool invuln) {
        this.invulnerable = invuln;
    }
}

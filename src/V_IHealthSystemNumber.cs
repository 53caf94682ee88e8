/*
 * Integer health with a settable maximum, a ratio getter, an invulnerability switch, and events
 * for death, damage, damage while still alive, and healing. Damage names the attacking V_Object,
 * while Heal names a V_IHeal_Actor, which matches the heal signature in V_IHeal_Actee.
 */
using System;
using UnityEngine;

public interface V_IHealthSystemNumber {

    event EventHandler<V_IHealthSystemNumber_Class.OnDeadEventArgs> OnDead;
    event EventHandler<V_IHealthSystemNumber_Class.OnDamagedEventArgs> OnDamaged;
    event EventHandler<V_IHealthSystemNumber_Class.OnDamagedEventArgs> OnDamagedStillAlive;
    event EventHandler<V_IHealthSystemNumber_Class.OnHealEventArgs> OnHeal;

    bool IsDead();
    void Damage(V_Object attacker, int damageAmount);
    void Heal(V_IHeal_Actor healActor, int healAmount);
    int GetHealth();
    int GetHealthMax();
    void SetHealthMax(int healthMax);
    float GetHealthRatio();

    void SetInvulnerable(bool invuln);
}

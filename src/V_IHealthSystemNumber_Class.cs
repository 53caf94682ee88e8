/*
 * Static helpers attach body flash and knockback reactions to a numeric health system's
 * damaged-but-still-alive event. Nested classes carry the data for death, damage and healing
 * events. The damage and death arguments include the damage amount, plus an invulnerable flag or a
 * wasAlreadyDead flag.
 */
using System;
using UnityEngine;

public class V_IHealthSystemNumber_Class {

    public static void AddOnDamagedStillAlive_BodyFlashRed(V_IHealthSystemNumber ihealthSystemNumber, V_ObjectTransform_BodyFlash objectTransformBodyFlash) {
        ihealthSystemNumber.OnDamagedStillAlive += (object sender, V_IHealthSystemNumber_Class.OnDamagedEventArgs e) => {
            objectTransformBodyFlash.BodyFlashRed();
        };
    }

    public static void AddOnDamagedStillAlive_Knockback(V_IHealthSystemNumber ihealthSystemNumber, V_IKnockback_Actee iknockbackActee, float knockbackAmount) {
        ihealthSystemNumber.OnDamagedStillAlive += (object sender, V_IHealthSystemNumber_Class.OnDamagedEventArgs e) => {
            // The attacker's position is the knockback origin, so the target is pushed straight
            // away from it.
            V_IKnockback_Actor iKnockbackActor = e.attacker.GetLogic<V_IKnockback_Actor>();
            if (iKnockbackActor != null) iknockbackActee.Knockback(iKnockbackActor.GetPosition(), knockbackAmount);
        };
    }

    public class OnDeadEventArgs : EventArgs {
        public V_Object attacker;
        public int damageAmount;
        public bool wasAlreadyDead;
    }

    public class OnDamagedEventArgs : EventArgs {
        public V_Object attacker;
        public int damageAmount;
        public bool invulnerable;
    }

    public class OnHealEventArgs : EventArgs {
        public V_IHeal_Actor healActor;
        public int healAmount;
    }
}

/*
 * Provides static helpers that hook reactions onto a button-based health system's
 * damaged-but-still-alive event. It also defines the event argument types that system raises for
 * death, combo death, damage, wrong button hits, healing and health button list changes. Each
 * helper subscribes an anonymous lambda and keeps no reference to it, so the reaction cannot be
 * unsubscribed later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class V_IHealthSystemButton_Class {

    public static void AddOnDamagedStillAlive_BodyFlashRed(V_IHealthSystemButton ihealthSystemButton, V_ObjectTransform_BodyFlash objectTransformBodyFlash) {
        ihealthSystemButton.OnDamagedStillAlive += (object sender, V_IHealthSystemButton_Class.OnDamagedEventArgs e) => {
            objectTransformBodyFlash.BodyFlashRed();
        };
    }

    public static void AddOnDamagedStillAlive_Knockback(V_IHealthSystemButton ihealthSystemButton, V_IKnockback_Actee iknockbackActee, float knockbackAmount) {
        ihealthSystemButton.OnDamagedStillAlive += (object sender, V_IHealthSystemButton_Class.OnDamagedEventArgs e) => {
            // The target is knocked back from the attacker's position only when the attacker has a
            // knockback actor logic; otherwise the hit causes no knockback.
            V_IKnockback_Actor iKnockbackActor = e.attacker.GetLogic<V_IKnockback_Actor>();
            if (iKnockbackActor != null) iknockbackActee.Knockback(iKnockbackActor.GetPosition(), knockbackAmount);
        };
    }




    public class OnDeadEventArgs : EventArgs {
        public V_Object attacker;
        public Player.GamepadButton gamepadButton;
    }

    public class OnDeadByComboEventArgs : EventArgs {
        public V_Object attacker;
        public V_ComboInfo combo;
    }

    public class OnDamagedEventArgs : EventArgs {
        public V_Object attacker;
        public Player.GamepadButton gamepadButton;
    }
    
    public class OnHitWrongHealthButtonEventArgs : EventArgs {
        public V_Object attacker;
        public Player.GamepadButton gamepadButton;
    }

    public class OnHealEventArgs : EventArgs {
        public V_Object healer;
        public Player.GamepadButton gamepadButton;
    }

    public class OnSetHealthButtonListEventArgs : EventArgs {
        public List<Player.GamepadButton> healthButtonList;
    }
}

/*
 * Health is kept as a list of gamepad buttons rather than a number. Damage and Heal name the
 * acting V_Object and one button, and DamageCombo takes a whole V_ComboInfo. Events report death,
 * death by combo, damage, damage while still alive, hits with the wrong button, heals, list
 * replacement, and showing or hiding the button highlight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface V_IHealthSystemButton {

    event EventHandler<V_IHealthSystemButton_Class.OnDeadEventArgs> OnDead;
    event EventHandler<V_IHealthSystemButton_Class.OnDeadByComboEventArgs> OnDeadByCombo;
    event EventHandler<V_IHealthSystemButton_Class.OnDamagedEventArgs> OnDamaged;
    event EventHandler<V_IHealthSystemButton_Class.OnDamagedEventArgs> OnDamagedStillAlive;
    event EventHandler<V_IHealthSystemButton_Class.OnHitWrongHealthButtonEventArgs> OnHitWrongHealthButton;
    event EventHandler<V_IHealthSystemButton_Class.OnHealEventArgs> OnHeal;
    event EventHandler<V_IHealthSystemButton_Class.OnSetHealthButtonListEventArgs> OnSetHealthButtonList;
    event EventHandler OnShowHighlightHealthButtons;
    event EventHandler OnHideHighlightHealthButtons;

    bool IsDead();

    /// <summary>
    /// Returns a bool, unlike DamageCombo and Heal, so the caller gets a result for the button it
    /// pressed.
    /// </summary>
    bool Damage(V_Object attacker, Player.GamepadButton gamepadButton);
    
    void DamageCombo(V_Object attacker, V_ComboInfo combo);

    void Heal(V_Object healer, Player.GamepadButton gamepadButton);

    List<Player.GamepadButton> GetHealthButtonList();

    /// <summary>
    /// Replaces the whole button list; OnSetHealthButtonList carries this change.
    /// </summary>
    void SetHealthButtonList(List<Player.GamepadButton> healthButtonList);

    void SetInvulnerable(bool invuln);

    void ShowHighlightHealthButtons();

    void HideHighlightHealthButtons();
}

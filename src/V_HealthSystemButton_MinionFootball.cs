/*
 * A button-based health system that loses health only through a combo. Damage always returns
 * false, and Heal, SetHealthButtonList and SetInvulnerable do nothing. It starts with an empty
 * button list, so IsDead is true unless a caller fills the list it gets from GetHealthButtonList.
 * DamageCombo clears that list and raises OnDeadByCombo, and the two highlight methods only
 * forward their events.
 */
using System.Collections.Generic;
using UnityEngine;

using static Player;
using static V_IHealthSystemButton_Class;

/// <summary>
/// Health System using Button System
/// </summary>
public class V_HealthSystemButton_MinionFootball : V_IHealthSystemButton {

    private List<GamepadButton> healthButtonList;

    public V_HealthSystemButton_MinionFootball() {
        healthButtonList = new List<GamepadButton>();
    }

    public event System.EventHandler<OnDeadEventArgs> OnDead;
    public event System.EventHandler<OnDeadByComboEventArgs> OnDeadByCombo;
    public event System.EventHandler<OnDamagedEventArgs> OnDamaged;
    public event System.EventHandler<OnDamagedEventArgs> OnDamagedStillAlive;
    public event System.EventHandler<OnHitWrongHealthButtonEventArgs> OnHitWrongHealthButton;
    public event System.EventHandler<OnHealEventArgs> OnHeal;
    public event System.EventHandler<OnSetHealthButtonListEventArgs> OnSetHealthButtonList;
    public event System.EventHandler OnShowHighlightHealthButtons;
    public event System.EventHandler OnHideHighlightHealthButtons;

    public bool IsDead() {
        return healthButtonList.Count == 0;
    }

    public bool Damage(V_Object attacker, GamepadButton gamepadButton) {
        // Right and wrong buttons are both rejected, and no event is raised.
        return false;
    }

    public void Heal(V_Object healer, GamepadButton gamepadButton) {
         
    }

    public List<GamepadButton> GetHealthButtonList() {
        return healthButtonList;
    }

    /// <summary>
    /// There is no dead check and no invulnerability here, so OnDeadByCombo fires on every call,
    /// even when the list was already empty.
    /// </summary>
    public void DamageCombo(V_Object attacker, V_ComboInfo combo) {
        // Damaged by Combo
        while (healthButtonList.Count > 0) {
            healthButtonList.RemoveAt(0);
        }

        if (OnDeadByCombo != null) OnDeadByCombo(this, new OnDeadByComboEventArgs {
            attacker = attacker,
            combo = combo
        });
    }

    public void SetInvulnerable(bool invuln) { }

    public void ShowHighlightHealthButtons() {
        if (OnShowHighlightHealthButtons != null) OnShowHighlightHealthButtons(this, System.EventArgs.Empty);
    }

    public void HideHighlightHealthButtons() {
        if (OnHideHighlightHealthButtons != null) OnHideHighlightHealthButtons(this, System.EventArgs.Empty);
    }

    public void SetHealthButtonList(List<GamepadButton> healthButtonList) {
        
    }
}

/*
 * Combines an optional numeric health system and an optional button-sequence health system behind
 * one object. It subscribes to both on construction and when the button system is swapped, and
 * DestroySelf removes those subscriptions. Death from either source is republished as its own
 * OnDead with itself as sender. Button-based calls go straight to the button system and
 * amount-based calls to the numeric one, so each needs that member to be non-null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static V_IHealthSystemButton_Class;
using static V_IHealthSystemNumber_Class;
using static Player;

public class V_HealthSystem : V_IDestroySelf {

    /// <summary>
    /// Raised from the button system's OnDead and OnDeadByCombo and from the numeric system's
    /// OnDead; args are always empty.
    /// </summary>
    public event EventHandler OnDead;

    private V_IHealthSystemNumber healthSystemNumber;
    private V_IHealthSystemButton healthSystemButton;

    public V_HealthSystem(V_IHealthSystemNumber healthSystemNumber, V_IHealthSystemButton healthSystemButton) {
        this.healthSystemNumber = healthSystemNumber;
        this.healthSystemButton = healthSystemButton;
        if (healthSystemButton != null) {
            healthSystemButton.OnDead += Button_OnDead;
            healthSystemButton.OnDeadByCombo += Button_OnDeadByCombo;
            healthSystemButton.OnDamaged += Button_OnDamaged;
            healthSystemButton.OnDamagedStillAlive += Button_OnDamagedStillAlive;
            healthSystemButton.OnHitWrongHealthButton += Button_OnHitWrongHealthButton;
            healthSystemButton.OnHeal += Button_OnHeal;
        }
        if (healthSystemNumber != null) {
            healthSystemNumber.OnDead += Number_OnDead;
            healthSystemNumber.OnDamaged += Number_OnDamaged;
            healthSystemNumber.OnDamagedStillAlive += Number_OnDamagedStillAlive;
            healthSystemNumber.OnHeal += Number_OnHeal;
        }
    }

    

    /// <summary>
    /// Unsubscribes from both subsystems so they no longer hold a reference to this object through
    /// their events.
    /// </summary>
    public void DestroySelf() {
        if (healthSystemButton != null) {
            healthSystemButton.OnDead -= Button_OnDead;
            healthSystemButton.OnDeadByCombo -= Button_OnDeadByCombo;
            healthSystemButton.OnDamaged -= Button_OnDamaged;
            healthSystemButton.OnDamagedStillAlive -= Button_OnDamagedStillAlive;
            healthSystemButton.OnHitWrongHealthButton -= Button_OnHitWrongHealthButton;
            healthSystemButton.OnHeal -= Button_OnHeal;
        }
        if (healthSystemNumber != null) {
            healthSystemNumber.OnDead -= Number_OnDead;
            healthSystemNumber.OnDamaged -= Number_OnDamaged;
            healthSystemNumber.OnDamagedStillAlive -= Number_OnDamagedStillAlive;
            healthSystemNumber.OnHeal -= Number_OnHeal;
        }
    }

    /// <summary>
    /// Detaches the handlers from the old button system before attaching them to the new one, so
    /// events from the replaced system stop reaching this object; passing null leaves it with no
    /// button system.
    /// </summary>
    public void SetHealthSystemButton(V_IHealthSystemButton healthSystemButton) {
        if (this.healthSystemButton != null) {
            this.healthSystemButton.OnDead -= Button_OnDead;
            this.healthSystemButton.OnDeadByCombo -= Button_OnDeadByCombo;
            this.healthSystemButton.OnDamaged -= Button_OnDamaged;
            this.healthSystemButton.OnDamagedStillAlive -= Button_OnDamagedStillAlive;
            this.healthSystemButton.OnHitWrongHealthButton -= Button_OnHitWrongHealthButton;
            this.healthSystemButton.OnHeal -= Button_OnHeal;
        }
        this.healthSystemButton = healthSystemButton;
        if (healthSystemButton != null) {
            healthSystemButton.OnDead += Button_OnDead;
            healthSystemButton.OnDeadByCombo += Button_OnDeadByCombo;
            healthSystemButton.OnDamaged += Button_OnDamaged;
            healthSystemButton.OnDamagedStillAlive += Button_OnDamagedStillAlive;
            healthSystemButton.OnHitWrongHealthButton += Button_OnHitWrongHealthButton;
            healthSystemButton.OnHeal += Button_OnHeal;
        }
    }

    private void Button_OnDead(object sender, EventArgs e) {
        if (OnDead != null) OnDead(this, EventArgs.Empty);
    }

    private void Button_OnDeadByCombo(object sender, EventArgs e) {
        if (OnDead != null) OnDead(this, EventArgs.Empty);
    }

    private void Button_OnDamaged(object sender, EventArgs e) {
    }

    private void Button_OnDamagedStillAlive(object sender, EventArgs e) {
    }

    private void Button_OnHitWrongHealthButton(object sender, EventArgs e) {
    }

    private void Button_OnHeal(object sender, EventArgs e) {
    }

    private void Number_OnDead(object sender, EventArgs e) {
        if (OnDead != null) OnDead(this, EventArgs.Empty);
    }

    private void Number_OnDamaged(object sender, EventArgs e) {
    }

    private void Number_OnDamagedStillAlive(object sender, EventArgs e) {
    }

    private void Number_OnHeal(object sender, EventArgs e) {
    }

    /// <summary>
    /// Dead if either subsystem reports dead; at least one of the two must be set, since the last
    /// line calls the button system without a null check.
    /// </summary>
    public bool IsDead() {
        if (healthSystemNumber != null && healthSystemButton != null) {
            return healthSystemNumber.IsDead() || healthSystemButton.IsDead();
        }
        if (healthSystemNumber != null) {
            return healthSystemNumber.IsDead();
        }
        return healthSystemButton.IsDead();
    }



    /// <summary>
    /// Routed to the button system; it must be set.
    /// </summary>
    public void DamageCombo(V_Object attacker, V_ComboInfo combo) {
        healthSystemButton.DamageCombo(attacker, combo);
    }

    public bool Damage(V_Object attacker, GamepadButton gamepadButton) {
        return healthSystemButton.Damage(attacker, gamepadButton);
    }

    public void Heal(V_Object healer, GamepadButton gamepadButton) {
        healthSystemButton.Heal(healer, gamepadButton);
    }

    public List<GamepadButton> GetHealthButtonList() {
        return healthSystemButton.GetHealthButtonList();
    }

    public void SetHealthButtonList(List<GamepadButton> healthButtonList) {
        healthSystemButton.SetHealthButtonList(healthButtonList);
    }

    public void ShowHighlightHealthButtons() {
        healthSystemButton.ShowHighlightHealthButtons();
    }

    public void HideHighlightHealthButtons() {
        healthSystemButton.HideHighlightHealthButtons();
    }

    /// <summary>
    /// Routed to the numeric system; it must be set.
    /// </summary>
    public void Damage(V_Object attacker, int damageAmount) {
        healthSystemNumber.Damage(attacker, damageAmount);
    }

    public void Heal(V_IHeal_Actor healActor, int healAmount) {
        healthSystemNumber.Heal(healActor, healAmount);
    }

    public int GetHealth() {
        return healthSystemNumber.GetHealth();
    }

    public int GetHealthMax() {
        return healthSystemNumber.GetHealthMax();
    }

    public float GetHealthRatio() {
        return healthSystemNumber.GetHealthRatio();
    }
}

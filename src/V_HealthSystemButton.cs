/*
 * Tracks health as an ordered list of gamepad buttons that must be hit front to back. Each correct
 * hit removes the front button and a list with no buttons means dead; a wrong button only raises
 * an event. Heals push a button onto the front, and a combo clears the whole list at once. An
 * invulnerable flag keeps buttons from being removed while events still fire.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static V_IHealthSystemButton_Class;
using static Player;

public class V_HealthSystemButton : V_IHealthSystemButton {


    public event EventHandler<OnDeadEventArgs> OnDead;
    public event EventHandler<OnDeadByComboEventArgs> OnDeadByCombo;
    public event EventHandler<OnDamagedEventArgs> OnDamaged;
    public event EventHandler<OnDamagedEventArgs> OnDamagedStillAlive;
    public event EventHandler<OnHitWrongHealthButtonEventArgs> OnHitWrongHealthButton;
    public event EventHandler<OnHealEventArgs> OnHeal;
    public event EventHandler<OnSetHealthButtonListEventArgs> OnSetHealthButtonList;
    public event EventHandler OnShowHighlightHealthButtons;
    public event EventHandler OnHideHighlightHealthButtons;


    /// <summary>
    /// The caller's list is stored and returned as the same reference, so changes made through
    /// GetHealthButtonList or the list passed in affect this health state directly.
    /// </summary>
    private List<GamepadButton> healthButtonList;
    private bool invulnerable;


    public V_HealthSystemButton(List<GamepadButton> healthButtonList) {
        this.healthButtonList = healthButtonList;
    }

    /// <summary>
    /// An empty list, including one created empty, counts as dead.
    /// </summary>
    public bool IsDead() {
        return healthButtonList.Count == 0;
    }

    /// <summary>
    /// Example with list [X, Y]: Damage(Y) raises OnHitWrongHealthButton and returns false;
    /// Damage(X) leaves [Y], raises OnDamaged then OnDamagedStillAlive, and returns true;
    /// GamepadButton.All then empties it and raises OnDamaged then OnDead. Once dead, it returns
    /// false and raises nothing.
    /// </summary>
    public bool Damage(V_Object attacker, GamepadButton gamepadButton) {
        if (IsDead()) {
            return false;
        }
        if (healthButtonList[0] == gamepadButton || gamepadButton == GamepadButton.All) {
            // Anticipated Button
            // Remove Button from List - Applying Damage
            if (!invulnerable) healthButtonList.RemoveAt(0);

            // Damaged
            if (OnDamaged != null) OnDamaged(this, new OnDamagedEventArgs { attacker = attacker, gamepadButton = gamepadButton });

            // While invulnerable the list did not shrink, so this branch reports still alive even
            // after a matching hit.
            if (IsDead()) {
                // Is Dead
                if (OnDead != null) OnDead(this, new OnDeadEventArgs { attacker = attacker, gamepadButton = gamepadButton });
            } else {
                // Still alive
                if (OnDamagedStillAlive != null) OnDamagedStillAlive(this, new OnDamagedEventArgs { attacker = attacker, gamepadButton = gamepadButton });
            }
            return true;
        } else {
            // Wrong Button
            if (OnHitWrongHealthButton != null) OnHitWrongHealthButton(this, new OnHitWrongHealthButtonEventArgs { attacker = attacker, gamepadButton = gamepadButton });
            return false;
        }
    }

    /// <summary>
    /// The healed button goes to the front and is the next one expected; healing an empty list
    /// makes the unit alive again, and no event limits the list length.
    /// </summary>
    public void Heal(V_Object healer, GamepadButton gamepadButton) {
        healthButtonList.Insert(0, gamepadButton);

        if (OnHeal != null) OnHeal(this, new OnHealEventArgs { healer = healer, gamepadButton = gamepadButton });
    }

    public List<GamepadButton> GetHealthButtonList() {
        return healthButtonList;
    }

    /// <summary>
    /// Replaces the list reference without checking for death, then tells listeners the new list.
    /// </summary>
    public void SetHealthButtonList(List<GamepadButton> healthButtonList) {
        this.healthButtonList = healthButtonList;
        if (OnSetHealthButtonList != null) OnSetHealthButtonList(this, new OnSetHealthButtonListEventArgs { healthButtonList = healthButtonList });
    }

    /*
     * Simulte a massive damage that is un-interceptable and removes all buttons inCombo
     * */
    public void DamageCombo(V_Object attacker, V_ComboInfo combo) {
        // While invulnerable no buttons are removed, so the unit stays alive and OnDeadByCombo is
        // not raised.
        if (IsDead()) {
            return;
        }
        while (!invulnerable && healthButtonList.Count > 0) {
            healthButtonList.RemoveAt(0);
        }

        if (!invulnerable && OnDeadByCombo != null) OnDeadByCombo(this, new OnDeadByComboEventArgs { attacker = attacker, combo = combo });
    }

    public void SetInvulnerable(bool invuln) {
        // When set to true, damage no longer removes health buttons.
        this.invulnerable = invuln;
    }

    public void ShowHighlightHealthButtons() {
        if (OnShowHighlightHealthButtons != null) OnShowHighlightHealthButtons(this, EventArgs.Empty);
    }

    public void HideHighlightHealthButtons() {
        if (OnHideHighlightHealthButtons != null) OnHideHighlightHealthButtons(this, EventArgs.Empty);
    }

    public static V_HealthSystemButton CreateRandomHealthButtons(int randomHealthButtonAmount) {
        GamepadButton[] possibleRandomHealthButtons = { GamepadButton.X, GamepadButton.Y };
        List<GamepadButton> healthButtonList = GetRandomHealthButtonList(randomHealthButtonAmount);
        return new V_HealthSystemButton(healthButtonList);
    }

    /// <summary>
    /// Each entry is X or Y with equal chance, since the int Range excludes its maximum; an amount
    /// of zero or less returns an empty list, which is already dead.
    /// </summary>
    public static List<GamepadButton> GetRandomHealthButtonList(int randomHealthButtonAmount) {
        GamepadButton[] possibleRandomHealthButtons = { GamepadButton.X, GamepadButton.Y };
        List<GamepadButton> healthButtonList = new List<GamepadButton>();
        for (int i = 0; i < randomHealthButtonAmount; i++) {
            healthButtonList.Add(possibleRandomHealthButtons[UnityEngine.Random.Range(0, possibleRandomHealthButtons.Length)]);
        }
        return healthButtonList;
    }

}

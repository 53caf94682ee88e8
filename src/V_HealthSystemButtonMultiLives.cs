/*
 * Tracks a unit's health as queued lists of gamepad buttons, one list per life. A hit must match
 * the front button of the current list to remove it, and when that list empties the next queued
 * list becomes current. Damage, DamageCombo and Heal all change the same two lists and raise
 * events for listeners. IsDead is true only when the current list and the queue are both empty.
 * The invulnerable flag, set through SetInvulnerable, stops buttons being removed but still lets
 * hit events fire. The static helpers build random X/Y button sequences.
 */
using System.Collections.Generic;
using UnityEngine;

using static Player;
using static V_IHealthSystemButton_Class;
using static V_IHealthSystemButtonMultiLives_Class;

/// <summary>
/// Health System using Button System, allowing for multiple lives
/// </summary>
public class V_HealthSystemButtonMultiLives : V_IHealthSystemButtonMultiLives, V_IHealthSystemButton {

    public event System.EventHandler<OnDeadSingleLifeEventArgs> OnDeadSingleLife;
    public event System.EventHandler<OnDeadEventArgs> OnDead;
    public event System.EventHandler<OnDeadByComboEventArgs> OnDeadByCombo;
    public event System.EventHandler<OnDamagedEventArgs> OnDamaged;
    public event System.EventHandler<OnDamagedEventArgs> OnDamagedStillAlive;
    public event System.EventHandler<OnHitWrongHealthButtonEventArgs> OnHitWrongHealthButton;
    public event System.EventHandler<OnHealEventArgs> OnHeal;
    public event System.EventHandler<OnSetHealthButtonListEventArgs> OnSetHealthButtonList;
    public event System.EventHandler OnShowHighlightHealthButtons;
    public event System.EventHandler OnHideHighlightHealthButtons;


    /// <summary>
    /// Lives still waiting after the current one, in order. This is the same list object the
    /// constructor received, so removing a life here also shrinks the caller's list.
    /// </summary>
    private List<List<GamepadButton>> totalHealthButtonList;
    /// <summary>
    /// Buttons of the current life; index 0 is the button the next hit must match.
    /// GetHealthButtonList returns this list directly, so callers see it and can change it.
    /// </summary>
    private List<GamepadButton> healthButtonList;
    private bool invulnerable;

    /// <summary>
    /// Takes the first inner list as the current life and removes it from the queue, so the
    /// argument must hold at least one list. Example: [[X,Y],[Y]] leaves current [X,Y] and queue
    /// [[Y]].
    /// </summary>
    public V_HealthSystemButtonMultiLives(List<List<GamepadButton>> totalHealthButtonList) {
        this.totalHealthButtonList = totalHealthButtonList;

        healthButtonList = totalHealthButtonList[0];
        totalHealthButtonList.RemoveAt(0);
    }

    public bool IsDead() {
        return healthButtonList.Count == 0 && totalHealthButtonList.Count == 0;
    }

    public bool Damage(V_Object attacker, GamepadButton gamepadButton) {
        if (IsDead()) {
            return false;
        }

        // GamepadButton.All matches whatever button is at the front of the current list.
        if (healthButtonList[0] == gamepadButton || gamepadButton == GamepadButton.All) {
            // Correct Button Hit
            if (!invulnerable) {
                // While invulnerable, a correct hit still returns true and raises OnDamaged, but
                // no button is removed.
                healthButtonList.RemoveAt(0);
            }


            // Event
            if (OnDamaged != null) OnDamaged(this, new OnDamagedEventArgs {
                attacker = attacker,
                gamepadButton = gamepadButton
            });

            if (IsDead()) {
                // Damaged, dead
                if (OnDead != null) OnDead(this, new OnDeadEventArgs {
                    attacker = attacker,
                    gamepadButton = gamepadButton
                });
            } else {
                // Moves to the next life once the current list has run out; the queue cannot be
                // empty here because IsDead was false. OnDeadSingleLife fires before
                // OnDamagedStillAlive.
                if (healthButtonList.Count == 0) {
                    // Current life lost, move on to the next queue of buttons
                    healthButtonList = totalHealthButtonList[0];
                    totalHealthButtonList.RemoveAt(0);

                    if (OnDeadSingleLife != null) OnDeadSingleLife(this, new OnDeadSingleLifeEventArgs {
                        attacker = attacker,
                        gamepadButton = gamepadButton
                    });
                }

                // Damaged, but not dead
                if (OnDamagedStillAlive != null) OnDamagedStillAlive(this, new OnDamagedEventArgs {
                    attacker = attacker,
                    gamepadButton = gamepadButton
                });
            }

            // True means the button matched, not that health went down.
            return true;
        } else {
            // Wrong Button
            if (OnHitWrongHealthButton != null) OnHitWrongHealthButton(this, new OnHitWrongHealthButtonEventArgs {
                attacker = attacker,
                gamepadButton = gamepadButton
            });

            // A wrong button returns false, and so does any hit on a dead unit.
            return false;
        }
    }

    public void Heal(V_Object healer, GamepadButton gamepadButton) {
        // Heal pushes the button onto the front, so it becomes the next button to hit. It always
        // goes into the current life, never into a queued one, even on a dead unit.
        healthButtonList.Insert(0, gamepadButton);

        if (OnHeal != null) OnHeal(this, new OnHealEventArgs {
            healer = healer,
            gamepadButton = gamepadButton
        });
    }

    public List<GamepadButton> GetHealthButtonList() {
        return healthButtonList;
    }




    public void SetHealthButtonList(List<GamepadButton> healthButtonList) {
        // Replaces only the current life and leaves the queued lives as they are.
        this.healthButtonList = healthButtonList;

        if (OnSetHealthButtonList != null) OnSetHealthButtonList(this, new OnSetHealthButtonListEventArgs {
            healthButtonList = healthButtonList
        });
    }

    /// <summary>
    /// Clears only the current life; with lives still queued the next one becomes current (raising
    /// OnDeadSingleLife) and the unit is not dead afterwards, yet OnDeadByCombo is raised anyway.
    /// While invulnerable nothing is removed and the event is not raised.
    /// </summary>
    public void DamageCombo(V_Object attacker, V_ComboInfo combo) {
        if (IsDead()) {
            return;
        }

        // Damaged by Combo
        while (!invulnerable && healthButtonList.Count > 0) {
            healthButtonList.RemoveAt(0);
        }

        // Example: current [X] with queue [[Y,X]]. The loop empties [X], then [Y,X] becomes
        // current and the unit survives.
        if (healthButtonList.Count == 0 && totalHealthButtonList.Count > 0) {
            // Current life lost, move on to the next queue of buttons
            healthButtonList = totalHealthButtonList[0];
            totalHealthButtonList.RemoveAt(0);

            if (OnDeadSingleLife != null) OnDeadSingleLife(this, new OnDeadSingleLifeEventArgs {
                attacker = attacker
            });
        }

        if (!invulnerable && OnDeadByCombo != null) OnDeadByCombo(this, new OnDeadByComboEventArgs {
            attacker = attacker,
            combo = combo
        });
    }

    public void SetInvulnerable(bool invuln) {
        this.invulnerable = invuln;
    }

    public void ShowHighlightHealthButtons() {
        if (OnShowHighlightHealthButtons != null) OnShowHighlightHealthButtons(this, System.EventArgs.Empty);
    }

    public void HideHighlightHealthButtons() {
        if (OnHideHighlightHealthButtons != null) OnHideHighlightHealthButtons(this, System.EventArgs.Empty);
    }

    /// <summary>
    /// Builds a single-life V_HealthSystemButton, not this multi-life type, from a random list of
    /// the given length.
    /// </summary>
    public static V_HealthSystemButton CreateRandomHealthButtons(int randomHealthButtonAmount) {
        List<GamepadButton> healthButtons = GetRandomHealthButtonList(randomHealthButtonAmount);
        return new V_HealthSystemButton(healthButtons);
    }

    public static List<GamepadButton> GetRandomHealthButtonList(int randomHealthButtonAmount) {
        // Only X and Y are drawn. UnityEngine.Random.Range with int arguments excludes the upper
        // bound, so the index is 0 or 1 with equal chance. An amount of zero or less gives an
        // empty list.
        GamepadButton[] randomGamepadButtons = new GamepadButton[] { GamepadButton.X, GamepadButton.Y };
        List<GamepadButton> healthButtonList = new List<GamepadButton>();
        for (int i = 0; i < randomHealthButtonAmount; i++) {
            healthButtonList.Add(randomGamepadButtons[UnityEngine.Random.Range(0, randomGamepadButtons.Length)]);
        }
        return healthButtonList;
    }

}

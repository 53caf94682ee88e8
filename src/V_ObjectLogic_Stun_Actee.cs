/*
 * Stuns an object for a set time by taking super-logic control at priority 999, stopping its
 * walker and raising OnStunStart. If the super logic refuses, the stun is ignored. Update counts
 * the timer down in both super-logic modes, and StunOver releases control and raises OnStunOver.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_Stun_Actee : V_IObjectActiveLogic, V_IStun_Actee {

    public event EventHandler OnStunStart;
    public event EventHandler OnStunOver;

    private bool isStunned;
    private float stunTimer;
    private float stunTimerMax;
    private V_IObjectWalker walker;
    private V_ISuperLogic superLogic;

    public V_ObjectLogic_Stun_Actee(V_IObjectWalker walker, float stunTimerMax, V_ISuperLogic superLogic) {
        this.walker = walker;
        this.stunTimerMax = stunTimerMax;
        this.superLogic = superLogic;

        isStunned = false;
    }

    public void Update(float deltaTime) {
        if (isStunned) {
            stunTimer -= deltaTime;
            if (stunTimer <= 0f) {
                StunOver();
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    /// <summary>
    /// The stun holds the super logic, so its timer must also run on this path or the stun would
    /// never end.
    /// </summary>
    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

    public void GetStunned(float stunIntensity) {
        // StunOver is passed as the callback, so the super logic can end the stun early through
        // the same cleanup.
        if (superLogic.TrySetSuperLogic(this, 999, StunOver)) {
            // Was Able to set Super Logic, Immobilize
            walker.StopMoving();
            isStunned = true;

            // Example: with stunTimerMax 2 and stunIntensity 0.5, the stun lasts 1 second.
            stunTimer = stunTimerMax * stunIntensity;

            if (OnStunStart != null) OnStunStart(this, EventArgs.Empty);
        } else {
            // Unable to set Super Logic, ignore
        }        
    }

    private void StunOver() {
        // Control is released only if this stun still holds it, so another logic that has taken
        // over is left alone.
        superLogic.ClearSuperLogicIfMatches(this);

        isStunned = false;

        if (OnStunOver != null) OnStunOver(this, EventArgs.Empty);
    }
}

/*
 * Turns a unit's death into a kill notification on the attacker: the constructor watches the
 * unit's numeric health system, and on a first death with a known attacker it looks up the
 * attacker's V_EventOnKill logic and calls Killed, which raises OnKill.
 */
using System;
using UnityEngine;

public class V_EventOnKill : V_IObjectPassiveLogic, V_IObjectLogic {

    public event EventHandler<OnKillEventArgs> OnKill;
    public class OnKillEventArgs : EventArgs {
    }


    public V_EventOnKill() {
        
    }

    public V_EventOnKill(V_IHealthSystemNumber healthSystemNumber, V_Object unitObject) {
        healthSystemNumber.OnDead += (object sender, V_IHealthSystemNumber_Class.OnDeadEventArgs e) => {
            // Skips deaths reported for a unit that was already dead, so each unit produces at
            // most one kill notification per death.
            if (!e.wasAlreadyDead) {
                if (e.attacker != null) {
                    V_EventOnKill eventOnKill = e.attacker.GetLogic<V_EventOnKill>();
                    if (eventOnKill != null) {
                        eventOnKill.Killed(unitObject);
                    }
                }
            }
        };
    }

    public void Killed(V_Object killedObject) {
        if (OnKill != null) OnKill(this, new OnKillEventArgs {
        });
    }
}

/*
 * Implements the stun receiver interface and exposes stun start and stun over events for
 * subscribers.
 */
using System;
using UnityEngine;

public class V_IStun_Actee_Class : V_IStun_Actee {

    public event EventHandler OnStunStart;
    public event EventHandler OnStunOver;

    public V_IStun_Actee_Class() {

    }

    public void GetStunned(float stunIntensity) {
    }

}

/*
 * Accepts a stun of a given intensity and signals its start and end.
 */
using System;
using UnityEngine;

public interface V_IStun_Actee {
    event EventHandler OnStunStart;
    event EventHandler OnStunOver;

    void GetStunned(float stunIntensity);
}

/*
 * Implements the stun actor interface; the class holds no state.
 */
using UnityEngine;

public class V_IStun_Actor_Class : V_IStun_Actor {

    public V_IStun_Actor_Class() {

    }

}

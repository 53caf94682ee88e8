/*
 * Implements the interact actor interface; the class holds no state.
 */
using UnityEngine;

public class V_IInteract_Actor_Class : V_IInteract_Actor {

    public V_IInteract_Actor_Class() {
    }

}

/*
 * Defines event arguments that carry an attacker and a gamepad button for a single-life death
 * event.
 */
using System;
using UnityEngine;

public class V_IHealthSystemButtonMultiLives_Class {

    public class OnDeadSingleLifeEventArgs : EventArgs {
        public V_Object attacker;
        public Player.GamepadButton gamepadButton;
    }
}

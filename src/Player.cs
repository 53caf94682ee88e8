/*
 * Gamepad button identifiers nested in Player, with All as an extra value.
 */
using UnityEngine;

public class Player {

    public enum GamepadButton {
        X,
        Y,
        A,
        B,
        All
    }
}

/*
 * Button health with several lives, adding an event for losing one life.
 */
using System;
using UnityEngine;

public interface V_IHealthSystemButtonMultiLives : V_IHealthSystemButton {
    event EventHandler<V_IHealthSystemButtonMultiLives_Class.OnDeadSingleLifeEventArgs> OnDeadSingleLife;

}

/*
 * A single yes-or-no check, evaluated each time TestCondition is called.
 */
using UnityEngine;

public interface V_ICondition {
    bool TestCondition();
}

/*
 * Lets an object be told to remove itself, with no arguments.
 */
using UnityEngine;

public interface V_IDestroySelf {
    void DestroySelf();
}

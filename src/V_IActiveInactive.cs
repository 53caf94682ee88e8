/*
 * Lets callers switch an object on or off without arguments.
 */
using UnityEngine;

public interface V_IActiveInactive {

    void SetActive();

    void SetInactive();
}

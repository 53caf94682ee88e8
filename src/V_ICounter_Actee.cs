/*
 * A counterable object with a position, a maximum counter distance and a settable priority. It
 * raises OnCounter and takes its parent object from V_IHasObjectParent.
 */
using System;
using UnityEngine;

public interface V_ICounter_Actee : V_IHasObjectParent {
    event EventHandler<V_ICounter_Actee_Class.OnCounterEventArgs> OnCounter;

    Vector3 GetPosition();

    float GetMaxCounterDistance();

    int GetCounterPriority();

    void SetCounterPriority(int priority);

    bool CanBeCountered();

    void Counter(V_ICounter_Actor counterActor, V_ICounter_Actee_Class.CounterArgs counterArgs);

    string DebugText();

}

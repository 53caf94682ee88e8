/*
 * Holds what a counterable object exposes to a counter: its parent object, a position read through
 * a world-position source, whether it can be countered, a priority and a maximum distance. Counter
 * only raises OnCounter with the actor and the knockback and stun values. AddOnCounterStun and
 * AddOnCounterKnockback subscribe handlers that apply those values, so a counter has an effect
 * only through handlers added beforehand.
 */
using UnityEngine;


/// <summary>
///  Countee
/// </summary>
public class V_ICounter_Actee_Class : V_ICounter_Actee, V_IHasObjectParent {

    public event System.EventHandler<OnCounterEventArgs> OnCounter;
    
    private V_Object parentObject;
    private V_IHasWorldPosition hasWorldPosition;

    private bool canBeCountered;
    private int counterPriority;
    private float maxCounterDistance;

    public V_ICounter_Actee_Class(V_Object parentObject, bool canBeCountered, int counterPriority, float maxCounterDistance, V_IHasWorldPosition hasWorldPosition) {
        this.parentObject = parentObject;
        this.canBeCountered = canBeCountered;
        this.counterPriority = counterPriority;
        this.maxCounterDistance = maxCounterDistance;
        this.hasWorldPosition = hasWorldPosition;
    }

    public struct CounterArgs {
        public float knockbackDistance;
        public float stunIntensity;
    }

    public class OnCounterEventArgs : System.EventArgs {
        public V_ICounter_Actor counterActor;
        public CounterArgs counterArgs;
    }

    public V_Object GetParentObject() {
        return parentObject;
    }

    public Vector3 GetPosition() {
        return hasWorldPosition.GetPosition();
    }

    public float GetMaxCounterDistance() {
        return maxCounterDistance;
    }

    public int GetCounterPriority() {
        return counterPriority;
    }

    public void SetCounterPriority(int priority) {
        this.counterPriority = priority;
    }

    public bool CanBeCountered() {
        return canBeCountered;
    }

    /// <summary>
    /// With no subscribers, a counter has no effect.
    /// </summary>
    public void Counter(V_ICounter_Actor counterActor, CounterArgs counterArgs) {
        if (OnCounter != null) OnCounter(this, new OnCounterEventArgs {
            counterActor = counterActor,
            counterArgs = counterArgs
        });
    }

    public void AddOnCounterStun(V_IStun_Actee stunActee) {
        // Each call adds another handler that is never removed, so calling it twice stuns twice
        // per counter. The same holds for the knockback handler below.
        OnCounter += (object sender, OnCounterEventArgs e) => {
            stunActee.GetStunned(e.counterArgs.stunIntensity);
        };
    }

    public void AddOnCounterKnockback(V_IKnockback_Actee knockbackActee) {
        OnCounter += (object sender, OnCounterEventArgs e) => {
            knockbackActee.Knockback(e.counterActor.GetPosition(), e.counterArgs.knockbackDistance);
        };
    }

    public string DebugText() {
        return "CanBeCountered: " + canBeCountered + ", Priority: " + counterPriority;
    }
}

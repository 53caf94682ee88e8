/*
 * Holds one object's single ruling logic and decides which logic may take over. A candidate wins
 * only with a strictly higher priority than the current one. When a logic is replaced, its
 * interrupted callback runs, and OnSuperLogicChanged reports each change with the logic and
 * priority before and after. Priority is stored as a function, so it is evaluated again on every
 * query rather than fixed when set.
 */
using System;
using UnityEngine;

public class V_ISuperLogic_Class : V_ISuperLogic {

    public event EventHandler<OnSuperLogicChangedEventArgs> OnSuperLogicChanged;

    /// <summary>
    /// Null whenever no super logic is set; the priority is then reported as 0.
    /// </summary>
    private V_IObjectActiveLogic objectLogic;
    private Func<int> GetObjectLogicPriorityFunc;
    private Action OnSuperLogicInterrupted;

    public V_ISuperLogic_Class() {
        objectLogic = null;
        GetObjectLogicPriorityFunc = () => { return 0; };
        OnSuperLogicInterrupted = null;
    }

    /// <summary>
    /// A super logic must be set before calling this; after construction or clearing, objectLogic
    /// is null.
    /// </summary>
    public void Update(float deltaTime) {
        objectLogic.Update(deltaTime);
    }

    public bool TrySetSuperLogic(V_IObjectActiveLogic objectLogic, int objectLogicPriority, Action OnSuperLogicInterrupted) {
        if (objectLogic == this.objectLogic) {
            // Already has that logic
            return true;
        }
        // Ties lose: with the current priority at 5, a candidate at 5 is refused and one at 6
        // replaces it.
        if (objectLogicPriority > GetSuperLogicPriority()) {
            // Wins
            SetSuperLogic(objectLogic, objectLogicPriority, OnSuperLogicInterrupted);
            return true;
        }
        // Lost
        return false;
    }

    /// <summary>
    /// Works like the int overload, but the candidate's function is called once for the comparison
    /// and then stored, so later priority queries call it again.
    /// </summary>
    public bool TrySetSuperLogic(V_IObjectActiveLogic objectLogic, Func<int> GetObjectLogicPriorityFunc, Action OnSuperLogicInterrupted) {
        if (objectLogic == this.objectLogic) {
            // Already has that logic
            return true;
        }
        if (GetObjectLogicPriorityFunc() > GetSuperLogicPriority()) {
            // Wins
            SetSuperLogic(objectLogic, GetObjectLogicPriorityFunc, OnSuperLogicInterrupted);
            return true;
        }
        // Lost
        return false;
    }

    public void SetSuperLogic(V_IObjectActiveLogic objectLogic, int objectLogicPriority, Action OnSuperLogicInterrupted) {
        // Wraps the fixed number in a closure so both overloads store priority the same way.
        SetSuperLogic(objectLogic, () => { return objectLogicPriority; }, OnSuperLogicInterrupted);
    }

    /// <summary>
    /// Replaces the logic without checking priority.
    /// </summary>
    public void SetSuperLogic(V_IObjectActiveLogic objectLogic, Func<int> GetObjectLogicPriorityFunc, Action OnSuperLogicInterrupted) {
        V_IObjectActiveLogic previousSuperLogic = this.objectLogic;
        int previousSuperLogicPriority = GetSuperLogicPriority();
        Action previousSuperLogicInterruptedAction = this.OnSuperLogicInterrupted;

        this.objectLogic = objectLogic;
        this.GetObjectLogicPriorityFunc = GetObjectLogicPriorityFunc;
        this.OnSuperLogicInterrupted = OnSuperLogicInterrupted;
        // The old logic's interrupted callback runs after the new logic is installed, so inside
        // that callback GetSuperLogic already returns the replacement.
        if (previousSuperLogicInterruptedAction != null) previousSuperLogicInterruptedAction();

        if (OnSuperLogicChanged != null) OnSuperLogicChanged(this, new OnSuperLogicChangedEventArgs {
            previousSuperLogic = previousSuperLogic,
            currentSuperLogic = objectLogic,
            previousSuperLogicPriority = previousSuperLogicPriority,
            currentSuperLogicPriority = GetSuperLogicPriority()
        });
    }

    /// <summary>
    /// Unlike SetSuperLogic, clearing drops the interrupted callback without calling it. It also
    /// raises OnSuperLogicChanged even when nothing was set.
    /// </summary>
    public void ClearSuperLogic() {
        V_IObjectActiveLogic previousSuperLogic = objectLogic;
        int previousSuperLogicPriority = GetSuperLogicPriority();

        objectLogic = null;
        GetObjectLogicPriorityFunc = () => { return 0; };
        OnSuperLogicInterrupted = null;

        if (OnSuperLogicChanged != null) OnSuperLogicChanged(this, new OnSuperLogicChangedEventArgs {
            previousSuperLogic = previousSuperLogic,
            currentSuperLogic = null,
            previousSuperLogicPriority = previousSuperLogicPriority,
            currentSuperLogicPriority = 0,
        });
    }

    /// <summary>
    /// Clears only when the given logic is the current one; otherwise nothing changes and no event
    /// is raised. Passing null while nothing is set counts as a match and raises the change event.
    /// </summary>
    public void ClearSuperLogicIfMatches(V_IObjectActiveLogic objectLogic) {
        if (this.objectLogic == objectLogic) {
            V_IObjectActiveLogic previousSuperLogic = this.objectLogic;
            int previousSuperLogicPriority = GetSuperLogicPriority();

            this.objectLogic = null;
            GetObjectLogicPriorityFunc = () => { return 0; };
            OnSuperLogicInterrupted = null;

            if (OnSuperLogicChanged != null) OnSuperLogicChanged(this, new OnSuperLogicChangedEventArgs {
                previousSuperLogic = previousSuperLogic,
                currentSuperLogic = null,
                previousSuperLogicPriority = previousSuperLogicPriority,
                currentSuperLogicPriority = 0,
            });
        }
    }

    public bool HasSuperLogic() {
        return objectLogic != null;
    }

    public V_IObjectActiveLogic GetSuperLogic() {
        return objectLogic;
    }

    public int GetSuperLogicPriority() {
        return GetObjectLogicPriorityFunc();
    }





    // Debug
    public string DebugText() {
        // Returns the runtime type of the current logic as text for debug display.
        if (objectLogic == null) return "SUPERLOGIC: null";
        return "SUPERLOGIC: " + objectLogic.GetType();
    }





    public class OnSuperLogicChangedEventArgs : EventArgs {
        public V_IObjectActiveLogic previousSuperLogic;
        public V_IObjectActiveLogic currentSuperLogic;
        public int previousSuperLogicPriority;
        public int currentSuperLogicPriority;
    }

}

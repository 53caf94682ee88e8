/*
 * While active, feeds player input into callbacks on every update, on both superlogic paths. Each
 * update passes the normalized and raw primary and secondary movement vectors from InputHandler to
 * four callbacks, then runs the action of every button pressed down this frame. Null callbacks are
 * swapped for a shared no-op, so Update calls all four unconditionally. AddPlayerInput builds a
 * ready-made instance that walks a unit and switches its idle and walk animations.
 */
using System;
using UnityEngine;

// Gets Input
public class V_ObjectLogic_Input : V_IObjectActiveLogic, V_IActiveInactive {

    bool active;

    Action<Vector3, float> OnMovementVectorNormalized;
    Action<Vector3, float> OnSecondaryMovementVectorNormalized;
    Action<Vector3, float> OnMovementVector;
    Action<Vector3, float> OnSecondaryMovementVector;

    System.Collections.Generic.Dictionary<InputHandler.ButtonAction, Action> ButtonActionDic;


    /// <summary>
    /// Shared no-op that stands in for any missing movement callback.
    /// </summary>
    private static Action<Vector3, float> EmptyMovementVectorAction = (Vector3 vec, float f) => { };

    public V_ObjectLogic_Input(Action<Vector3, float> OnMovementVectorNormalized, Action<Vector3, float> OnSecondaryMovementVectorNormalized, System.Collections.Generic.Dictionary<InputHandler.ButtonAction, Action> ButtonActionDic) {
        if (OnMovementVectorNormalized == null) {
            OnMovementVectorNormalized = EmptyMovementVectorAction;
        }
        if (OnSecondaryMovementVectorNormalized == null) {
            OnSecondaryMovementVectorNormalized = EmptyMovementVectorAction;
        }
        // This overload has no raw-vector parameters, so these names refer to the fields, which
        // receive the no-op that Update then calls.
        if (OnMovementVector == null) {
            OnMovementVector = EmptyMovementVectorAction;
        }
        if (OnSecondaryMovementVector == null) {
            OnSecondaryMovementVector = EmptyMovementVectorAction;
        }

        this.OnMovementVectorNormalized = OnMovementVectorNormalized;
        this.OnSecondaryMovementVectorNormalized = OnSecondaryMovementVectorNormalized;
        this.ButtonActionDic = ButtonActionDic;

        active = true;
    }

    public V_ObjectLogic_Input(Action<Vector3, float> OnMovementVectorNormalized, Action<Vector3, float> OnSecondaryMovementVectorNormalized, System.Collections.Generic.Dictionary<InputHandler.ButtonAction, Action> ButtonActionDic, Action<Vector3, float> OnMovementVector, Action<Vector3, float> OnSecondaryMovementVector) {
        if (OnMovementVectorNormalized == null) {
            OnMovementVectorNormalized = EmptyMovementVectorAction;
        }
        if (OnSecondaryMovementVectorNormalized == null) {
            OnSecondaryMovementVectorNormalized = EmptyMovementVectorAction;
        }
        if (OnMovementVector == null) {
            OnMovementVector = EmptyMovementVectorAction;
        }
        if (OnSecondaryMovementVector == null) {
            OnSecondaryMovementVector = EmptyMovementVectorAction;
        }

        this.OnMovementVectorNormalized = OnMovementVectorNormalized;
        this.OnSecondaryMovementVectorNormalized = OnSecondaryMovementVectorNormalized;
        this.ButtonActionDic = ButtonActionDic;

        this.OnMovementVector = OnMovementVector;
        this.OnSecondaryMovementVector = OnSecondaryMovementVector;

        active = true;
    }

    public void Update(float deltaTime) {
        if (!active) return;

        OnMovementVectorNormalized(InputHandler.GetMovementVectorNormalized(), deltaTime);
        OnSecondaryMovementVectorNormalized(InputHandler.GetSecondaryMovementVectorNormalized(), deltaTime);

        OnMovementVector(InputHandler.GetMovementVector(), deltaTime);
        OnSecondaryMovementVector(InputHandler.GetSecondaryMovementVector(), deltaTime);

        // Pressed actions are gathered first and run after the loop. This lets an action change
        // the dictionary returned by GetButtonActionDic without breaking the foreach, since
        // changing a Dictionary during enumeration throws InvalidOperationException.
        System.Collections.Generic.List<Action> pressedList = new System.Collections.Generic.List<Action>();
        foreach (InputHandler.ButtonAction bA in ButtonActionDic.Keys) {
            if (InputHandler.GetButtonDown(bA)) {
                pressedList.Add(ButtonActionDic[bA]);
            }
        }
        for (int i = 0; i < pressedList.Count; i++) {
            pressedList[i]();
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

    public void SetActive() {
        active = true;
    }

    public void SetInactive() {
        active = false;
    }

    public void SetOnMovementVectorNormalized(Action<Vector3, float> OnMovementVectorNormalized) {
        this.OnMovementVectorNormalized = OnMovementVectorNormalized;
    }

    public void SetOnSecondaryMovementVectorNormalized(Action<Vector3, float> OnSecondaryMovementVectorNormalized) {
        this.OnSecondaryMovementVectorNormalized = OnSecondaryMovementVectorNormalized;
    }

    /// <summary>
    /// Replaces the normalized callback with one that ignores the input and always passes
    /// Vector3.zero to the given action; with AddPlayerInput's callback this plays Idle toward the
    /// last aim on every update.
    /// </summary>
    public void SetEmptyOnMovementVectorNormalized(Action<Vector3, float> OnMovementVectorNormalized) {
        this.OnMovementVectorNormalized = delegate (Vector3 vec, float deltaTime) {
            OnMovementVectorNormalized(Vector3.zero, deltaTime);
        };
    }

    public void SetEmptyOnSecondaryMovementVectorNormalized(Action<Vector3, float> OnSecondaryMovementVectorNormalized) {
        this.OnSecondaryMovementVectorNormalized = delegate (Vector3 vec, float deltaTime) {
            OnSecondaryMovementVectorNormalized(Vector3.zero, deltaTime);
        };
    }

    /// <summary>
    /// Returns the live dictionary, so entries added through it are polled from the next update.
    /// </summary>
    public System.Collections.Generic.Dictionary<InputHandler.ButtonAction, Action> GetButtonActionDic() {
        return ButtonActionDic;
    }


    /// <summary>
    /// Uses the object's V_ObjectWalker and V_UnitAnimation logics and plays Idle facing down. It
    /// then adds an input logic with no button actions and an empty secondary-movement handler.
    /// </summary>
    public static void AddPlayerInput(V_Object unitObject) {
        V_ObjectWalker objectWalker = unitObject.GetLogic<V_ObjectWalker>();
        V_AnimationSystem.V_UnitAnimation unitAnimation = unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>();
        unitAnimation.PlayAnim(UnitAnimTypeDefault.Idle, new Vector3(0, -1), 1);

        // Speed is in units per second. moveSpeed and aimVector are captured by the callback, so
        // aimVector persists between updates.
        float moveSpeed = 60;
        Vector3 aimVector = new Vector3(0, -1);

        var ButtonActionDic = new System.Collections.Generic.Dictionary<InputHandler.ButtonAction, Action> { };

        Action<Vector3, float> OnMovementVectorNormalized = delegate (Vector3 vec, float deltaTime) {
            bool move = (vec != Vector3.zero);

            if (move) {
                // Remembering the last direction makes the idle animation face where the unit last
                // moved.
                aimVector = vec;

                // For example, vec (1,0) with deltaTime 0.02 moves the unit 1.2 units right; the
                // position is set directly with TeleportTo.
                Vector3 moveVec = vec * moveSpeed * deltaTime;
                Vector3 finalPos = objectWalker.GetPosition() + moveVec;
                objectWalker.TeleportTo(finalPos);
                unitAnimation.PlayAnim(UnitAnimTypeDefault.Walk, moveVec, 1);
            }
            else {
                unitAnimation.PlayAnim(UnitAnimTypeDefault.Idle, aimVector, 1);
            }
        };

        Action<Vector3, float> OnSecondaryMovementVectorNormalized = delegate (Vector3 vec, float deltaTime) {
        };

        V_ObjectLogic_Input iLogic = new V_ObjectLogic_Input(OnMovementVectorNormalized, OnSecondaryMovementVectorNormalized, ButtonActionDic);
        unitObject.AddActiveLogic(iLogic);
    }
}

/*
 * A do-nothing IGameHandlerLogic: every lifecycle hook is empty, and Event_Callback matches
 * UnitDied_ByPlayer but acts on no trigger.
 */
using UnityEngine;
using myNameSpace;

public class GameHandlerLogic_Empty : IGameHandlerLogic {

    UnityEngine.Transform logicTransform;

    public GameHandlerLogic_Empty() { }

    public void Awake_Before() { }
    public void Awake() { }
    public void Start() { }
    public void Update() { }

    public void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.UnitDied_ByPlayer:
                break;
        }
    }
}

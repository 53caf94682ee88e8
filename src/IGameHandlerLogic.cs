/*
 * Game logic hooks named after Unity's lifecycle, plus an event callback.
 */
using UnityEngine;

public interface IGameHandlerLogic {
    public void Awake_Before();
    public void Awake();
    public void Start();
    public void Update();

    void Event_Callback(myNameSpace.Event_Trigger trigger, object obj);
}

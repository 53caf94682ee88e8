/*
 * Forwards deltaTime to a walker's Update on every update path, but only while active, so
 * SetInactive pauses the walker without removing it.
 */
using UnityEngine;

public class V_ObjectLogic_WalkerUpdater : V_IObjectActiveLogic, V_IActiveInactive {
    bool active;
    V_IObjectWalker walker;

    public V_ObjectLogic_WalkerUpdater(V_IObjectWalker walker) {
        this.walker = walker;

        active = true;
    }

    public void Update(float deltaTime) {
        if (!active) return;

        walker.Update(deltaTime);
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        if (!active) return;

        walker.Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        if (!active) return;

        walker.Update(deltaTime);
    }

    public void SetActive() {
        active = true;
    }

    public void SetInactive() {
        active = false;
    }
}

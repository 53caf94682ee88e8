/*
 * While active, draws a text string at a position on each update, reading both through the
 * supplied functions at draw time; GetDebugText is public, so the text source can be replaced
 * later.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_DebugText : V_IObjectActiveLogic, V_IActiveInactive {

    public Func<String> GetDebugText;
    Func<Vector3> GetPosition;
    bool active;

    public V_ObjectLogic_DebugText(Func<Vector3> GetPosition, Func<String> GetDebugText) {
        this.GetPosition = GetPosition;
        this.GetDebugText = GetDebugText;

        active = true;
    }

    public void Update(float deltaTime) {
        if (!active) return;

        // Text and position are fetched fresh on every update, so the label follows a moving
        // object.
        MyUtils.DebugDrawText(GetDebugText(), GetPosition(), Color.white, 4, 0);
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        if (!active) return;

        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        if (!active) return;

        Update(deltaTime);
    }

    public void SetActive() {
        active = true;
    }

    public void SetInactive() {
        active = false;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The update loop for V_Objects: one list of update functions per UpdateType, each list run with
/// the frame's delta time times its own time mod, then the late update list. A MonoBehaviour
/// created by Init drives it each frame.
/// </summary>
public static class V_Main {

    public enum UpdateType {
        Main,
        Unit,
        Camera,
        TimeTickSystem,
        Unpaused,
        SimulatedGhosts,
    }

    public delegate void DelRegisterOnUpdate(Action<float> onUpdate, UpdateType updateType);

    private static List<Action<float>>[] updateListArr = CreateUpdateListArr();
    private static float[] updateTimeModArr = CreateUpdateTimeModArr();
    private static List<Action<float>> lateUpdateList = new List<Action<float>>();
    private static GameObject updaterGameObject;

    /// <summary>
    /// Empties the lists, resets the time mods and makes the object whose Update and LateUpdate
    /// run them; the scene owns that object, so a new scene needs a new Init.
    /// </summary>
    public static void Init() {
        updateListArr = CreateUpdateListArr();
        updateTimeModArr = CreateUpdateTimeModArr();
        lateUpdateList = new List<Action<float>>();

        if (updaterGameObject != null) UnityEngine.Object.Destroy(updaterGameObject);
        updaterGameObject = new GameObject("V_Main");
        updaterGameObject.AddComponent<Updater>();
    }

    private static List<Action<float>>[] CreateUpdateListArr() {
        List<Action<float>>[] listArr = new List<Action<float>>[Enum.GetValues(typeof(UpdateType)).Length];
        for (int i = 0; i < listArr.Length; i++) {
            listArr[i] = new List<Action<float>>();
        }
        return listArr;
    }

    private static float[] CreateUpdateTimeModArr() {
        float[] timeModArr = new float[Enum.GetValues(typeof(UpdateType)).Length];
        for (int i = 0; i < timeModArr.Length; i++) {
            timeModArr[i] = 1f;
        }
        return timeModArr;
    }

    public static void RegisterOnUpdate(Action<float> onUpdate, UpdateType updateType) {
        updateListArr[(int)updateType].Add(onUpdate);
    }

    public static void DeregisterOnUpdate(Action<float> onUpdate, UpdateType updateType) {
        updateListArr[(int)updateType].Remove(onUpdate);
    }

    public static void RegisterOnLateUpdateList(Action<float> onLateUpdate) {
        lateUpdateList.Add(onLateUpdate);
    }

    public static void DeregisterOnLateUpdateList(Action<float> onLateUpdate) {
        lateUpdateList.Remove(onLateUpdate);
    }

    /// <summary>
    /// A mod of 0 pauses that update type, 3 runs it three times as fast.
    /// </summary>
    public static void SetUpdateTimeMod(UpdateType updateType, float timeMod) {
        updateTimeModArr[(int)updateType] = timeMod;
    }

    /// <summary>
    /// Unpaused ignores the engine's time scale; every type is multiplied by its time mod.
    /// </summary>
    public static float GetDeltaTime(UpdateType updateType) {
        float deltaTime = updateType == UpdateType.Unpaused ? Time.unscaledDeltaTime : Time.deltaTime;
        return deltaTime * updateTimeModArr[(int)updateType];
    }

    public static float GetDeltaTime() {
        return GetDeltaTime(UpdateType.Main);
    }

    /// <summary>
    /// Runs one whole update and late update with this delta time, outside the frame loop.
    /// </summary>
    public static void TriggerFakeUpdate(float fakeDeltaTime) {
        RunUpdateLists(fakeDeltaTime, fakeDeltaTime);
        RunLateUpdateList(fakeDeltaTime);
    }

    /// <summary>
    /// Each list is copied before it runs, so functions may register or deregister during the run;
    /// a function deregistered mid-run still runs this once.
    /// </summary>
    private static void RunUpdateLists(float deltaTime, float unscaledDeltaTime) {
        for (int i = 0; i < updateListArr.Length; i++) {
            float typeDeltaTime = ((UpdateType)i == UpdateType.Unpaused ? unscaledDeltaTime : deltaTime) * updateTimeModArr[i];
            foreach (Action<float> onUpdate in updateListArr[i].ToArray()) {
                onUpdate(typeDeltaTime);
            }
        }
    }

    private static void RunLateUpdateList(float deltaTime) {
        foreach (Action<float> onLateUpdate in lateUpdateList.ToArray()) {
            onLateUpdate(deltaTime);
        }
    }



    private class Updater : MonoBehaviour {

        private void Update() {
            if (gameObject != updaterGameObject) return;
            RunUpdateLists(Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void LateUpdate() {
            if (gameObject != updaterGameObject) return;
            RunLateUpdateList(Time.deltaTime);
        }
    }
}

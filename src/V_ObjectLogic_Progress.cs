using System;
using UnityEngine;

/*
 * Counts progress up to a maximum, e.g. a construction
 * Calls OnComplete once when the maximum is reached
 * */
public class V_ObjectLogic_Progress : V_IObjectActiveLogic {

    public event EventHandler<OnAddProgressEventArgs> OnAddProgress;
    public class OnAddProgressEventArgs : EventArgs {
        public int progress;
        public int progressMax;
    }

    private int progress;
    private int progressMax;
    private Action OnComplete;
    private bool complete;

    public V_ObjectLogic_Progress(int progress, int progressMax, Action OnComplete) {
        this.progress = progress;
        this.progressMax = progressMax;
        this.OnComplete = OnComplete;
    }

    /// <summary>
    /// Progress stops at the maximum; OnAddProgress fires before OnComplete.
    /// </summary>
    public void AddProgress(int amount) {
        if (complete) return;
        progress = Mathf.Min(progress + amount, progressMax);
        OnAddProgress?.Invoke(this, new OnAddProgressEventArgs { progress = progress, progressMax = progressMax });
        if (progress >= progressMax) {
            complete = true;
            OnComplete();
        }
    }

    public float GetProgressRatio() {
        return (float)progress / progressMax;
    }

    public void Update(float deltaTime) {
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }
}

/*
 * Runs at most one tick-driven GenericActivity at a time and reports its lifecycle. Starting an
 * activity cancels any running one, forwards the new activity's progress ticks through the
 * manager's own OnProgressTick, and raises OnStateChanged. Completion or Cancel returns the
 * manager to Idle and raises OnStateChanged again.
 */
using System;

public static partial class NinjaTycoon {
    public class GenericActivityManager {
        public event EventHandler OnStateChanged;
        public event EventHandler OnProgressTick;

        private State state;
        private GenericActivity activity;

        public GenericActivityManager() {
            state = State.Idle;
            activity = null;
        }

        public bool IsActive() {
            return state != State.Idle;
        }

        public void SetProductivity(float productivity) {
            activity?.SetProductivity(productivity);
        }
        public float GetProgress() {
            if (!IsActive()) {
                return 0;
            }
            return activity.GetProgress();
        }
        public string GetStateString() {// for Debugging
            return "" + state;
        }
        /// <summary>
        /// Stops the running activity without invoking its completion callback.
        /// </summary>
        public void Cancel() {
            if (IsActive()) CancelActivity();
        }
        public void OnProgressTickFunc(object sender, EventArgs e) {
            OnProgressTick?.Invoke(sender, e);
        }

        private void CancelActivity() {
            state = State.Idle;
            activity.DestroySelf();
            activity = null;
            OnStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public void StartActivity(int progressTickMax, float productivity, Func<bool> CanProgressTick, Action OnActivityComplete) {
            // Cancelling first unsubscribes the old activity from ticks, so it cannot complete
            // later.
            if (IsActive()) CancelActivity();

            state = State.Active;
            // The manager resets to Idle before the caller's callback runs, so that callback may
            // start the next activity.
            activity = new GenericActivity(progressTickMax, productivity, CanProgressTick, delegate () {
                this.OnActivityComplete();
                OnActivityComplete();
            });
            activity.OnProgressTick += OnProgressTickFunc;
            activity.SetActive();
            OnStateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnActivityComplete() {
            state = State.Idle;
            activity = null;
            OnStateChanged?.Invoke(this, EventArgs.Empty);
        }

        enum State { Idle, Active, }
    }
}

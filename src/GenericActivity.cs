/*
 * Counts progress toward a target and runs a completion callback once the target is reached. One
 * constructor leaves advancing to the caller through AddProgress. The other subscribes to
 * TimeTickSystem.OnTimeTick and adds the productivity amount on every tick while the activity is
 * active and its CanProgressTick check passes. Reaching the target raises OnProgressTick, marks
 * the activity complete, unsubscribes it from ticks and then calls the callback.
 */
using System;

public static partial class NinjaTycoon {
    /// Time-based Progress
    /// Happens over real time, can be time scaled/paused etc.
    public class GenericActivity {
        /// <summary>
        /// Raised on every AddProgress call, whether or not the target was reached.
        /// </summary>
        public event EventHandler OnProgressTick;

        private Type type;
        /// <summary>
        /// Defaults to Active, the first enum value, so a tick-driven activity advances from
        /// construction onward unless SetInactive is called.
        /// </summary>
        private State state;
        private float progressTick;
        /// <summary>
        /// Amount added on each tick; SetProductivity sets it equal to the productivity passed in.
        /// </summary>
        private float progressTickIncrease;
        private int progressTickMax;
        private Func<bool> CanProgressTick;
        private Action OnProgressComplete;
        private bool isComplete;

        // Time-based Progress
        public GenericActivity(int progressTickMax, Action OnProgressComplete) {
            // Increment progress manually with AddProgress()
            this.progressTickMax = progressTickMax;
            this.OnProgressComplete = OnProgressComplete;
            type = Type.Manual;
            isComplete = false;
        }
        // Time-based Progress
        public GenericActivity(int progressTickMax, float productivity, Func<bool> CanProgressTick, Action OnProgressComplete) {
            this.CanProgressTick = CanProgressTick;
            this.progressTickMax = progressTickMax;
            SetProductivity(productivity);
            this.OnProgressComplete = OnProgressComplete;
            isComplete = false;
            type = Type.TimeTick;
            // This subscription keeps the activity ticking until DestroySelf removes it.
            TimeTickSystem.OnTimeTick += OnTimeTick;
        }

        public bool IsComplete() {
            return isComplete;
        }
        public void SetActive() {
            state = State.Active;
        }
        public void SetInactive() {
            state = State.Inactive;
        }
        public float GetProgressTick() {
            return progressTick;
        }
        public void SetProgressTick(float progressTick) {
            this.progressTick = progressTick;
        }
        public int GetProgressTickMax() {
            return progressTickMax;
        }
        public void SetProgressTickMax(int progressTickMax) {
            this.progressTickMax = progressTickMax;
        }
        public float GetProgress() {
            // Float division, so a max of 0 gives infinity or NaN rather than an exception.
            return (float)progressTick / progressTickMax;
        }
        public void SetProductivity(float productivity) {
            this.progressTickIncrease = 1f * productivity;
        }
        public float GetProductivity() {
            return progressTickIncrease;
        }

        private void OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
            // Time Based Progress, we simply need to increase it once per tick
            if (state == State.Inactive || !CanProgressTick()) return;
            AddProgress(progressTickIncrease);
        }

        public void DestroySelf() {
            if (type != Type.Manual) {
                // Time Based, unsubscribe from Time Ticking System
                TimeTickSystem.OnTimeTick -= OnTimeTick;
            }
        }
        public void AddProgress() { AddProgress(1f); }
        /// <summary>
        /// Overshoot carries over: with a max of 70 and 1.5 added per tick, the 47th tick reaches
        /// 70.5 and leaves 0.5.
        /// </summary>
        public void AddProgress(float progressTickIncrease) {
            progressTick += progressTickIncrease;
            if (progressTick >= progressTickMax) {
                progressTick -= progressTickMax;
                // Ongoing Progress once every Tick, Continue progress, timepoint reset
                OnProgressTick?.Invoke(this, EventArgs.Empty);

                isComplete = true;
                DestroySelf();
                // Called after DestroySelf, so the callback can start a replacement activity
                // without this one still ticking.
                OnProgressComplete();
            } else {
                // Ongoing Progress once every Tick
                OnProgressTick?.Invoke(this, EventArgs.Empty);
            }
        }

        public enum State { Active, Inactive }
        public enum Type { TimeTick, Manual }
    }
}

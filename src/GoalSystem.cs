using System;

public static partial class NinjaTycoon {
    /// Shows Goal with popup and highlights the part of the UI that needs to be interacted with.
    /// Only one Goal at a time
    /// Completing a Goal unlocks a few Upgrades and progress
    public static partial class GoalSystem {
        /// <summary>
        /// Only one goal is tracked, and it starts as None after Init.
        /// </summary>
        public static event EventHandler OnCompletedActiveGoal;
        public static event EventHandler OnChangedActiveGoal;
        private static Type activeGoalType;
        private static Action ClearEvents;

        static void InitSubUnsub_Static() {
        }

        public static void CleanUp() {
            OnCompletedActiveGoal = null;
            OnChangedActiveGoal = null;
            ClearEvents = null;
        }

        public static void Init() {
            CleanUp();
            InitSubUnsub_Static();
            ClearEvents = MyUtils.EmptyAction;
            activeGoalType = Type.None;
        }

        /// <summary>
        /// Calls Load, which must restore activeGoalType from the single GOALSYSTEM field that Save
        /// writes.
        /// </summary>
        public static void FirstUpdate_Load(string save) {
            Load(save);
        }

        /// <summary>
        /// The goal enum is stored as its integer, so reordering Type breaks existing saves.
        /// </summary>
        public static string Save() {
            string[] content = new string[] {
                MyUtils.SaveEnumAsStringInt(activeGoalType)
            };
            return MyUtils.SaveStringWithEndpoints(content, "GOALSYSTEM");
        }
    }
}

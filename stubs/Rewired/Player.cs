// Stand-in for Rewired: a player whose actions are read from fixed keys of the engine stand-in's keyboard (player 0 owns the keyboard).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired {
    public sealed class Player {
        /// <summary>
        /// Repeat timing counts rendered frames, not seconds as Rewired's input behavior does. Held
        /// from frame f, GetButtonRepeating is true at f, then at f+15, f+18, f+21 and so on, so
        /// the pace follows the frame rate.
        /// </summary>
        private const int RepeatDelayFrames = 15, RepeatEveryFrames = 3;

        private static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]> {
            { "Attack_X", new[] { KeyCode.J } },
            { "Attack_Y", new[] { KeyCode.K } },
            { "Counter", new[] { KeyCode.L } },
            { "Dash", new[] { KeyCode.Space } },
            { "ComboWindow", new[] { KeyCode.C } },
            { "Menu_Down", new[] { KeyCode.S, KeyCode.DownArrow } },
            { "Menu_Up", new[] { KeyCode.W, KeyCode.UpArrow } },
            { "Menu_Left", new[] { KeyCode.A, KeyCode.LeftArrow } },
            { "Menu_Right", new[] { KeyCode.D, KeyCode.RightArrow } },
            { "Menu_Select", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space } },
            { "Menu_Back", new[] { KeyCode.Escape } },
            { "Menu_Next", new[] { KeyCode.E } },
            { "Menu_Prev", new[] { KeyCode.Q } },
            { "StartButton", new[] { KeyCode.Escape } },
            { "SelectButton", new[] { KeyCode.Tab } },
            { "RunOvermapSim", new[] { KeyCode.F } },
            { "Menu_Action_1", new[] { KeyCode.Z } },
            { "Menu_Action_2", new[] { KeyCode.X } },
            { "ZoomIn", new[] { KeyCode.Period } },
            { "ZoomOut", new[] { KeyCode.Minus } },
            { "HideUI", new[] { KeyCode.H } },
            { "Time_Paused", new[] { KeyCode.Alpha1 } },
            { "Time_Normal", new[] { KeyCode.Alpha2 } },
            { "Time_Fast", new[] { KeyCode.Alpha3 } },
            { "Time_SuperFast", new[] { KeyCode.Alpha4 } },
            { "Rotate", new[] { KeyCode.R } },
        };

        private static readonly Dictionary<string, (KeyCode[] negative, KeyCode[] positive)> axes = new Dictionary<string, (KeyCode[], KeyCode[])> {
            { "Move_Horizontal", (new[] { KeyCode.A, KeyCode.LeftArrow }, new[] { KeyCode.D, KeyCode.RightArrow }) },
            { "Move_Vertical", (new[] { KeyCode.S, KeyCode.DownArrow }, new[] { KeyCode.W, KeyCode.UpArrow }) },
            { "MoveSecondary_Horizontal", (new[] { KeyCode.Keypad4 }, new[] { KeyCode.Keypad6 }) },
            { "MoveSecondary_Vertical", (new[] { KeyCode.Keypad2 }, new[] { KeyCode.Keypad8 }) },
        };

        private readonly Dictionary<string, int> heldSinceFrame = new Dictionary<string, int>();

        public int id { get; }
        public ControllerHelper controllers { get; }

        internal Player(int playerId) {
            id = playerId;
            controllers = new ControllerHelper();
            if (playerId == 0) controllers.AddController(Controller.Keyboard, false);
        }

        public float GetAxis(string actionName) {
            if (!controllers.ContainsController(Controller.Keyboard) || !axes.TryGetValue(actionName, out var axis)) return 0f;
            return (axis.positive.Any(Input.GetKey) ? 1f : 0f) - (axis.negative.Any(Input.GetKey) ? 1f : 0f);
        }

        public bool GetButton(string actionName) { return Keys(actionName).Any(Input.GetKey); }

        public bool GetButtonDown(string actionName) { return Keys(actionName).Any(Input.GetKeyDown); }

        /// <summary>True on the press, then every few frames while the button stays held.</summary>
        public bool GetButtonRepeating(string actionName) {
            if (!GetButton(actionName)) {
                heldSinceFrame.Remove(actionName);
                return false;
            }
            if (GetButtonDown(actionName) || !heldSinceFrame.ContainsKey(actionName)) heldSinceFrame[actionName] = Time.frameCount;
            int held = Time.frameCount - heldSinceFrame[actionName];
            return held == 0 || (held >= RepeatDelayFrames && (held - RepeatDelayFrames) % RepeatEveryFrames == 0);
        }

        private KeyCode[] Keys(string actionName) {
            if (!controllers.ContainsController(Controller.Keyboard) || !buttons.TryGetValue(actionName, out KeyCode[] keys)) return new KeyCode[0];
            return keys;
        }

        public sealed class ControllerHelper {
            private readonly List<Controller> assigned = new List<Controller>();

            internal ControllerHelper() { }

            public int joystickCount { get { return assigned.Count(c => c.type == ControllerType.Joystick); } }

            /// <summary>
            /// removeFromOtherPlayers is ignored, so a controller added here stays with every other
            /// player that has it; Rewired takes it from them when the flag is true.
            /// </summary>
            public void AddController(Controller controller, bool removeFromOtherPlayers) {
                if (controller != null && !assigned.Contains(controller)) assigned.Add(controller);
            }

            public void ClearControllersOfType(ControllerType controllerType) { assigned.RemoveAll(c => c.type == controllerType); }

            public bool ContainsController(Controller controller) { return assigned.Contains(controller); }

            /// <summary>The keyboard when this player has it: joysticks are never active here.</summary>
            public Controller GetLastActiveController() { return ContainsController(Controller.Keyboard) ? Controller.Keyboard : null; }
        }
    }
}

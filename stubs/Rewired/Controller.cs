// Stand-in for Rewired: the controller types; the keyboard is the one controller here, no joystick is ever connected.
using System;

namespace Rewired {
    public enum ControllerType { Keyboard = 0, Joystick = 2 }

    public class Controller {
        internal static readonly Controller Keyboard = new Controller(ControllerType.Keyboard, "Keyboard");

        public ControllerType type { get; }
        public string name { get; }
        public string hardwareName { get { return name; } }
        public string hardwareIdentifier { get { return name; } }

        internal Controller(ControllerType type, string name) {
            this.type = type;
            this.name = name;
        }
    }

    public sealed class Joystick : Controller {
        public Guid hardwareTypeGuid { get; }

        private Joystick() : base(ControllerType.Joystick, "Joystick") { }
    }

    public sealed class ControllerStatusChangedEventArgs : EventArgs {
        public ControllerType controllerType { get; }
        /// <summary>
        /// Both properties lack setters, so they always read Keyboard and 0, while Rewired reports
        /// the controller that changed.
        /// </summary>
        public int controllerId { get; }
    }
}

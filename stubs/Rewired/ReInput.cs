// Stand-in for Rewired: the input manager; its players read the engine stand-in's keyboard.
using System;
using System.Collections.Generic;

namespace Rewired {
    public static class ReInput {
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();

        /// <summary>Never raised: no joystick is connected here.</summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        public sealed class PlayerHelper {
            private readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            internal PlayerHelper() { }

            public Player GetPlayer(int playerId) {
                // Any id makes a new player the first time it is asked for, whereas Rewired has
                // only the players defined in its settings.
                if (!byId.TryGetValue(playerId, out Player player)) byId[playerId] = player = new Player(playerId);
                return player;
            }
        }

        public sealed class ControllerHelper {
            internal ControllerHelper() { }

            public IList<Joystick> Joysticks { get; } = Array.Empty<Joystick>();

            public Joystick GetJoystick(int joystickId) { return null; }
        }
    }
}

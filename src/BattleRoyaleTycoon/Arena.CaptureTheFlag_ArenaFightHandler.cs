using UnityEngine;
using CodeMonkey.Utils;
using System.Collections.Generic;

namespace BattleRoyaleTycoon {
    public partial class Arena {

        /// <summary>
        /// Logic for each arena fight when it's a CaptureTheFlag fight
        /// </summary>
        private partial class CaptureTheFlag_ArenaFightHandler : ArenaFightHandler {

            /// <summary>
            /// Deaths never end this mode here. Completion has to come from the flag logic.
            /// </summary>
            protected override void GuestArenaAI_OnDead(V_ObjectLogic_GuestArenaAI deadGuestArenaAI, List<V_ObjectLogic_GuestArenaAI> aliveGuestArenaAIList, List<V_ObjectLogic_GuestArenaAI> deadGuestArenaAIList) {
                // Nothing to do, waiting for the Flag to reach it's target
            }

            public override bool ShouldDropItemOnDeath(V_ObjectLogic_GuestArenaAI guestArenaAI) {
                // Don't drop Item when Guest dies in this Game Mode
                return false;
            }
        }
    }
}

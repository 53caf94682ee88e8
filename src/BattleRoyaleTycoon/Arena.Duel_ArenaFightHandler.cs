/*
 * Duel variant of the fight handler, in which each death counts as a round. After the first death,
 * the survivors play a victory animation whose callback walks every guest back to spawn; once all
 * of them wait there, they respawn together one second later. The second death ends the fight
 * through SingleWinner with the first remaining guest. Items stay with dead guests.
 */
using UnityEngine;
using System;
using CodeMonkey.Utils;
using System.Collections.Generic;

namespace BattleRoyaleTycoon {
    public partial class Arena {

        /// <summary>
        /// Logic for each arena fight when it's a Duel fight
        /// </summary>
        private class Duel_ArenaFightHandler : ArenaFightHandler {
            private GameMode.Duel duelGameMode;

            /// <summary>
            /// One entry per guest, each set to 0 in the constructor.
            /// </summary>
            private Dictionary<V_ObjectLogic_GuestArenaAI, int> guestDeathCountDic;
            /// <summary>
            /// Deaths seen so far, starting at 0.
            /// </summary>
            private int round;

            public Duel_ArenaFightHandler(BuildingQuadrantSystem buildingQuadrantSystem, ItemsHandler itemsHandler, List<V_ObjectLogic_GuestArenaAI> guestArenaAIList, Action onFightCompleteAction, GameMode.Duel duelGameMode, MapUsageQuadrantSystem mapUsageQuadrantSystem, ArenaDesireMap arenaDesireMap, ArenaPlacedItemsHandler arenaPlacedItemsHandler) : base(buildingQuadrantSystem, itemsHandler, guestArenaAIList, onFightCompleteAction, mapUsageQuadrantSystem, arenaDesireMap, arenaPlacedItemsHandler) {
                this.duelGameMode = duelGameMode;

                guestDeathCountDic = new Dictionary<V_ObjectLogic_GuestArenaAI, int>();
                foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in guestArenaAIList) {
                    guestDeathCountDic[guestArenaAI] = 0;
                }
            }

            public override Vector3 GetGuestMoveToPosition(V_ObjectLogic_GuestArenaAI guestArenaAI) {
                return GetRandomFurthestAwayPosition(guestArenaAI.GetPosition());
            }

            protected override void GuestArenaAI_OnDead(V_ObjectLogic_GuestArenaAI deadGuestArenaAI, List<V_ObjectLogic_GuestArenaAI> aliveGuestArenaAIList, List<V_ObjectLogic_GuestArenaAI> deadGuestArenaAIList) {
                round++;
                // The first death sets round to 1 and resets the duel. The second death sets it to
                // 2 and ends the fight.
                if (round < 2) {
                    // Not completed, move back to the spawn so they can attack again
                    Action allGuestsAtSpawnAction = null;
                    // The dead guest's walk to spawn is first in the multicast chain.
                    allGuestsAtSpawnAction += delegate {
                        // Respawn the new Guest at spawn
                        deadGuestArenaAI.GoToRespawnPosition(OnArrivedAtRespawnPosition);
                    };
                    foreach (V_ObjectLogic_GuestArenaAI aliveGuestArenaAI in aliveGuestArenaAIList) {
                        // The local copy gives each lambda its own guest.
                        V_ObjectLogic_GuestArenaAI tmpGuestArenaAI = aliveGuestArenaAI;
                        allGuestsAtSpawnAction += delegate {
                            tmpGuestArenaAI.GoToRespawnPosition(OnArrivedAtRespawnPosition);
                        };
                        // Delegates are immutable, so each survivor's animation receives the chain
                        // as built up to that point. In a one-on-one, the dead guest and then the
                        // survivor walk to spawn when the survivor's animation ends.
                        aliveGuestArenaAI.PlayVictoryAnim(allGuestsAtSpawnAction);
                    }
                } else {
                    // They fought twice, there should only be one alive remaining, the last winner
                    SingleWinner(aliveGuestArenaAIList[0]);
                }
            }

            /// <summary>
            /// Runs on each arrival. Only when every guest in the list reports waiting at spawn
            /// does it schedule Respawn for all of them on a 1 s timer.
            /// </summary>
            private void OnArrivedAtRespawnPosition(V_ObjectLogic_GuestArenaAI arrivedGuestArenaAI) {
                bool allGuestsArrived = true;
                foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in GetGuestArenaAIList()) {
                    if (!guestArenaAI.IsWaitingAtSpawnPosition()) {
                        // One guest not ready
                        allGuestsArrived = false;
                    }
                }
                if (allGuestsArrived) {
                    // Starting from an empty delegate keeps the += chain from beginning at null.
                    Action resurrectAction = delegate {
                        // Nothing right now
                    };
                    foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in GetGuestArenaAIList()) {
                        resurrectAction += guestArenaAI.Respawn;
                    }
                    V_Object.CreateFunctionTimerObject(resurrectAction, 1f);
                }
            }

            public override bool ShouldDropItemOnDeath(V_ObjectLogic_GuestArenaAI guestArenaAI) {
                // Don't drop Item when Guest dies in this Game Mode
                return false;
            }
        }
    }
}

/*
 * Team deathmatch variant. While fewer than two rounds are done, each death checks whether every
 * living guest is on one team. If so, the round counter rises and the survivors' victory animation
 * sends dead and living guests back to spawn, where all respawn together once everyone is waiting.
 * From round 2 on, every death is passed to TestTeamWin. Items stay with dead guests.
 */
using UnityEngine;
using System;
using CodeMonkey.Utils;
using System.Collections.Generic;

namespace BattleRoyaleTycoon {
    public partial class Arena {

        /// <summary>
        /// Logic for each arena fight when it's a TeamDeathmatch fight
        /// </summary>
        private class TeamDeathmatch_ArenaFightHandler : ArenaFightHandler {
            private GameMode.TeamDeathmatch teamDeathMatchGameMode;
            /// <summary>
            /// Team wins so far. Below 2, a win resets the arena; at 2 or more, deaths go to
            /// TestTeamWin.
            /// </summary>
            private int round;

            public TeamDeathmatch_ArenaFightHandler(BuildingQuadrantSystem buildingQuadrantSystem, ItemsHandler itemsHandler, List<V_ObjectLogic_GuestArenaAI> guestArenaAIList, Action onFightCompleteAction, GameMode.TeamDeathmatch teamDeathMatchGameMode, MapUsageQuadrantSystem mapUsageQuadrantSystem, ArenaDesireMap arenaDesireMap, ArenaPlacedItemsHandler arenaPlacedItemsHandler) : base(buildingQuadrantSystem, itemsHandler, guestArenaAIList, onFightCompleteAction, mapUsageQuadrantSystem, arenaDesireMap, arenaPlacedItemsHandler) {
                this.teamDeathMatchGameMode = teamDeathMatchGameMode;
            }

            public override Vector3 GetGuestMoveToPosition(V_ObjectLogic_GuestArenaAI guestArenaAI) {
                return GetRandomFurthestAwayPosition(guestArenaAI.GetPosition());
            }

            protected override void GuestArenaAI_OnDead(V_ObjectLogic_GuestArenaAI deadGuestArenaAI, List<V_ObjectLogic_GuestArenaAI> aliveGuestArenaAIList, List<V_ObjectLogic_GuestArenaAI> deadGuestArenaAIList) {
                // A win in round 0 sets 1 and a win in round 1 sets 2, so from the third fight on,
                // deaths skip the reset.
                if (round >= 2) {
                    TestTeamWin(aliveGuestArenaAIList, deadGuestArenaAIList);
                } else {
                    // Check for team win
                    bool isTeamAlive = true;
                    // Uses the first living guest's team as the reference; any guest on another
                    // team means the fight goes on.
                    ArenaTeam arenaTeam = aliveGuestArenaAIList[0].GetTeam();
                    foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in aliveGuestArenaAIList) {
                        if (guestArenaAI.GetTeam() != arenaTeam) {
                            isTeamAlive = false;
                            break;
                        }
                    }
                    if (isTeamAlive) {
                        // Counted before the reset starts.
                        round++;
                        // One team completed, move back to the spawn so they can attack again

                        Action allGuestsAtSpawnAction = null;
                        // Respawn the dead guests at spawn
                        foreach (V_ObjectLogic_GuestArenaAI deadGuestArenaAI2 in deadGuestArenaAIList) {
                            // The local copy gives each lambda its own dead guest.
                            V_ObjectLogic_GuestArenaAI tmpGuestArenaAI = deadGuestArenaAI2;
                            allGuestsAtSpawnAction += delegate {
                                tmpGuestArenaAI.GoToRespawnPosition(OnArrivedAtRespawnPosition);
                            };
                        }
                        // Move all alive except one to spawn
                        for (int i = 0; i < aliveGuestArenaAIList.Count - 1; i++) {
                            V_ObjectLogic_GuestArenaAI guestArenaAI = aliveGuestArenaAIList[i];
                            guestArenaAI.PlayVictoryAnim(delegate {
                                // Nothing to do
                            });
                            allGuestsAtSpawnAction += delegate {
                                guestArenaAI.GoToRespawnPosition(OnArrivedAtRespawnPosition);
                            };
                        }
                        allGuestsAtSpawnAction += delegate {
                            // The list and the index are read when the chain runs, not when it is
                            // built.
                            aliveGuestArenaAIList[aliveGuestArenaAIList.Count - 1].GoToRespawnPosition(OnArrivedAtRespawnPosition);
                        };
                        // Only the last survivor's animation carries the full chain: dead guests
                        // walk first, then the other survivors, then this guest.
                        aliveGuestArenaAIList[aliveGuestArenaAIList.Count - 1].PlayVictoryAnim(allGuestsAtSpawnAction);
                    }
                }
            }

            /// <summary>
            /// Once all guests report waiting at spawn, everyone respawns at once, with no timer.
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
                    foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in GetGuestArenaAIList()) {
                        guestArenaAI.Respawn();
                    }
                }
            }

            public override bool ShouldDropItemOnDeath(V_ObjectLogic_GuestArenaAI guestArenaAI) {
                // Don't drop Item when Guest dies in this Game Mode
                return false;
            }
        }
    }
}

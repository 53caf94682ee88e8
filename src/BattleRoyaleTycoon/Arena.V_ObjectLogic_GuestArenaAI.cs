/*
 * Declares the per-guest state of a guest fighting inside an arena. This covers the object, item
 * holder, walker and animation components it drives, the Guest it stands for, its exit and spawn
 * positions, team, team sprite and health bar, fight state and target, a 100 ms cooldown,
 * callbacks for death and leaving the arena, and timers for being alive, respawning, shooting and
 * crouching.
 */
using CodeMonkey;
using CodeMonkey.Utils;
using UnityEngine;
using System;


namespace BattleRoyaleTycoon {
    /*
     * ArenaGame
     * A Guest inside an Arena
     * */
    public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic, IQueueBuildingManager_Building {

        private partial class V_ObjectLogic_GuestArenaAI : V_IObjectActiveLogic, V_IDestroySelf, V_IObjectLogic {

            /// <summary>
            /// Fields without an access modifier, here and below, are private by C# default.
            /// </summary>
            V_HealthSystemNumber healthSystemNumber;
            private V_Object parentObject;
            private V_ItemHolder itemHolder;
            private V_ObjectWalkerAnimated objectWalkerAnimated;
            private V_AnimationSystem.V_UnitAnimation unitAnimation;
            private V_ObjectLogic_ComplexUnitAnimation complexUnitAnimation;
            private Guest guest; // The Guest in the Arena
            private Vector3 exitPosition;

            // State
            private State state;
            private FightState fightState;
            private object fightStateObject;
            private ArenaFightHandler arenaFightHandler;

            // Cooldowns
            private V_ICooldown_Class cooldown100ms;

            // Events
            private System.Action<V_ObjectLogic_GuestArenaAI> onDeadAction;
            private System.Action<V_ObjectLogic_GuestArenaAI> onLeftArenaAction;

            private Vector3 spawnPosition;
            private Vector3 spawnPositionMoveTo;
            private ArenaTeam team;
            private World_Sprite teamSprite;
            private World_Bar healthBar;
            private Vector3 moveToPosition;
            private Item equipItem;

            // Safety
            private float SAFETY_AUTO_DIE_TIMER = 0f;
            private const float SAFETY_AUTO_DIE_TIMER_MAX = 60f;

            float normalWalkerSpeed;
            public float aliveTimer;
            float respawnTimer;
            float shootingTimer;
            Vector3 combatRollDir;
            float combatRollSpeed;
            ArenaPlacedItem arenaPlacedItem;
            float crouchTimer;

            V_Object debugTextObject;
            string debugText;
            V_ObjectLogic_GuestArenaAI fightTarget;
        }
    }
}

/*
 * Holds the arena's save layout, the guest fighter logic for leaving, taking damage, dying and
 * rolling away when hurt, the worker logic that walks in and carries out clean-up and set-up
 * orders, and the enums the arena shares. A worker is a small state machine. Its `state` field,
 * the pending `onWalkedIn` action and the cooldown pair decide what `Update` does. Clean-up and
 * set-up each loop: the worker requests an order, executes it, and requests again when the order
 * ends. When no order is given, the worker waits half a second and then requests again.
 */
using System;
using System.Linq;
using CodeMonkey.Utils;
using UnityEngine;

namespace BattleRoyaleTycoon {
    /*
     * Arena
     * */
    public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic, IQueueBuildingManager_Building {

        /// <summary>
        /// Each string field holds the save text of another part of the arena, so one arena save
        /// nests all of them alongside the two positions.
        /// </summary>
        [System.Serializable]
        private struct SaveObject {
            public Vector3 entrancePosition;
            public Vector3 exitPosition;

            public string arenaSpawnPositionsSave;
            public string itemsHandlerSave;
            public string gameModeSave;
            public string workersSave;
            public string arenaPlacedItemsHandlerSave;
            public string environmentHandlerSave;
            public string assistantSave;
        }


        /*
         * Represents a Guest in the Arena. All Guests have this component
         * */
        private partial class V_ObjectLogic_GuestArenaAI : V_IObjectActiveLogic, V_IDestroySelf {

            private enum FightState {
                MovingToPosition,
                AttackingTarget,
                MovingToGrabObject,
                Busy,
                Shooting,
                CombatRoll,
            }

            public class OnShootEventArgs : EventArgs {
                public Vector3 shootTargetPosition;
            }



            /// <summary>
            /// The equipped item is dropped before the walk and idle animations switch to bare
            /// hands. The complex animation is made inactive so the walker's animations play.
            /// `onLeftArenaAction` runs only from the arrival callback, so it fires once the guest
            /// reaches `exitPosition`.
            /// </summary>
            public void LeaveArena() {
                complexUnitAnimation.StandInstant();
                if (healthBar != null) {
                    healthBar.DestroySelf();
                    healthBar = null;
                }
                state = State.Leaving;
                if (teamSprite != null) {
                    teamSprite.DestroySelf();
                }

                DropEquipItem();

                objectWalkerAnimated.SetWalkAnimType(V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Walk"));
                objectWalkerAnimated.SetIdleAnimType(V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Idle"));

                complexUnitAnimation.SetInactive();
                objectWalkerAnimated.SetSpeed(normalWalkerSpeed);
                objectWalkerAnimated.MoveTo(exitPosition, 1f, null, delegate (Vector3 vec) {
                    onLeftArenaAction(this);
                });
            }

            public bool IsCrouching() {
                return complexUnitAnimation.IsCrouching();
            }

            public bool IsStanding() {
                return complexUnitAnimation.IsStanding();
            }

            private void PlayIdleAnim() {
                objectWalkerAnimated.PlayAnimIdle();
            }

            /// <summary>
            /// The guest retaliates only when it has no target yet and the attacker is not null.
            /// The target is still set during a combat roll, even though the roll skips the damage.
            /// </summary>
            public void Damage(V_Object attacker, int damage) {
                if (fightTarget == null && attacker != null) {
                    TrySetFightTarget(attacker.GetLogic<V_ObjectLogic_GuestArenaAI>());
                }

                if (fightState == FightState.CombatRoll) {
                    // Invincible when combat rolling
                } else {
                    healthSystemNumber.Damage(attacker, damage);
                }
            }

            public bool IsDead() {
                return healthSystemNumber.IsDead();
            }

            /// <summary>
            /// The order is: stop moving, mark dead, maybe drop the item, then force the lying
            /// animation. The health bar is hidden rather than destroyed. `onDeadAction` runs last,
            /// after the guest already looks dead.
            /// </summary>
            private void HealthSystemNumber_OnDead(object sender, V_IHealthSystemNumber_Class.OnDeadEventArgs e) {
                objectWalkerAnimated.StopMoving();
                state = State.Dead;


                if (arenaFightHandler.ShouldDropItemOnDeath(this)) {
                    DropEquipItem();

                    objectWalkerAnimated.SetWalkAnimType(V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Walk"));
                    objectWalkerAnimated.SetIdleAnimType(V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Idle"));
                }
                
                

                complexUnitAnimation.SetInactive();
                unitAnimation.PlayAnimForced(V_AnimationSystem.UnitAnim.GetUnitAnim("LyingUp"), 1f, null);

                if (healthBar != null) {
                    healthBar.Hide();
                }

                onDeadAction(this);
            }

            /// <summary>
            /// The bar is resized from the health ratio. The roll starts only while standing, once
            /// the ratio falls to 0.5 or lower. For example, 100 max health hit down to 50 gives
            /// 0.5 and starts the roll.
            /// </summary>
            private void HealthSystemNumber_OnDamaged(object sender, V_IHealthSystemNumber_Class.OnDamagedEventArgs e) {
                if (healthBar != null) {
                    healthBar.SetSize(healthSystemNumber.GetHealthRatio());
                }

                Sound_Manager.Sound sound_Arena_GuestHit = Sound_Manager.Sound.Arena_GuestHit;

                Sound_Manager.PlaySound(sound_Arena_GuestHit, GetPosition(), null);

                if (healthSystemNumber.GetHealthRatio() <= 0.5f && IsStanding()) {
                    // Start Combat Roll
                    complexUnitAnimation.CrouchInstant();
                    // Entering the roll resets the crouch timer, drops the current target and
                    // picks a random roll direction at speed 250. The roll's `fightState` then
                    // blocks incoming damage in `Damage`.
                    crouchTimer = 0f;
                    fightState = FightState.MovingToPosition;
                    fightTarget = null;
                    complexUnitAnimation.SetInactive();
                    combatRollDir = UtilsClass.GetRandomDir();
                    combatRollSpeed = 250f;
                    unitAnimation.PlayAnimForced(UnitAnimTypeEnum.dBareHands_Roll, combatRollDir, 1f, delegate {
                    });
                    fightState = FightState.CombatRoll;

                    //move to next health pack
                    TryLookForHealth();
                }
            }

            private void HealthSystemNumber_OnHeal(object sender, V_IHealthSystemNumber_Class.OnHealEventArgs e) {
                if (healthBar != null) {
                    healthBar.SetSize(healthSystemNumber.GetHealthRatio());
                }
            }

            /// <summary>
            /// Only the debug text object is destroyed here; nothing else is released.
            /// </summary>
            public void DestroySelf() {
                if (debugTextObject != null) {
                    debugTextObject.DestroySelf();
                }
            }

            /// <summary>
            /// Groups what a grab move needs: where the object is, how close counts as reached,
            /// what to do on grabbing, and a test that can cancel the grab.
            /// </summary>
            private struct MoveToGrabObject_Fields {
                public Vector3 objectPosition;
                public float grabDistance;
                public Action<V_ObjectLogic_GuestArenaAI> onGrabAction;
                public Func<V_ObjectLogic_GuestArenaAI, bool> testCancelGrab;
            }

            private enum State {
                Idle,
                MovingToSpawnPosition,
                WaitingAtSpawnPosition,
                Fighting,
                Animating,
                Dead,
                Leaving,
                Winning,
                Respawning,
            }
        }



        /*
         * Represents a Worker assigned to the Arena
         * */
        private class V_ObjectLogic_WorkerArenaAI : V_IObjectActiveLogic, V_IDestroySelf {

            /// <summary>
            /// `None` is set when a walk to the worker entrance arrives. `Busy` covers walking in
            /// and running orders. `WaitingForCooldown` is the only state `Update` acts on.
            /// </summary>
            private enum State {
                None,
                Idle,
                MovingToIdlePosition,
                Busy,
                WaitingForCooldown,
            }

            private V_Object parentObject;
            private V_ItemHolder itemHolder;
            private V_ObjectWalkerAnimated objectWalkerAnimated;
            private V_AnimationSystem.V_UnitAnimation unitAnimation;
            private State state;
            private Vector3 idlePosition;
            private CleanUpHandler cleanUpHandler;
            private SetUpHandler setUpHandler;
            private V_ICooldown cooldown;
            private Action cooldownAction;
            private Action onWalkedIn;

            private V_Object debugTextObject;
            /// <summary>
            /// A cleaned-up item with at least this durability fraction gets a 200-tick busy timer
            /// at the armory. For example, 0.55 gets the timer and 0.3 does not.
            /// </summary>
            private float setItemBusyMinDurability = 0.4f;

            public V_ObjectLogic_WorkerArenaAI(V_Object parentObject, V_ItemHolder itemHolder, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation) {
                this.itemHolder = itemHolder;
                this.parentObject = parentObject;
                this.objectWalkerAnimated = objectWalkerAnimated;
                this.unitAnimation = unitAnimation;
                state = State.None;
            }

            public V_Object GetParentObject() {
                return parentObject;
            }

            /// <summary>
            /// When the cooldown elapses, `cooldownAction` restores the state saved by
            /// `SetCooldownAction` and runs the queued request.
            /// </summary>
            public void Update(float deltaTime) {
                switch (state) {
                    case State.Idle:
                        break;
                    case State.Busy:
                        break;
                    case State.WaitingForCooldown:
                        if(cooldown.TryUpdateAutoReset(deltaTime)) {
                            cooldownAction();
                        }
                        break;
                }
            }

            public void UpdateAsSuperLogicActive(float deltaTime) {
                Update(deltaTime);
            }

            /// <summary>
            /// Nothing runs while inactive, so a pending cooldown pauses until the logic is active
            /// again.
            /// </summary>
            public void UpdateAsSuperLogicInactive(float deltaTime) {
            }

            public Vector3 GetPosition() {
                return parentObject.GetPosition();
            }

            public bool IsIdle() {
                return state == State.Idle;
            }


            public void SetIdlePosition(Vector3 idlePosition) {
                this.idlePosition = idlePosition;
            }

            /// <summary>
            /// Any current walk stops first. On arrival the state becomes `None` before the stored
            /// action runs. If the walk cannot continue, the action still runs but the state stays
            /// `Busy`.
            /// </summary>
            public void GoToWorkerEntrance(Vector3 targetPosition, Action onArrivedAtTargetPosition) {
                objectWalkerAnimated.StopMoving();
                state = State.Busy;
                // Kept until the worker is in; a set-up begun meanwhile is added to it (StartSetUp).
                onWalkedIn = onArrivedAtTargetPosition;
                objectWalkerAnimated.MoveTo(targetPosition, 1.0f, null, delegate (Vector3 vec) {
                    state = State.None;
                    WalkedIn();
                }, delegate (Vector3 vec) {
                    // Unable to move next target
                    WalkedIn();
                });
            }

            /// <summary>
            /// The field is cleared before the call, so `StartSetUp` sees the worker as already in
            /// and each action runs once.
            /// </summary>
            private void WalkedIn() {
                Action action = onWalkedIn;
                onWalkedIn = null;
                action();
            }

            public void GoToIdlePosition() {
                state = State.MovingToIdlePosition;
                objectWalkerAnimated.MoveTo(idlePosition, 1.0f, null, delegate (Vector3 position) {
                    // Reached
                    state = State.Idle;
                }, null);
            }

            /// <summary>
            /// Unlike `GoToIdlePosition`, the state is unchanged during the walk. The callback runs
            /// only after the state becomes `Idle`.
            /// </summary>
            public void ExecuteOrder_BackToIdle(Action onSetStateIdleAction) {
                objectWalkerAnimated.MoveTo(idlePosition, 1.0f, null, delegate (Vector3 position) {
                    // Reached Idle
                    state = State.Idle;
                    onSetStateIdleAction();
                }, null);
            }

            /*
             * Clean Up Order
             * */
            public void StartCleanUp(CleanUpHandler cleanUpHandler) {
                this.cleanUpHandler = cleanUpHandler;
                state = State.Busy;
                RequestCleanUpOrder();
            }

            private void RequestCleanUpOrder() {
                cleanUpHandler.RequestOrder(this);
            }

            /// <summary>
            /// A null task means nothing to do now, so the worker retries after a 0.5 s cooldown.
            /// Unmatched task types only log an error and end the loop.
            /// </summary>
            public void ExecuteOrder(CleanUpHandler.Task task) {
                if (task == null) {
                    ExecuteOrder_WaitToRequestAnotherCleanUpOrder();
                    return;
                }
                if (task is CleanUpHandler.Task.BloodOnFloor) {
                    ExecuteOrder(task as CleanUpHandler.Task.BloodOnFloor);
                    return;
                }
                if(task is CleanUpHandler.Task.ItemOnFloor) {
                    ExecuteOrder(task as CleanUpHandler.Task.ItemOnFloor);
                    return;
                }
                Debug.LogError("Unknown task type! " + task);
            }

            private void ExecuteOrder_WaitToRequestAnotherCleanUpOrder() {
                SetCooldownAction(RequestCleanUpOrder);
            }

            /// <summary>
            /// The broom animation plays twice, facing down-left or down-right at random. Only then
            /// is the blood removed and the next order requested.
            /// </summary>
            private void ExecuteOrder(CleanUpHandler.Task.BloodOnFloor bloodOnFloor) {
                objectWalkerAnimated.MoveTo(bloodOnFloor.position, delegate {
                    // Clean up Blood
                    Vector3 dir = UnityEngine.Random.Range(0, 2) == 0 ? new Vector3(-1f, -1f) : new Vector3(1F, -1f);
                    unitAnimation.PlayAnimForced(UnitAnimTypeEnum.Worker_BroomClean, dir, 1f, delegate {
                        unitAnimation.PlayAnimForced(UnitAnimTypeEnum.Worker_BroomClean, dir, 1f, delegate {
                            bloodOnFloor.CleanUp();
                            RequestCleanUpOrder();
                        });
                    });
                }, 2f);
            }

            /// <summary>
            /// The item is carried from where it lies to the task's position and returned to the
            /// armory as available. A busy timer is added only when durability is high enough.
            /// </summary>
            private void ExecuteOrder(CleanUpHandler.Task.ItemOnFloor itemOnFloor) {
                objectWalkerAnimated.MoveTo(itemOnFloor.item.GetPosition(), delegate {
                    // Grab Item
                    unitAnimation.PlayAnimForced(UnitAnimTypeEnum.dBareHands_Grab,
                        (itemOnFloor.item.GetPosition() - GetPosition()).normalized, 1f, delegate {
                            itemOnFloor.item.GrabItem(itemHolder);
                            objectWalkerAnimated.MoveTo(itemOnFloor.position, delegate {
                                // Drop Item
                                itemOnFloor.item.DropItem(itemOnFloor.position);
                                itemOnFloor.item.location = Item.Location.Armory;
                                itemOnFloor.item.SetAvailable(true);
                                if (itemOnFloor.item.GetParkItem().GetVItem().GetDurabilityPercent() >= setItemBusyMinDurability) {
                                    itemOnFloor.item.GetParkItem().SetBusyCannotBeTransportedTickTimer(200);
                                }
                                RequestCleanUpOrder();
                            }, 0.5f);
                        });
                }, 0.5f);
            }


            public void StartSetUp(SetUpHandler setUpHandler) {
                this.setUpHandler = setUpHandler;
                // A worker still walking in begins once in: stopped here, it would take the arena's
                // pathfinding at the park gate, outside the arena, and never reach it.
                if (onWalkedIn != null) {
                    // Multicast delegates run in order, so the set-up starts after the original
                    // arrival action has run.
                    onWalkedIn += () => { state = State.Busy; RequestSetUpOrder(); };
                    return;
                }
                objectWalkerAnimated.StopMoving();
                state = State.Busy;
                RequestSetUpOrder();
            }

            private void RequestSetUpOrder() {
                setUpHandler.RequestOrder(this);
            }

            public void ExecuteOrder(SetUpHandler.Task task) {
                if (task == null) {
                    ExecuteOrder_WaitToRequestAnotherSetUpOrder();
                    return;
                }
                if (task is SetUpHandler.Task.ItemToPosition) {
                    ExecuteOrder(task as SetUpHandler.Task.ItemToPosition);
                    return;
                }
                Debug.LogError("Unknown task type! " + task);
            }

            /// <summary>
            /// The worker walks back to its idle spot while the 0.5 s cooldown runs, then requests
            /// again.
            /// </summary>
            private void ExecuteOrder_WaitToRequestAnotherSetUpOrder() {
                objectWalkerAnimated.MoveTo(idlePosition);
                SetCooldownAction(RequestSetUpOrder);
            }

            /// <summary>
            /// This is the reverse of clean-up. Once grabbed, the item is made unavailable, its
            /// busy timer is cleared and its location is set to `Arena`, before it is carried to
            /// the set-up spot.
            /// </summary>
            private void ExecuteOrder(SetUpHandler.Task.ItemToPosition itemToPosition) {
                objectWalkerAnimated.MoveTo(itemToPosition.item.GetPosition(), delegate {
                    // Grab Item
                    unitAnimation.PlayAnimForced(UnitAnimTypeEnum.dBareHands_Grab,
                        (itemToPosition.item.GetPosition() - GetPosition()).normalized, 1f, delegate {
                            itemToPosition.item.GrabItem(itemHolder);
                            itemToPosition.item.SetAvailable(false);
                            itemToPosition.item.GetParkItem().ClearBusyCannotBeTransportedTickTimer();
                            itemToPosition.item.location = Item.Location.Arena;
                            objectWalkerAnimated.MoveTo(itemToPosition.position, delegate {
                                // Drop Item
                                itemToPosition.item.DropItem(itemToPosition.position);
                                RequestSetUpOrder();
                            }, 0.5f);
                        });
                }, 5f);
            }

            public void DestroySelf() {
                if (debugTextObject != null) {
                    debugTextObject.DestroySelf();
                }
            }

            private void SetCooldownAction(Action action) {
                SetCooldownAction(.5f, action);
            }

            /// <summary>
            /// The current state is captured so the cooldown can restore it, for example `Busy`
            /// after waiting. A new call replaces any pending cooldown and its action.
            /// </summary>
            private void SetCooldownAction(float cooldownTime, Action action) {
                State currentState = state;
                cooldown = new V_ICooldown_Class(cooldownTime);
                cooldownAction = () => {
                    state = currentState;
                    action();
                };
                state = State.WaitingForCooldown;
            }

            /// <summary>
            /// Only the held items are dropped; state and handlers are left as they are.
            /// </summary>
            public void GetFiredFromBuilding() {
                // Worker gets fired from the Arena
                // Drop all his items
                itemHolder.DropAllItems();
            }
        }




        public enum ArenaLayout {
            Any,
            /// <summary>
            /// `None` shares the value of `Any`, so both names compare equal.
            /// </summary>
            None = Any,
            Open,
            Balanced,
            Closed,
        }

        public enum ArenaSize {
            Any,
            None = Any,
            Small,
            Medium,
            Large,
        }

        public enum ArenaTeam {
            None,
            Red,
            Blue,
            Green,
            Yellow,
            Brawler,
        }

        public interface IArenaBuilding {
            bool IsWalkable();
            bool CanShootOver();
            bool CanShootCrouch();
        }

        private enum State {
            WaitingForWorkers,
            WaitingForItems,
            SetUp,
            WaitingForGuests,
            Ready,
            Active,
            GuestsLeaving,
            CleanUp,
        }

    }
}

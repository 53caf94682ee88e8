/*
 * Drives one guest through an arena match as a two-level state machine: an outer State covers
 * spawning, respawning, fighting and winning, and while Fighting an inner FightState is advanced
 * on each Update tick. BeginArenaFight supplies the arena fight handler, which this logic queries
 * for wander targets, enemies in range, items, line of sight and hit chance. Movement and poses go
 * through the complex unit animation logic. Many transitions happen later in callbacks (grab
 * finished, arrival, animation end, FunctionUpdater timers), so a fightState set now can be
 * overwritten when one fires. Shots are reported through the OnShoot events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;
using CodeMonkeyRewiredInput;
using Park.BuildingsHandlers;
using Park.BuildingsHandlers.QueueBuilding;
using Park.BuildingsHandlers.QueueBuilding.QueueBuildingMoveToDefault;
using V_AnimationSystem;

namespace BattleRoyaleTycoon {

    /*
     * Arena is based on a Queue, like the Rides
     * */
    public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic, IQueueBuildingManager_Building {

        private partial class V_ObjectLogic_GuestArenaAI : V_IObjectActiveLogic, V_IDestroySelf {

            /// <summary>
            /// Raised once per shot with the final aim point: the target's position on a hit, or a
            /// randomly offset point on a miss.
            /// </summary>
            public event EventHandler<OnShootEventArgs> OnShoot;
            /// <summary>
            /// Raised 3 to 6 times per shotgun shot, before OnShoot, each with a scattered landing
            /// point; these events carry only a position and deal no damage.
            /// </summary>
            public event EventHandler<OnShootEventArgs> OnShootExtraBullets; // Shotgun extra bullets

            /// <summary>
            /// Stores the collaborators and looks up the complex animation logic on the same parent
            /// object. It starts in Idle with a 100 HP health system and a world-space health bar,
            /// hooks the health events, and sets bare-hands walk and idle animations. It reads the
            /// walker's original speed before forcing it to 30.
            /// </summary>
            public V_ObjectLogic_GuestArenaAI(V_Object parentObject, V_ItemHolder itemHolder,
                V_ObjectWalkerAnimated objectWalkerAnimated,
                V_AnimationSystem.V_UnitAnimation unitAnimation, Guest guest,
                Vector3 exitPosition, Action<V_ObjectLogic_GuestArenaAI> onLeftArenaAction) {
                this.parentObject = parentObject;
                this.itemHolder = itemHolder;
                this.objectWalkerAnimated = objectWalkerAnimated;
                this.unitAnimation = unitAnimation;
                this.guest = guest;
                this.exitPosition = exitPosition;
                this.onLeftArenaAction = onLeftArenaAction;
                complexUnitAnimation = parentObject.GetLogic<V_ObjectLogic_ComplexUnitAnimation>();

                // Stays Idle until SetSpawnPosition or BeginArenaFight moves it on.
                state = State.Idle;
                // Shared throttle for the fight handler queries below. It only advances inside the
                // Fighting state and is reset at the end of each Fighting tick.
                cooldown100ms = new V_ICooldown_Class(.2f, true);
                // Read before SetSpeed(30f) overwrites it, so the walker's original speed is still
                // known.
                normalWalkerSpeed = objectWalkerAnimated.GetSpeed();
                objectWalkerAnimated.SetSpeed(30f);

                int maxHealth = 100;
                healthSystemNumber = new V_HealthSystemNumber(maxHealth);
                // Parented to the guest's transform, 10 units above it and 20x2 in size, with a
                // sorting order taken from the spawn-time position.
                healthBar = new World_Bar(parentObject.GetLogic<V_IObjectTransform>().GetTransform(), new Vector3(0, 10), new Vector3(20, 2), MyUtils.GetColorFromString("454343FF"), Color.red, 1f, World_Bar.GetSortingOrder(GetPosition(), 50, 5000), new World_Bar.Outline { color = Color.black, size = .5f });
                // Calls to Damage and Heal on the health system, including the ones below, reach
                // this object through these handlers.
                healthSystemNumber.OnDead += HealthSystemNumber_OnDead;
                healthSystemNumber.OnDamaged += HealthSystemNumber_OnDamaged;
                healthSystemNumber.OnHeal += HealthSystemNumber_OnHeal;

                objectWalkerAnimated.SetWalkAnimType(UnitAnimType.GetUnitAnimType("dBareHands_Walk"));
                objectWalkerAnimated.SetIdleAnimType(UnitAnimType.GetUnitAnimType("dBareHands_Idle"));
            }

            public V_Object GetParentObject() {
                return parentObject;
            }

            /// <summary>
            /// Only the Respawning and Fighting states do work per tick; every other State is
            /// changed by callbacks or by public calls from the arena.
            /// </summary>
            public void Update(float deltaTime) {
                // aliveTimer pauses while dead or waiting to respawn, so it measures time spent
                // alive in the fight.
                if (state != State.Dead && state != State.Respawning) {
                    aliveTimer += deltaTime;
                }

                switch (state) {
                    case State.Idle:
                        break;
                    case State.MovingToSpawnPosition:
                        break;
                    case State.WaitingAtSpawnPosition:
                        break;
                    case State.Respawning:
                        respawnTimer -= deltaTime;
                        // Dead is set before Respawn so the guest stays inert, with aliveTimer
                        // paused, while it walks back to spawn; Respawn's arrival callback is what
                        // sets Fighting.
                        if (respawnTimer <= 0) {
                            state = State.Dead;
                            Respawn();
                        }
                        break;
                    case State.Fighting:
                        cooldown100ms.Update(deltaTime);
                        // Crouch time adds up across ticks; once it reaches 5 seconds the unit is
                        // stood up instantly so it cannot stay stuck crouching.
                        if (IsCrouching()) {
                            // Is crouching
                            crouchTimer += deltaTime;
                            if (crouchTimer >= 5f) {
                                // Is crouching and bugged, stand up
                                complexUnitAnimation.StandInstant();
                            }
                        }
                        switch (fightState) {
                            case FightState.Busy:
                                // Play any animation, wait for it to complete
                                break;
                            case FightState.MovingToGrabObject:
                                // Move to grab object, cancel it anytime by going to MoveToPosition
                                MoveToGrabObject_Fields moveToGrabObjectFields = (MoveToGrabObject_Fields)fightStateObject;
                                // Each tick re-tests the distance, and the unit keeps walking and
                                // stays cancellable until it is within grabDistance.
                                if (Vector3.Distance(GetPosition(), moveToGrabObjectFields.objectPosition) <= moveToGrabObjectFields.grabDistance) {
                                    // Arrived at grab position
                                    fightState = FightState.Busy;
                                    complexUnitAnimation.StopMoving();
                                    complexUnitAnimation.PlayAnimGrabItem(moveToGrabObjectFields.objectPosition,
                                        () => { // On grab complete
                                            // The guest can die while the grab animation plays;
                                            // returning here keeps the death handling from being
                                            // overwritten with MovingToPosition.
                                            if (IsDead()) {
                                                return;
                                            }
                                            fightState = FightState.MovingToPosition;
                                            // fightState is reset before the callback runs, so the
                                            // grab action is free to move the guest into another
                                            // fight state.
                                            moveToGrabObjectFields.onGrabAction(this);
                                        }
                                    );
                                } else {
                                    // Not yet arrived
                                    complexUnitAnimation.MoveTo(moveToGrabObjectFields.objectPosition);
                                    // Extra function to test to cancel grab
                                    if (moveToGrabObjectFields.testCancelGrab(this)) {
                                        // Cancel grab
                                        fightState = FightState.MovingToPosition;
                                    }
                                }
                                break;
                            case FightState.MovingToPosition:
                                // Moving to a position on the arena
                                SAFETY_AUTO_DIE_TIMER += deltaTime;
                                // The stuck timer only grows in MovingToPosition and is cleared by
                                // Respawn and BeginArenaFight. Once over the limit, random damage
                                // of 1 to 49 is applied on every tick until the guest dies.
                                if (SAFETY_AUTO_DIE_TIMER >= SAFETY_AUTO_DIE_TIMER_MAX) {
                                    // Auto kill bot, stuck for too long
                                    Damage(null, UnityEngine.Random.Range(1, 50));
                                } else {
                                    // Test Health
                                    if (TryLookForHealth()) {
                                        // Priority order is health, then enemy, then weapon, then
                                        // offensive utility, then wandering. Each check returns
                                        // true once it has taken over movement, and that ends this
                                        // tick.
                                        break;
                                    }

                                    // Test looking for target
                                    if (LookForTarget()) {
                                        break;
                                    }

                                    // Test grab item
                                    if (LookForItem()) {
                                        break;
                                    }

                                    // Test offensive utility
                                    if (TryLookForOffensiveItems()) {
                                        break;
                                    }

                                    // Keeps walking toward the current wander point; the 1f
                                    // argument is passed on to the animation logic's timed move.
                                    complexUnitAnimation.MoveToTestTimer(moveToPosition, 1f); // Slightly faster
                                    // Within 10 units of the wander point, a new one is requested
                                    // from the fight handler and walking starts at once.
                                    if (Vector3.Distance(GetPosition(), moveToPosition) < 10f) {
                                        // Arrived at position, get new one
                                        GetNewMoveToPosition();
                                        complexUnitAnimation.MoveTo(moveToPosition);
                                    }
                                }
                                break;
                            case FightState.AttackingTarget:
                                // Fighting
                                if (!HasEquipItem()) {
                                    // No item
                                    fightTarget = null;
                                    // Losing the weapon (for example after DropEquipItem) drops
                                    // the target, and the guest returns to wandering so
                                    // LookForItem can re-arm it.
                                    complexUnitAnimation.SetIsAimingWeapon(false);
                                    fightState = FightState.MovingToPosition;
                                    break;
                                }
                                // Has item
                                if (fightTarget == null || fightTarget.IsDead()) {
                                    complexUnitAnimation.SetIsAimingWeapon(false); // Drop aiming while trying next kill
                                    fightState = FightState.MovingToPosition; // Enemy target dead, move around again
                                    break;
                                }
                                // Target not dead
                                bool canSight = true;

                                // Test offensive utility
                                if (TryLookForOffensiveItems()) {
                                    // Found a utility, stop aiming
                                    canSight = false;
                                }

                                // Line of sight uses CanShootOver for a standing target and
                                // CanShootCrouch for a crouching one. Losing a standing target
                                // drops it and picks a new wander point; losing a crouching one
                                // keeps the target and closes in.
                                if (fightTarget.IsStanding()) {
                                    // Target is standing up
                                    if (!arenaFightHandler.CanShootOver(GetPosition(), fightTarget.GetPosition())) {
                                        // Cant see target
                                        fightTarget = null;
                                        complexUnitAnimation.SetIsAimingWeapon(false); // Drop aiming while trying next kill
                                        GetNewMoveToPosition();
                                        fightState = FightState.MovingToPosition; // Target out of sight, move around again
                                        break;
                                    }
                                } else {
                                    // Target is crouching
                                    if (!arenaFightHandler.CanShootCrouch(GetPosition(), fightTarget.GetPosition())) {
                                        // Cant see target
                                        if (canSight) {
                                            // Move to target if we can sight
                                            complexUnitAnimation.SetTargetPosition(fightTarget.GetPosition());
                                            complexUnitAnimation.MoveToTestTimer(fightTarget.GetPosition(), 1f); // Slightly faster
                                        }
                                        break;
                                    }
                                }
                                // Range, fire rate and damage all come from the equipped item's
                                // type, so equipItem must be non-null here, which the check above
                                // ensures.
                                float weaponRange = V_Item.GetWeaponRange(equipItem.GetItemType());
                                if (Vector3.Distance(GetPosition(), fightTarget.GetPosition()) <= weaponRange) {
                                    // In Shooting Range
                                    if (canSight) {
                                        // Stop if we can sight
                                        complexUnitAnimation.StopMoving();
                                    }
                                    // Pellets get a direction rotated by up to 10 either way and a
                                    // length of the target distance plus -20 to 30. For a target
                                    // 50 away, each pellet lands between 30 and 80 units out along
                                    // its own direction.
                                    if (V_Item.IsShotgun(equipItem.GetItemType())) {
                                        // Shoot Shotgun extra bullets
                                        int bulletCount = UnityEngine.Random.Range(3, 7);
                                        for (int i = 0; i < bulletCount; i++) {
                                            Vector3 shotgunBulletDir = (fightTarget.GetPosition() - GetPosition()).normalized;
                                            shotgunBulletDir = UtilsClass.ApplyRotationToVector(shotgunBulletDir, UnityEngine.Random.Range(-10f, 10f));
                                            Vector3 shotgunShootTargetPosition = GetPosition() + shotgunBulletDir * (Vector3.Distance(GetPosition(), fightTarget.GetPosition()) + UnityEngine.Random.Range(-10f - 10f, 10f + 20f));

                                            OnShootExtraBullets?.Invoke(this, new OnShootEventArgs {
                                                shootTargetPosition = shotgunShootTargetPosition
                                            });
                                        }
                                    }
                                    Vector3 shootTargetPosition = fightTarget.GetPosition();
                                    complexUnitAnimation.SetTargetPosition(shootTargetPosition);
                                    // Sets how long the Shooting state lasts; a fire rate of 0.5
                                    // gives a wait between 0.45 and 0.55 seconds.
                                    shootingTimer = V_Item.GetWeaponFireRate(equipItem.GetItemType()) * UnityEngine.Random.Range(.9f, 1.1f); // Slight fire rate randomness
                                    // The handler gives a percentage, and TestChance rolls it
                                    // against 100. A shotgun still makes just this one roll, so
                                    // its extra pellets never add damage.
                                    int chance = arenaFightHandler.GetTargetHitChance(fightTarget, equipItem.GetItemType());

                                    if (MyUtils.TestChance(chance, 100)) {
                                        // Hit!
                                        fightTarget.Damage(parentObject, V_Item.GetWeaponDamage(equipItem.GetItemType()));
                                    } else {
                                        // Miss
                                        // ShootTargetPosition is stated later outside this if check, Random miss, slightly adjust
                                        Vector3 missDir = (fightTarget.GetPosition() - GetPosition()).normalized;
                                        missDir = UtilsClass.ApplyRotationToVector(missDir, UnityEngine.Random.Range(-8f, 8f));
                                        // A miss aims up to 8 degrees off the line to the target,
                                        // with its length changed by up to 20 units, so the tracer
                                        // lands near the target but not on it.
                                        shootTargetPosition = GetPosition() + missDir * (Vector3.Distance(GetPosition(), fightTarget.GetPosition()) + UnityEngine.Random.Range(-20f, 20f));
                                    }

                                    // The shoot animation's completion callback is empty; the
                                    // return to AttackingTarget comes only from shootingTimer
                                    // counting down in the Shooting case.
                                    fightState = FightState.Shooting;
                                    complexUnitAnimation.Shoot(shootTargetPosition, () => {
                                        // On Shoot complete
                                    });

                                    OnShoot?.Invoke(this, new OnShootEventArgs {
                                        shootTargetPosition = shootTargetPosition
                                    });
                                } else {
                                    // Move into shooting range
                                    if (canSight) {
                                        // Move if we can sight
                                        complexUnitAnimation.SetTargetPosition(fightTarget.GetPosition());
                                        complexUnitAnimation.MoveToTestTimer(fightTarget.GetPosition(), 1f); // Slightly faster
                                    }
                                }
                                break;
                            case FightState.Shooting:
                                // Waiting for shot to complete
                                shootingTimer -= deltaTime;
                                if (shootingTimer <= 0) {
                                    // Completed shot
                                    fightState = FightState.AttackingTarget;
                                }
                                break;
                            case FightState.CombatRoll:
                                // Combat roll
                                Vector3 targetPosition = GetPosition() + combatRollDir * combatRollSpeed * deltaTime;
                                if (arenaFightHandler.CanMoveTo(targetPosition)) {
                                    // Can move
                                    objectWalkerAnimated.SetPosition(targetPosition);
                                }
                                // Speed drops by 7 times itself times deltaTime each tick: at
                                // speed 100 and 0.02 s per tick, it goes to 86 and then about 74.
                                // The roll ends once speed falls to 10 or below.
                                combatRollSpeed -= combatRollSpeed * 7f * deltaTime;
                                if (combatRollSpeed <= 10f) {
                                    // Wait till animation is about to finish to stand up
                                    complexUnitAnimation.PlayAnimForced(UnitAnimEnum.dBareHands_IdleDown);
                                    complexUnitAnimation.SetActive();
                                    complexUnitAnimation.SetWeaponType(GetWeaponType());
                                    complexUnitAnimation.SetIsAimingWeapon(false);
                                    fightState = FightState.MovingToPosition;
                                    fightTarget = null;
                                    // Test if needs health
                                    TryLookForHealth();
                                }
                                break;
                        }

                        // Resetting only at the end of the tick means every query gated by
                        // IsCooldownOver in this tick sees the same window.
                        cooldown100ms.ResetCooldownIfOver();
                        break;
                    case State.Animating:
                        break;
                    case State.Dead:
                        break;
                    case State.Winning:
                        break;
                    case State.Leaving:
                        break;
                }
            }

            /// <summary>
            /// Only the active variant runs the AI; while this logic is inactive, time does not
            /// advance any of its timers.
            /// </summary>
            public void UpdateAsSuperLogicActive(float deltaTime) { Update(deltaTime); }
            public void UpdateAsSuperLogicInactive(float deltaTime) { }

            public Vector3 GetPosition() { return parentObject.GetPosition(); }
            public V_HealthSystemNumber GetHealthSystemNumber() { return healthSystemNumber; }
            public ArenaTeam GetTeam() { return team; }

            /// <summary>
            /// An unarmed guest reports Pistol, so Respawn sets the pistol animation even when no
            /// item is held.
            /// </summary>
            public V_Item.Type GetWeaponType() {
                if (equipItem != null) {
                    return equipItem.GetItemType();
                } else {
                    return V_Item.Type.Pistol;
                }
            }
            private void GetNewMoveToPosition() {
                moveToPosition = arenaFightHandler.GetGuestMoveToPosition(this);
            }
            /// <summary>
            /// External move orders apply only while wandering; in any other fight state they are
            /// ignored.
            /// </summary>
            public void MoveTo(Vector3 moveToPosition) {
                if (fightState == FightState.MovingToPosition) {
                    this.moveToPosition = moveToPosition;
                    complexUnitAnimation.MoveTo(moveToPosition);
                }
            }
            /// <summary>
            /// Needs a weapon and an open cooldown window; the actual switch to attacking goes
            /// through TrySetFightTarget's extra conditions.
            /// </summary>
            private bool LookForTarget() {
                if (HasEquipItem()) {
                    if (cooldown100ms.IsCooldownOver()) {
                        V_ObjectLogic_GuestArenaAI target = arenaFightHandler.GetTargetInRange(this);
                        if (target != null) {
                            return TrySetFightTarget(target);
                        }
                    }
                }
                return false;
            }
            /// <summary>
            /// Only an unarmed guest looks for a weapon. If the item can be grabbed from here, the
            /// guest plays the grab (Busy) and equips it when the grab ends; otherwise it walks
            /// toward the item. Either way it returns true, so wandering is skipped this tick.
            /// </summary>
            private bool LookForItem() {
                if (!HasEquipItem()) {
                    if (cooldown100ms.IsCooldownOver()) {
                        Item arenaItem = arenaFightHandler.GetArenaItemToEquipWithinRangeOfGuest(GetPosition());
                        if (arenaItem != null) {
                            if (arenaFightHandler.CanGrabItem(GetPosition(), arenaItem)) {
                                fightState = FightState.Busy;
                                complexUnitAnimation.StopMoving();
                                complexUnitAnimation.PlayAnimGrabItem(arenaItem.GetPosition(),
                                    () => { // On grab item component
                                        SetEquipItem(arenaItem);
                                        fightState = FightState.MovingToPosition;
                                    }
                                );
                            } else {
                                complexUnitAnimation.MoveTo(arenaItem.GetPosition());
                            }
                            return true;
                        }
                    }
                }
                return false;
            }
            /// <summary>
            /// A health pack is looked for only at or below half health, and only when no placed
            /// item is already claimed. Once a health pack sits in arenaPlacedItem, every call
            /// re-issues the walk to it and returns true, until it is used.
            /// </summary>
            private bool TryLookForHealth() {
                // Test health
                if (arenaPlacedItem == null && healthSystemNumber.GetHealthRatio() <= .5f) {
                    // Health lower than 50%, for the first time
                    if (cooldown100ms.IsCooldownOver()) {
                        // May return null, in which case the next cooldown window tries again.
                        arenaPlacedItem = arenaFightHandler.GetArenaPlacedItemHealthPack(GetPosition());
                    }
                }
                // Test if grab Health
                if (arenaPlacedItem != null && arenaPlacedItem.GetArenaPlacedItemType() == ArenaPlacedItem.Type.HealthPack) {
                    fightTarget = null;
                    fightState = FightState.MovingToPosition;
                    complexUnitAnimation.MoveTo(arenaPlacedItem.GetPosition(), () => {
                        // Arrived at Health Pack
                        if (arenaPlacedItem != null && arenaPlacedItem.GetArenaPlacedItemType() == ArenaPlacedItem.Type.HealthPack) {
                            // Health pack to be safe!
                            arenaPlacedItem.GetUsed(); // Health pack used
                            // 100 matches the maximum set in the constructor, so this restores
                            // full health.
                            healthSystemNumber.Heal(null, 100); // Heal 100%
                            complexUnitAnimation.StandInstant();
                            arenaPlacedItem = null;
                            // Zeroing the cooldown lets LookForTarget query right away instead of
                            // waiting for the next window.
                            cooldown100ms.SetCooldown(0f); // Start looking for target now
                            LookForTarget(); // Try look for target
                        }
                    });
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Uses the same arenaPlacedItem slot as the health pack logic, so a claimed health
            /// pack blocks this search. Claims whose item is no longer available are dropped. Only
            /// a Flashbang makes the guest walk over, and only then does it return true.
            /// </summary>
            private bool TryLookForOffensiveItems() {
                if (arenaPlacedItem == null) {
                    if (cooldown100ms.IsCooldownOver()) {
                        arenaPlacedItem = arenaFightHandler.GetArenaPlacedItemOffensiveUtility(GetPosition());
                    }
                }
                if (arenaPlacedItem != null) {
                    if (!arenaPlacedItem.IsAvailable()) {
                        // Item taken
                        arenaPlacedItem = null;
                    }
                }
                // Test if grab Flashbang
                if (arenaPlacedItem != null && arenaPlacedItem.GetArenaPlacedItemType() == ArenaPlacedItem.Type.Flashbang) {
                    // Move to grab Flashbang
                    complexUnitAnimation.MoveTo(arenaPlacedItem.GetPosition(), () => {
                        // Arrived at Flashbang
                        if (arenaPlacedItem != null) {
                            // Marked used as soon as the guest arrives, before the throw.
                            arenaPlacedItem.GetUsed(); // Flashbang used
                            switch (arenaPlacedItem.GetArenaPlacedItemType()) {
                                case ArenaPlacedItem.Type.Flashbang:
                                    ThrowFlashbang();
                                    break;
                            }
                            arenaPlacedItem = null;
                        }
                    });
                    return true;
                }
                return false;
            }
            /// <summary>
            /// The guest crouches and goes Busy, then throws at the target, or at a random point 50
            /// units away when there is none. The grenade flies at 100 units per second and its
            /// fuse is distance / 100, so it explodes at the aim point: a target 80 away gives a
            /// 0.8 second flight.
            /// </summary>
            private void ThrowFlashbang() {
                // Throw flashbang
                complexUnitAnimation.CrouchInstant();
                fightState = FightState.Busy;
                Vector3 flashbangDirection;
                if (fightTarget != null) {
                    flashbangDirection = fightTarget.GetPosition();
                } else {
                    flashbangDirection = GetPosition() + UtilsClass.GetRandomDir() * 50f;
                }
                Vector3 flashbangPosition = GetPosition();
                Vector3 dir = (flashbangDirection - flashbangPosition).normalized;
                float throwSpeed = 100f;
                float explodeTime = Vector3.Distance(flashbangPosition, flashbangDirection) / throwSpeed;
                World_Sprite flashbangWorldSprite = World_Sprite.Create(flashbangPosition, Vector3.one * 5f, Assets.i.s_Flashbang, Color.white, 500);
                FunctionUpdater.Create(() => {
                    // Flashbang towards direction
                    flashbangPosition += dir * throwSpeed * V_Main.GetDeltaTime(V_Main.UpdateType.Unit);
                    flashbangWorldSprite.SetPosition(flashbangPosition);
                    
                    // Explode
                    explodeTime -= V_Main.GetDeltaTime(V_Main.UpdateType.Unit);
                    // Returning true ends the FunctionUpdater; the state goes to AttackingTarget,
                    // which falls back to wandering on the next tick if there is no live target.
                    if (explodeTime <= 0) {
                        // Explode
                        complexUnitAnimation.StandInstant();
                        fightState = FightState.AttackingTarget;
                        flashbangWorldSprite.DestroySelf();
                        arenaFightHandler.FlashbangExploded(flashbangPosition);
                        return true;
                    }
                    return false;
                });
            }
            /// <summary>
            /// Makes the guest Busy for 2 seconds while a four-frame stun sprite above it cycles at
            /// 30 frames per second. Afterwards it returns to AttackingTarget, which re-checks the
            /// target next tick.
            /// </summary>
            public void GetHitFlashbang() {
                fightState = FightState.Busy;
                // Hit by flashbang
                float flashedTimer = 2f;
                float frameRate = 1f / 30f;
                float frameTimer = frameRate;
                int frame = 0;
                World_Sprite worldSprite = World_Sprite.Create(parentObject.GetTransform(), new Vector3(0, 8f), Vector3.one * 7f, Assets.i.s_Stunned_1, Color.white, 50);
                FunctionUpdater.Create(() => {
                    flashedTimer -= V_Main.GetDeltaTime(V_Main.UpdateType.Unit);
                    frameTimer -= V_Main.GetDeltaTime(V_Main.UpdateType.Unit);
                    if (frameTimer <= 0) {
                        frameTimer = frameRate;
                        // Frames go 1, 2, 3, 0 and repeat; the first swap, after 1/30 s, shows the
                        // second sprite.
                        frame = (frame + 1) % 4;
                        switch (frame) {
                            default:
                            case 0: worldSprite.SetSprite(Assets.i.s_Stunned_1); break;
                            case 1: worldSprite.SetSprite(Assets.i.s_Stunned_2); break;
                            case 2: worldSprite.SetSprite(Assets.i.s_Stunned_3); break;
                            case 3: worldSprite.SetSprite(Assets.i.s_Stunned_4); break;
                        }
                    }
                    if (flashedTimer <= 0) {
                        // Flashed expire
                        fightState = FightState.AttackingTarget;
                        worldSprite.DestroySelf();
                        return true;
                    }
                    return false;
                });
            }
            /// <summary>
            /// Grab requests are meant only for a wandering guest; this lets callers check before
            /// calling MoveToGrabObject.
            /// </summary>
            public bool CanMoveToGrabObject() {
                return fightState == FightState.MovingToPosition;
            }
            /// <summary>
            /// Overrides the current fight state unconditionally and stores the grab data in
            /// fightStateObject, which Update casts back to MoveToGrabObject_Fields on each tick.
            /// </summary>
            public void MoveToGrabObject(Vector3 objectPosition, float grabDistance, Action<V_ObjectLogic_GuestArenaAI> onGrabAction, Func<V_ObjectLogic_GuestArenaAI, bool> testCancelGrab) {
                fightState = FightState.MovingToGrabObject;
                fightStateObject = new MoveToGrabObject_Fields {
                    objectPosition = objectPosition,
                    grabDistance = grabDistance,
                    onGrabAction = onGrabAction,
                    testCancelGrab = testCancelGrab
                };
            }
            /// <summary>
            /// Refuses while unarmed, while a placed item (health pack or flashbang) is claimed,
            /// and while Busy with an animation, so those actions are not interrupted by a new
            /// target.
            /// </summary>
            private bool TrySetFightTarget(V_ObjectLogic_GuestArenaAI target) {
                if (HasEquipItem() && arenaPlacedItem == null && fightState != FightState.Busy) {
                    SetFightTarget(target);
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Stops walking and aims at the target's current position; the next AttackingTarget
            /// tick checks range and sight.
            /// </summary>
            private void SetFightTarget(V_ObjectLogic_GuestArenaAI target) {
                fightTarget = target;
                complexUnitAnimation.StopMoving();
                complexUnitAnimation.SetIsAimingWeapon(true);
                complexUnitAnimation.SetTargetPosition(fightTarget.GetPosition());
                fightState = FightState.AttackingTarget;
            }
            private V_ObjectLogic_GuestArenaAI GetTarget() {
                // Uses an explicit range of 100, unlike LookForTarget, which leaves the range to
                // the handler.
                V_ObjectLogic_GuestArenaAI targetAI = arenaFightHandler.GetTargetInRange(this, 100f);
                return targetAI;
            }

            private Item GetArenaItemToEquipWithinRangeOfGuest() {
                Item item = arenaFightHandler.GetArenaItemToEquipWithinRangeOfGuest(GetPosition());
                return item;
            }

            private bool HasEquipItem() {
                return equipItem != null;
            }
            private void DropEquipItem() {
                SetEquipItem(null);
            }
            /// <summary>
            /// Any held item is dropped first: its visual is shown again, it is released and the
            /// guest is told. A null argument only drops. A new item is attached, hidden and given
            /// weapon animations only if nothing else is holding it; otherwise it is still stored
            /// in equipItem.
            /// </summary>
            private void SetEquipItem(Item equipItem) {
                if (this.equipItem != null) {
                    // Hold an item, stop holding it
                    this.equipItem.ShowVisual(); // Show old item visual, to show dropped item
                    this.equipItem.DropItem(); // Drop old item node
                    guest.GuestDroppedItem(this.equipItem.GetParkItem());
                }
                this.equipItem = equipItem;
                if (equipItem != null) {
                    if (!equipItem.IsItemBeingHeld()) {
                        guest.GuestGrabbedItem(equipItem.GetParkItem()); // Guest forcefully took the Park item away
                        equipItem.GrabItem(itemHolder);
                        equipItem.HideVisual(); // Hide item being held, node already held
                        complexUnitAnimation.SetWeaponType(equipItem.GetItemType());
                        guest.SetGuestSpriteWeapon(equipItem.GetItemType());
                        complexUnitAnimation.SetIsAimingWeapon(false);
                    }
                }
            }

            /// <summary>
            /// Records the spawn point, the first wander target and the team, and attaches a team
            /// marker under the guest for Blue or Red. It then walks to spawn; arrival sets
            /// WaitingAtSpawnPosition and calls the callback.
            /// </summary>
            public void SetSpawnPosition(Vector3 spawnPosition, Vector3 spawnPositionMoveTo, ArenaTeam team, Action onArrivedAtSpawnPosition) {
                this.spawnPosition = spawnPosition;
                this.spawnPositionMoveTo = spawnPositionMoveTo;
                this.team = team;
                switch (team) {
                    case ArenaTeam.Blue:
                        teamSprite = World_Sprite.Create(parentObject.GetTransform(), new Vector3(0, -1.9f), new Vector3(8, 4), Assets.i.s_ArenaGuestTeam, GetTeamColor(team), -100);
                        break;
                    case ArenaTeam.Red:
                        teamSprite = World_Sprite.Create(parentObject.GetTransform(), new Vector3(0, -1.9f), new Vector3(8, 4), Assets.i.s_ArenaGuestTeam, GetTeamColor(team), -100);
                        break;
                }
                // aliveTimer keeps counting in this state, since Update pauses it only for Dead
                // and Respawning.
                state = State.MovingToSpawnPosition;
                objectWalkerAnimated.MoveTo(spawnPosition, 1f, null,
                    (Vector3 vec) => {
                        // Arrived to spawn position
                        state = State.WaitingAtSpawnPosition;
                        onArrivedAtSpawnPosition();
                    }
                );
            }

            public bool IsWaitingAtSpawnPosition() {
                return state == State.WaitingAtSpawnPosition;
            }

            public void SetIdle() {
                state = State.Idle;
            }

            /// <summary>
            /// Stops fighting, hides the bar and walks back to spawn. Arrival leaves the guest
            /// waiting and hands it to the callback, which decides when it fights again.
            /// </summary>
            public void GoToRespawnPosition(Action<V_ObjectLogic_GuestArenaAI> onArrivedAtRespawnPosition) {
                state = State.MovingToSpawnPosition;
                fightState = FightState.MovingToPosition;
                fightTarget = null;
                complexUnitAnimation.SetInactive();
                if (healthBar != null) {
                    healthBar.Hide();
                }
                objectWalkerAnimated.MoveTo(spawnPosition, 1f, null,
                    (Vector3 vec) => {
                        // Arrived to spawn position
                        state = State.WaitingAtSpawnPosition;
                        onArrivedAtRespawnPosition(this);
                    }
                );
            }
            /// <summary>
            /// Makes the same reset as GoToRespawnPosition, but Respawn resumes fighting on arrival
            /// without waiting for the arena.
            /// </summary>
            public void ForceGoToRespawn() {
                state = State.MovingToSpawnPosition;
                fightState = FightState.MovingToPosition;
                fightTarget = null;
                complexUnitAnimation.SetInactive();
                if (healthBar != null) {
                    healthBar.Hide();
                }
                Respawn();
            }

            /// <summary>
            /// When the walk to spawn ends, the guest is stood up, fully healed and set back to
            /// Fighting with cleared claims, target and stuck timer, wandering from
            /// spawnPositionMoveTo. The equipped item is kept.
            /// </summary>
            public void Respawn() {
                objectWalkerAnimated.MoveTo(spawnPosition, 1f, null,
                    (Vector3 vec) => {
                        // Respawn Finish
                        complexUnitAnimation.StandInstant();
                        state = State.Fighting;
                        arenaPlacedItem = null;
                        SAFETY_AUTO_DIE_TIMER = 0f;
                        fightState = FightState.MovingToPosition;
                        fightTarget = null;
                        moveToPosition = spawnPositionMoveTo;
                        if (healthBar != null) {
                            healthBar.Show();
                        }
                        healthSystemNumber.Heal(null, healthSystemNumber.GetHealthMax()); // Full Heal
                        complexUnitAnimation.SetActive();
                        complexUnitAnimation.SetWeaponType(GetWeaponType());
                        complexUnitAnimation.SetIsAimingWeapon(false);
                    }
                );
            }
            /// <summary>
            /// Update counts this timer down in the Respawning state and then calls Respawn.
            /// </summary>
            public void RespawnWithTimer(float respawnTimer) {
                state = State.Respawning;
                this.respawnTimer = respawnTimer;
            }

            /// <summary>
            /// After a 0.05 second timer on the parent object, the victory animation plays.
            /// onAnimComplete runs when it finishes or when it is interrupted, whatever
            /// alreadyLooped is.
            /// </summary>
            public void PlayVictoryAnim(Action onAnimComplete) {
                state = State.Winning;
                if (healthBar != null) {
                    healthBar.Hide();
                }
                complexUnitAnimation.SetInactive();
                V_ObjectLogic_FunctionTimer_Static.CreateFunctionTimer(parentObject, () => {
                    unitAnimation.PlayAnimForced(UnitAnim.GetUnitAnim("dBareHands_Victory"), 1f,
                        (UnitAnim unitAnim) => {
                            // On anim complete
                            onAnimComplete();
                        }, null,
                        (UnitAnim interruptedUnitAnim, UnitAnim unitAnim, bool alreadyLooped) => {
                            // On interrupted, animation got interrupted, possibly due to jumping to outside camera or oob
                            onAnimComplete();
                        }
                    );
                }, .05f);
            }

            /// <summary>
            /// Must come before Fighting can do anything, since every fight state uses
            /// arenaFightHandler. It resets timers and target, shows no weapon, starts wandering
            /// toward spawnPositionMoveTo, and equips an item if one is within reach right now.
            /// </summary>
            public void BeginArenaFight(ArenaFightHandler arenaFightHandler, ItemsHandler itemsHandler, Action<V_ObjectLogic_GuestArenaAI> onDeadAction) {
                this.arenaFightHandler = arenaFightHandler;
                this.onDeadAction = onDeadAction;
                state = State.Fighting;
                fightState = FightState.MovingToPosition;
                fightTarget = null;
                aliveTimer = 0f;
                SAFETY_AUTO_DIE_TIMER = 0f;
                objectWalkerAnimated.StopMoving();
                complexUnitAnimation.SetActive();
                complexUnitAnimation.SetWeaponType(V_ObjectLogic_ComplexUnitAnimation.WeaponType.None);
                moveToPosition = spawnPositionMoveTo;
                Item item = arenaFightHandler.GetArenaItemToEquipWithinRangeOfGuest(GetPosition());
                if (item != null) {
                    SetEquipItem(item);
                }
            }
            /// <summary>
            /// Drops the weapon, restores bare-hands walk and idle animations, and destroys the
            /// health bar. The field is nulled so the null checks in the other methods skip the
            /// bar. After the victory animation the guest leaves, but an interruption only triggers
            /// leaving if the animation had not already looped.
            /// </summary>
            public void LeaveArena_Winner() {
                DropEquipItem();
                objectWalkerAnimated.SetWalkAnimType(UnitAnimType.GetUnitAnimType("dBareHands_Walk"));
                objectWalkerAnimated.SetIdleAnimType(UnitAnimType.GetUnitAnimType("dBareHands_Idle"));
                if (healthBar != null) {
                    healthBar.DestroySelf();
                }
                healthBar = null;
                state = State.Winning;
                complexUnitAnimation.SetInactive();
                V_ObjectLogic_FunctionTimer_Static.CreateFunctionTimer(parentObject, () => {
                    unitAnimation.PlayAnimForced(UnitAnim.GetUnitAnim("dBareHands_Victory"), 1f,
                        (UnitAnim unitAnim) => {
                            // On anim complete
                            LeaveArena();
                        }, null,
                        (UnitAnim interruptedUnitAnim, UnitAnim unitAnim, bool alreadyLooped) => {
                            // On interrupted, animation got interrupted, possibly due to jumping to outside camera or oob
                            if (!alreadyLooped) {
                                LeaveArena();
                            }
                        }
                    );
                }, .05f);
            }

            /// <summary>
            /// Waits 2 seconds on a timer attached to the parent object before calling LeaveArena.
            /// </summary>
            public void LeaveArena_Delayed() {
                V_ObjectLogic_FunctionTimer_Static.CreateFunctionTimer(parentObject, LeaveArena, 2f);
            }
        }
    }
}

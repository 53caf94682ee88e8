/*
 * Drives a unit's layered skeleton animation: separate composites aim and fire the weapon, reload,
 * grab with the left hand, and animate the body and head apart from the feet, for both standing
 * and crouching. While active, Update sets an aim target, aims whichever weapon composite matches
 * the current State, and feeds the walk composites with the walker's movement. The actions Shoot,
 * PlayAnimationReload and PlayAnimGrabItem switch State, which decides which weapon-side composite
 * is active, and each returns through a completion callback. SetActive and SetInactive swap
 * control between this logic and objectWalkerAnimated, so only one of them animates the unit at a
 * time.
 */
using System;
using UnityEngine;
using V_AnimationSystem;

namespace BattleRoyaleTycoon {
    public class V_ObjectLogic_ComplexUnitAnimation : V_IObjectActiveLogic, V_IActiveInactive {

        private V_Object parentObject;
        private V_AnimationSystem.V_UnitAnimation unitAnimation;
        private V_AnimationSystem.V_UnitSkeleton unitSkeleton;
        private V_IObjectWalker walker;

        /// <summary>
        /// Turned off by SetActive and turned back on by SetInactive, so it only animates while
        /// this logic is inactive.
        /// </summary>
        private V_ObjectWalkerAnimated objectWalkerAnimated;
        private bool isActive;
        private V_UnitSkeleton_Composite_WeaponReload unitSkeletonCompositeWeaponReload;
        private V_UnitSkeleton_Composite_Weapon unitSkeletonCompositeWeapon;
        /// <summary>
        /// Plays the grab animation on the left hand only (the "HandL" body part); it is used by
        /// PlayAnimGrabItem.
        /// </summary>
        private V_UnitSkeleton_Composite_Simple unitSkeletonCompositeGrab;
        /// <summary>
        /// Walk composites are split into a body-and-head part and a feet part so the feet can
        /// follow the move direction while the body and head follow the aim direction.
        /// </summary>
        private V_UnitSkeleton_Composite_Walker unitSkeletonCompositeWalker_BodyHead, unitSkeletonCompositeWalker_Feet;
        private V_UnitSkeleton_Composite_Walker unitSkeletonCompositeWalkerCrouch_BodyHead, unitSkeletonCompositeWalkerCrouch_Feet;

        /// <summary>
        /// Aim point for the weapon composites; when the unit is not aiming, each Composite update
        /// replaces it with a point about one unit to the left or right of the unit.
        /// </summary>
        private Vector3 targetPosition;
        /// <summary>
        /// True from Shoot until the weapon composite reports the shot complete; while true, Update
        /// leaves the body and head alone so the attack animation is not overwritten.
        /// </summary>
        private bool isShooting;
        private bool isReloading;
        private bool isAimingWeapon;

        /// <summary>
        /// Normal makes Update skip all skeleton work; it is set during the Crouch and Stand
        /// blends, and the constructor switches to Composite.
        /// </summary>
        private AnimationType activeAnimationType = AnimationType.Normal;
        private State state = State.Weapon_Idle;
        private WalkType walkType = WalkType.Normal;
        private WeaponType weaponType;

        /// <summary>
        /// Seconds since the last MoveTo call; MoveToTestTimer uses it to throttle repeated move
        /// orders.
        /// </summary>
        private float timeSinceLastMoveTo;

        /// <summary>
        /// Builds and registers every composite with the parent object, starts with shotgun
        /// animations, Composite mode and standing offsets, then calls SetInactive.
        /// </summary>
        public V_ObjectLogic_ComplexUnitAnimation(V_Object parentObject, V_ObjectWalkerAnimated objectWalkerAnimated, V_IObjectWalker walker, V_AnimationSystem.V_UnitAnimation unitAnimation, V_AnimationSystem.V_UnitSkeleton unitSkeleton) {
            this.parentObject = parentObject;
            this.objectWalkerAnimated = objectWalkerAnimated;
            this.walker = walker;
            this.unitAnimation = unitAnimation;
            this.unitSkeleton = unitSkeleton;

            unitSkeletonCompositeWeaponReload = new V_UnitSkeleton_Composite_WeaponReload(
                parentObject, 
                unitSkeleton,
                UnitAnimEnum.Aim_ShotgunReloadRight, UnitAnimEnum.Aim_ShotgunReloadLeft
            );
            parentObject.AddRelatedObject(unitSkeletonCompositeWeaponReload);

            unitSkeletonCompositeWeapon = new V_UnitSkeleton_Composite_Weapon(
                parentObject,
                unitSkeleton,
                UnitAnimEnum.Aim_ShotgunRight, UnitAnimEnum.Aim_ShotgunLeft,
                UnitAnimEnum.Aim_ShotgunShootRight, UnitAnimEnum.Aim_ShotgunShootLeft
            );
            parentObject.AddRelatedObject(unitSkeletonCompositeWeapon);

            // The weapon composite is explicitly activated, matching the initial Weapon_Idle
            // state; the reload and grab composites are not switched on here.
            unitSkeletonCompositeWeapon.SetActive();

            SetWeaponType(WeaponType.Shotgun);

            unitSkeletonCompositeWalker_BodyHead = new V_UnitSkeleton_Composite_Walker(
                parentObject,
                unitSkeleton,
                UnitAnimTypeEnum.dMarine_Walk, UnitAnimTypeEnum.dMarine_Idle,
                new string[] { "Body", "Head" }
            );
            parentObject.AddRelatedObject(unitSkeletonCompositeWalker_BodyHead);

            unitSkeletonCompositeWalker_Feet = new V_UnitSkeleton_Composite_Walker(
                parentObject,
                unitSkeleton,
                UnitAnimTypeEnum.dMarine_Walk, UnitAnimTypeEnum.dMarine_Idle,
                new string[] { "FootL", "FootR" }
            );
            parentObject.AddRelatedObject(unitSkeletonCompositeWalker_Feet);

            unitSkeletonCompositeWalkerCrouch_BodyHead = new V_UnitSkeleton_Composite_Walker(
                parentObject,
                unitSkeleton,
                UnitAnimTypeEnum.dMarine_CrouchWalk, UnitAnimTypeEnum.dMarine_CrouchIdle,
                new string[] { "Body", "Head" }
            );
            parentObject.AddRelatedObject(unitSkeletonCompositeWalkerCrouch_BodyHead);

            unitSkeletonCompositeWalkerCrouch_Feet = new V_UnitSkeleton_Composite_Walker(
                parentObject,
                unitSkeleton,
                UnitAnimTypeEnum.dMarine_CrouchWalk, UnitAnimTypeEnum.dMarine_CrouchIdle,
                new string[] { "FootL", "FootR" }
            );
            parentObject.AddRelatedObject(unitSkeletonCompositeWalkerCrouch_Feet);

            unitSkeletonCompositeGrab = new V_UnitSkeleton_Composite_Simple(
                parentObject,
                unitSkeleton,
                UnitAnimEnum.Aim_GrabRight, UnitAnimEnum.Aim_GrabLeft,
                new string[] { "HandL" }
            );
            parentObject.AddRelatedObject(unitSkeletonCompositeGrab);

            // Must run after every composite exists, because SetWalkType writes position offsets
            // into the reload, weapon and grab composites.
            SetActiveAnimationType(AnimationType.Composite);
            SetWalkType(WalkType.Normal);

            SetInactive();
        }

        public void Update(float deltaTime) {
            // The timer advances before the isActive check, so MoveToTestTimer still measures time
            // while this logic is inactive.
            timeSinceLastMoveTo += deltaTime;
            if (!isActive) return;

            switch (activeAnimationType) {
                case AnimationType.Normal:
                break;

                case AnimationType.Composite:
                    // With aiming on, the body and head face the normalized direction from the
                    // unit to targetPosition.
                    Vector3 directionTowardsTarget = (targetPosition - parentObject.GetPosition()).normalized;
                    if (!isAimingWeapon) {
                        // Not Aiming Weapon, face towards last move dir
                        directionTowardsTarget = new Vector3(1, -.4f);
                        // Only the sign of the last move x picks the side: any negative x faces
                        // left, and zero or positive x faces right.
                        if (walker.GetLastMoveDir().x < 0) directionTowardsTarget = new Vector3(-1, -.4f);

                        // Example: at position (10, 5) facing left, the direction is (-1, -0.4)
                        // and targetPosition becomes (9, 4.6), so the idle weapon points slightly
                        // down on the facing side.
                        targetPosition = parentObject.GetPosition() + directionTowardsTarget;
                    }

                    // Only the composite that matches the state is aimed; Grab_Busy leaves the
                    // grab composite's target as PlayAnimGrabItem set it.
                    switch (state) {
                        case State.Weapon_Idle:
                        case State.Weapon_Busy:
                            unitSkeletonCompositeWeapon.SetAimTarget(targetPosition);
                            break;
                        case State.Reload_Busy:
                            unitSkeletonCompositeWeaponReload.SetAimTarget(targetPosition);
                            break;
                        case State.Grab_Busy:
                            break;
                    }

                    // Walk Animations
                    bool isWalking = walker.IsMoving();
				if (isWalking) {
					// Called every update while moving, at a point 4 units below the unit and
					// opposite the last move direction.
					Dirt_Handler.SpawnInterval(GetPosition() + new Vector3(0, -4), walker.GetLastMoveDir() * -1);
				}

                // The feet always follow the last move direction, even when aiming, so the unit
                // can walk one way while facing another.
                switch (walkType) {
                    case WalkType.Normal:
                            unitSkeletonCompositeWalker_Feet.UpdateBodyParts(isWalking, walker.GetLastMoveDir());
                            break;
                    case WalkType.Crouch:
					    unitSkeletonCompositeWalkerCrouch_Feet.UpdateBodyParts(isWalking, walker.GetLastMoveDir());
                            break;
                }

                    // The body and head are only updated when no shot is playing, because Shoot
                    // replaces their animation with the attack animation.
                    if (!isShooting) {
                        switch (walkType) {
						case WalkType.Normal:
							if (isAimingWeapon) {
								unitSkeletonCompositeWalker_BodyHead.UpdateBodyParts(isWalking, directionTowardsTarget);
							}
							else {
								unitSkeletonCompositeWalker_BodyHead.UpdateBodyParts(isWalking, walker.GetLastMoveDir());
							}
							break;
						case WalkType.Crouch:
							if (isAimingWeapon) {
								unitSkeletonCompositeWalkerCrouch_BodyHead.UpdateBodyParts(isWalking, directionTowardsTarget);
							}
							else {
								unitSkeletonCompositeWalkerCrouch_BodyHead.UpdateBodyParts(isWalking, walker.GetLastMoveDir());
							}
							break;
						}
                    }

                    break;
            }
        }

        public void UpdateAsSuperLogicActive(float deltaTime) {
            Update(deltaTime);
        }

        /// <summary>
        /// Update is not called on this path, so timeSinceLastMoveTo stops advancing while another
        /// logic holds control.
        /// </summary>
        public void UpdateAsSuperLogicInactive(float deltaTime) {
            // Do nothing
        }

        /// <summary>
        /// Calling it twice has no extra effect. Clearing isShooting and isReloading lets the body
        /// and head walk updates and CanPlayAnimationReload work again right after activation.
        /// </summary>
        public void SetActive() {
            if (isActive) return;
            isActive = true;

            objectWalkerAnimated.SetInactive();

            unitSkeleton.SetHasVariableSortingOrder(true);

            isShooting = false;
            isReloading = false;

        }

        /// <summary>
        /// Gives animation back to objectWalkerAnimated; Update then only advances the move timer.
        /// </summary>
        public void SetInactive() {
            if (!isActive) return;
            isActive = false;

            objectWalkerAnimated.SetActive();
        }

        private Vector3 GetPosition() {
            return parentObject.GetPosition();
        }

        public void SetIsAimingWeapon(bool isAimingWeapon) {
            this.isAimingWeapon = isAimingWeapon;
        }

        private void SetActiveAnimationType(AnimationType animationType) {
            this.activeAnimationType = animationType;
        }

        public void SetRandomWeaponType() {
            // The integer overload of Random.Range excludes the maximum, so only 0, 1 or 2 comes
            // back and WeaponType.None is never picked; the default label cannot be reached.
            switch (UnityEngine.Random.Range(0, 3)) {
                default:
                case 0: SetWeaponType(WeaponType.Shotgun); break;
                case 1: SetWeaponType(WeaponType.Rifle); break;
                case 2: SetWeaponType(WeaponType.Pistol); break;
            }
        }

        /// <summary>
        /// All pistol variants, and any item type not listed here, fall to Pistol; the shotgun and
        /// rifle tiers each map to their base weapon type.
        /// </summary>
        public void SetWeaponType(V_Item.Type itemType) {
            switch (itemType) {
                case V_Item.Type.Pistol:
                case V_Item.Type.Pistol_2:
                case V_Item.Type.Pistol_3:
                default:
                    SetWeaponType(WeaponType.Pistol); break;
                case V_Item.Type.Shotgun:
                case V_Item.Type.Shotgun_2:
                case V_Item.Type.Shotgun_3:
                    SetWeaponType(WeaponType.Shotgun); break;
                case V_Item.Type.Rifle:
                case V_Item.Type.Rifle_2:
                case V_Item.Type.Rifle_3:
                    SetWeaponType(WeaponType.Rifle); break;
            }
        }

        public void SetWeaponType(WeaponType weaponType) {

            this.weaponType = weaponType;

            // Every branch sets Composite, so calling this during a Crouch or Stand blend turns
            // composite updates back on before the blend's callback runs.
            switch (weaponType) {
                case WeaponType.Shotgun:
                default:
                    SetActiveAnimationType(AnimationType.Composite);

                    // Weapon Reload
                    unitSkeletonCompositeWeaponReload.SetAnims(
                        UnitAnimEnum.Aim_ShotgunReloadRight,
                        UnitAnimEnum.Aim_ShotgunReloadLeft
                    );

                    // Weapon
                    unitSkeletonCompositeWeapon.SetAnims(
                        UnitAnimEnum.Aim_ShotgunRight, UnitAnimEnum.Aim_ShotgunLeft,
                        UnitAnimEnum.Aim_ShotgunShootRight, UnitAnimEnum.Aim_ShotgunShootLeft
                    );
                    break;

                case WeaponType.Rifle:
                    SetActiveAnimationType(AnimationType.Composite);

                    // Weapon Reload
                    unitSkeletonCompositeWeaponReload.SetAnims(
                        UnitAnimEnum.dMarine_ReloadRifleRight,
                        UnitAnimEnum.dMarine_ReloadRifleLeft
                    );

                    // Weapon
                    unitSkeletonCompositeWeapon.SetAnims(
                        UnitAnimEnum.dMarine_AimWeaponRight, UnitAnimEnum.dMarine_AimWeaponLeft,
                        UnitAnimEnum.dMarine_ShootWeaponRight, UnitAnimEnum.dMarine_ShootWeaponLeft
                    );
                    break;

                case WeaponType.Pistol:
                    SetActiveAnimationType(AnimationType.Composite);

                    // Weapon Reload
                    unitSkeletonCompositeWeaponReload.SetAnims(
                        UnitAnimEnum.Aim_PistolReloadRight,
                        UnitAnimEnum.Aim_PistolReloadLeft
                    );

                    // Weapon
                    unitSkeletonCompositeWeapon.SetAnims(
                        UnitAnimEnum.Aim_PistolRight, UnitAnimEnum.Aim_PistolLeft,
                        UnitAnimEnum.Aim_PistolShootRight, UnitAnimEnum.Aim_PistolShootLeft
                    );
                    break;

                // None reuses the pistol aim, shoot and reload animations.
                case WeaponType.None:
                    SetActiveAnimationType(AnimationType.Composite);
                    unitSkeletonCompositeWeaponReload.SetAnims(
                        UnitAnimEnum.Aim_PistolReloadRight,
                        UnitAnimEnum.Aim_PistolReloadLeft
                    );
                    unitSkeletonCompositeWeapon.SetAnims(
                        UnitAnimEnum.Aim_PistolRight, UnitAnimEnum.Aim_PistolLeft,
                        UnitAnimEnum.Aim_PistolShootRight, UnitAnimEnum.Aim_PistolShootLeft
                    );
                    break;
            }
        }


        public void StopMoving() {
            walker.StopMoving();
        }

        /// <summary>
        /// Example: with testTimer 2 and only 1.5 seconds since the last MoveTo, nothing happens;
        /// once 2 seconds have passed, a new move is issued and the timer resets to 0.
        /// </summary>
        public void MoveToTestTimer(Vector3 moveToPosition, float testTimer) {
            if (timeSinceLastMoveTo >= testTimer) {
                MoveTo(moveToPosition, () => { });
            }
        }

        public void MoveTo(Vector3 moveToPosition) {
            MoveTo(moveToPosition, () => { });
        }

        /// <summary>
        /// Resets the throttle timer and forwards the move to the walker; the arrival delegate
        /// drops the walker's Vector3 and calls the caller's callback.
        /// </summary>
        public void MoveTo(Vector3 moveToPosition, Action OnPathArrivedAtPosition) {
            timeSinceLastMoveTo = 0;
            walker.MoveTo(moveToPosition, 0.5f, null, delegate (Vector3 vec) {
                OnPathArrivedAtPosition();
            }, null);
        }

        public bool IsStanding() {
            return walkType == WalkType.Normal;
        }

        public bool IsCrouching() {
            return walkType == WalkType.Crouch;
        }

        private enum AnimationType {
            Normal,
            Composite,
        }


        private enum State {
            Weapon_Idle,
            Weapon_Busy,
            Reload_Busy,
            Grab_Busy,
        }

        private enum WalkType {
            Normal,
            Crouch
        }

        public enum WeaponType {
            Shotgun,
            Rifle,
            Pistol,
            None,
        }

        /// <summary>
        /// The weapon, reload and grab composites sit at offset (0, -2) when standing and 3 units
        /// lower, at (0, -5), when crouched; the walk composites are chosen in Update by walkType.
        /// </summary>
        private void SetWalkType(WalkType walkType) {
            this.walkType = walkType;

            switch (walkType) {
                case WalkType.Normal:
                    unitSkeletonCompositeWeaponReload.SetPositionOffset(new Vector3(0, -2));
                    unitSkeletonCompositeWeapon.SetPositionOffset(new Vector3(0, -2));

                    unitSkeletonCompositeGrab.SetPositionOffset(new Vector3(0, -2));
                    break;

                case WalkType.Crouch:
                    unitSkeletonCompositeWeaponReload.SetPositionOffset(new Vector3(0, -5));
                    unitSkeletonCompositeWeapon.SetPositionOffset(new Vector3(0, -5));

                    unitSkeletonCompositeGrab.SetPositionOffset(new Vector3(0, -5));
                    break;
            }
        }

        /// <summary>
        /// Except in Weapon_Busy, exactly one of the reload, weapon and grab composites is left
        /// active. Weapon_Busy changes nothing, so the weapon composite stays active while a shot
        /// plays.
        /// </summary>
        private void SetState(State state) {
            this.state = state;
            switch (state) {
                case State.Weapon_Idle:
                    unitSkeletonCompositeWeaponReload.SetInactive();
                    unitSkeletonCompositeWeapon.SetActive();
                    unitSkeletonCompositeGrab.SetInactive();
                    break;
                case State.Weapon_Busy:
                    break;
                case State.Reload_Busy:
                    unitSkeletonCompositeWeaponReload.SetActive();
                    unitSkeletonCompositeWeapon.SetInactive();
                    unitSkeletonCompositeGrab.SetInactive();
                    break;
                case State.Grab_Busy:
                    unitSkeletonCompositeWeaponReload.SetInactive();
                    unitSkeletonCompositeWeapon.SetInactive();
                    unitSkeletonCompositeGrab.SetActive();
                    break;
            }
        }

        public string GetStateString() {
            // Gives the enum name, for example "Reload_Busy".
            return "" + state;
        }

        public void SetTweenToTargetPosition(Vector3 targetPosition) {
        }

        public void SetTargetPosition(Vector3 targetPosition) {
            this.targetPosition = targetPosition;
        }

        /// <summary>
        /// After the shot completes, isShooting is cleared but the state stays Weapon_Busy until
        /// SetStateWeaponIdle or another state change; Update keeps aiming the weapon composite in
        /// both states.
        /// </summary>
        public void Shoot(Vector3 targetPosition, Action onShootCompleted) {
            this.targetPosition = targetPosition;

            Vector3 directionTowardsTarget = (targetPosition - parentObject.GetPosition()).normalized;

            SetState(State.Weapon_Busy);
            isShooting = true;

            // The attack animation variant is chosen by the normalized direction to the target and
            // restarted with ResetAnims before it replaces the "Body" and "Head" animations.
            UnitAnim shootingAnim = UnitAnimTypeEnum.dMarine_Attack.GetUnitAnim(directionTowardsTarget);
            shootingAnim.ResetAnims();
            unitSkeleton.ReplaceBodyPartSkeletonAnim(shootingAnim, "Body", "Head");

            unitSkeletonCompositeWeapon.Shoot(targetPosition, () => {
                isShooting = false;
                onShootCompleted();
            });
        }

        public void SetStateWeaponIdle() {
            SetState(State.Weapon_Idle);
        }

        public Vector3 GetGunEndPointPosition() {
            // Uses the skeleton's "MuzzleFlash" body part position as the gun end point.
            return unitSkeleton.GetBodyPartPosition("MuzzleFlash");
        }

        /// <summary>
        /// False while a shot or a reload is in progress; a grab in progress does not affect it.
        /// </summary>
        public bool CanPlayAnimationReload() {
            return !isShooting && !isReloading;
        }

        /// <summary>
        /// Does not check CanPlayAnimationReload itself, and it switches to Reload_Busy at once,
        /// which deactivates the weapon and grab composites.
        /// </summary>
        public void PlayAnimationReload(Vector3 targetPosition, Action onAnimationCompleteAction) {
            SetState(State.Reload_Busy);
            isReloading = true;

            // On completion the weapon composite is reactivated and aimed at the reload target
            // before the skeleton refresh, and the caller's callback runs last, so it sees the
            // idle state.
            unitSkeletonCompositeWeaponReload.Reload(targetPosition, () => {
                // On Animation Complete
                isReloading = false;
                SetState(State.Weapon_Idle);
                unitSkeletonCompositeWeapon.SetAimTarget(targetPosition);

                unitSkeleton.SkeletonRefresh();

                onAnimationCompleteAction();
            });
        }

        public void PlayAnim(V_AnimationSystem.UnitAnim unitAnim) {
            unitAnimation.PlayAnim(unitAnim);
        }

        public void PlayAnimForced(V_AnimationSystem.UnitAnim unitAnim) {
            unitAnimation.PlayAnimForced(unitAnim, 1f, null);
        }

        /// <summary>
        /// Grab_Busy leaves only the grab composite active; the completion path restores
        /// Weapon_Idle the same way the reload path does.
        /// </summary>
        public void PlayAnimGrabItem(Vector3 targetPosition, Action onAnimationCompleteAction) {
            SetState(State.Grab_Busy);
            unitSkeletonCompositeGrab.PlayAnim(targetPosition, () => {
                // On Animation Complete
                SetState(State.Weapon_Idle);
                unitSkeletonCompositeWeapon.SetAimTarget(targetPosition);

                unitSkeleton.SkeletonRefresh();

                onAnimationCompleteAction();
            });
        }

        /// <summary>
        /// Switches to crouch offsets and walk composites at once, without a blend.
        /// </summary>
        public void CrouchInstant() {
            SetWalkType(WalkType.Crouch);
            SetActiveAnimationType(AnimationType.Composite);
        }

        /// <summary>
        /// Composite updates are paused (Normal) while the crouch-idle clip blends in over 0.5, and
        /// the callback restores Composite before calling the caller. The walk type changes first,
        /// so the offsets are already crouched during the blend.
        /// </summary>
        public void Crouch(Action onAnimComplete) {
            SetWalkType(WalkType.Crouch);

            SetActiveAnimationType(AnimationType.Normal);
            UnitAnim anim = UnitAnimEnum.dMarine_CrouchIdleDown.Clone();
            unitSkeleton.BlendAnimation(anim, .5f, () => {
                SetActiveAnimationType(AnimationType.Composite);
                onAnimComplete();
            });
        }

        public void StandInstant() {
            SetWalkType(WalkType.Normal);

            SetActiveAnimationType(AnimationType.Composite);
        }

        /// <summary>
        /// Mirrors Crouch: the standing offsets apply at once, composite updates pause during the
        /// 0.5 blend to the idle clip, then resume before onAnimComplete.
        /// </summary>
        public void Stand(Action onAnimComplete) {
            SetWalkType(WalkType.Normal);

            SetActiveAnimationType(AnimationType.Normal);
            UnitAnim anim = UnitAnimEnum.dMarine_IdleDown.Clone();
            unitSkeleton.BlendAnimation(anim, .5f, () => {
                SetActiveAnimationType(AnimationType.Composite);
                onAnimComplete();
            });
        }
    }
}

/*
 * Drives one ninja unit. While idle it wanders between random points, and when sent to a building
 * it walks there and hands control to a per-building SubAnimation that loops scripted moves and
 * animations. The outer logic keeps a State, and Update acts in only two states: in Idle it picks
 * a new wander target, and in Animation it forwards the frame to the current SubAnimation. Each
 * MoveTo overload first destroys any running SubAnimation, then walks, then switches state on
 * arrival, and one overload also builds the SubAnimation there. A SubAnimation keeps its own
 * SubState: its first Update walks to the building entry, and arrival starts a chain of callbacks
 * whose last step starts the chain again. Every position inside a SubAnimation is an offset added
 * to the building object's current position.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

/// <summary>
/// Update and UpdateAsSuperLogicActive are the per-frame entry points. MoveTo, SetIdle, StopMoving,
/// StopRaiding and TeleportTo steer the unit from outside.
/// </summary>
public class V_ObjectLogic_NinjaTycoon_Ninja : V_IObjectActiveLogic, V_IObjectLogic {
    public V_Object parentObject;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_ObjectWalker_Pathfinding objectWalkerPathfinding;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;

    private NinjaTycoon.Ninja ninja;
    /// <summary>
    /// This class only ever assigns Idle, Walking and Animation. It starts at Idle, so the first
    /// Update already begins wandering.
    /// </summary>
    private State state;

    /// <summary>
    /// Holds the routine for the building currently in use, or null. Every MoveTo overload destroys
    /// and clears it before issuing a new walk. StopRaiding clears it only when it is a Tower.
    /// </summary>
    private SubAnimation subAnimation;

    public V_ObjectLogic_NinjaTycoon_Ninja(V_Object parentObject, V_ObjectWalkerAnimated objectWalkerAnimated, V_ObjectWalker_Pathfinding objectWalkerPathfinding, V_AnimationSystem.V_UnitAnimation unitAnimation, NinjaTycoon.Ninja ninja) {
        this.parentObject = parentObject;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.objectWalkerPathfinding = objectWalkerPathfinding;
        this.unitAnimation = unitAnimation;
        this.ninja = ninja;
        state = State.Idle;
        subAnimation = null;
    }

    public V_Object GetParentObject() {
        return parentObject;
    }

    /// <summary>
    /// Dispatches on state once per frame. The Idle branch starts a walk that switches state to
    /// Walking at once, so a new random target is chosen once per arrival, not once per frame.
    /// </summary>
    public void Update(float deltaTime) {
        switch (state) {
        case State.Idle:
            // On arrival, this MoveTo overload restores Idle, so the next frame picks another
            // random point inside the four bounds given to MyUtils. The result is continuous
            // wandering.
            MoveTo(MyUtils.GetRandomPositionWithinRectangle(290f, 710f, 370f, 590f), State.Idle, null);
            break;
        // Walking, Waiting and Mission just wait for callbacks. The other State values (Tower,
        // Hospital, Inspire, Training, Hide) have no case here, so they also do nothing.
        case State.Walking:
            break;
        case State.Waiting:
            break;
        case State.Mission:
            break;
        case State.Animation:
            // State can be Animation while subAnimation is null. The non-Tower branch of the third
            // MoveTo and StopRaiding both leave it that way, hence the null check.
            if (subAnimation != null) subAnimation.Update(deltaTime);
            break;
        }
    }
    /// <summary>
    /// Forwards to the normal per-frame Update. When inactive as super logic, the unit is not
    /// updated at all.
    /// </summary>
    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }
    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

    private void SetState(State state) {
        this.state = state;
    }

    /// <summary>
    /// Stops the walker only if a walk is in progress. A running subAnimation is not destroyed
    /// here, but Update forwards frames only in Animation, so the routine stops receiving Update
    /// calls and the next frame starts wandering.
    /// </summary>
    public void SetIdle() {
        if (state == State.Walking) {
            objectWalkerAnimated.StopMoving();
        }
        SetState(State.Idle);
    }

    /// <summary>
    /// Stops the walker without changing state, so state keeps whatever value it had, Walking
    /// included.
    /// </summary>
    public void StopMoving() {
        objectWalkerAnimated.StopMoving();
    }

    /// <summary>
    /// Plain walk. On arrival, onArrivedState is set before the optional callback runs, so the
    /// callback already sees the new state.
    /// </summary>
    public void MoveTo(Vector3 position, State onArrivedState, System.Action OnArrivedAtPath = null) {
        // The old routine is destroyed before the new walk is issued. This gives Tower, Inspire
        // and Hospital the chance to reset the sort offset and send the ninja toward the entry
        // before the outer walk takes over.
        if (subAnimation != null) {
            subAnimation.DestroySelf();
            subAnimation = null;
        }

        SetState(State.Walking);
        objectWalkerAnimated.MoveTo(position, 3f, null, delegate (Vector3 vec) {
            // Establecer nuevo estado
            SetState(onArrivedState);
            if (OnArrivedAtPath != null) OnArrivedAtPath();
        });
    }

    /// <summary>
    /// Walk into a training, inspire or hospital building. The routine is built only on arrival,
    /// chosen by buildingType. After that, state becomes Animation so Update starts forwarding
    /// frames to it.
    /// </summary>
    public void MoveTo(Vector3 position, V_ObjectInfo_NinjaTycoon_Building infoBuilding, NinjaTycoon.SkillTraining skillTraining, System.Action OnArrivedAtPath) {
        if (subAnimation != null) {
            subAnimation.DestroySelf();
            subAnimation = null;
        }

        SetState(State.Walking);
        objectWalkerAnimated.MoveTo(position, 3f, null, delegate (Vector3 vec) {
            // Create Sub-Animation
            switch (infoBuilding.buildingType) {
            // Building types without their own case fall through to TrainingField. Each visual is
            // cast with "as", so a visual of a different type leaves null in the routine's visual
            // field instead of throwing.
            default:
            case NinjaTycoon.BuildingType.TrainingField:
                // The initializer fills the public base fields right after the constructor
                // returns. These fields are therefore set before the first forwarded Update reads
                // them.
                subAnimation = new SubAnimation.TrainingField(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_TrainingField) {
                    ninjaLogic = this,
                    skillTraining = skillTraining,
                    objectWalkerAnimated = objectWalkerAnimated,
                    objectWalkerPathfinding = objectWalkerPathfinding,
                    unitAnimation = unitAnimation,
                    infoBuilding = infoBuilding,
                };
                break;
            case NinjaTycoon.BuildingType.SpecialTrainingField:
                subAnimation = new SubAnimation.SpecialTrainingField(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_SpecialTrainingField) {
                    ninjaLogic = this,
                    skillTraining = skillTraining,
                    objectWalkerAnimated = objectWalkerAnimated,
                    objectWalkerPathfinding = objectWalkerPathfinding,
                    unitAnimation = unitAnimation,
                    infoBuilding = infoBuilding,
                };
                break;
            // Inspire and Hospital get no skillTraining, because their Update never reads it.
            case NinjaTycoon.BuildingType.Inspire:
                subAnimation = new SubAnimation.Inspire(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_Inspire) {
                    ninjaLogic = this,
                    objectWalkerAnimated = objectWalkerAnimated,
                    objectWalkerPathfinding = objectWalkerPathfinding,
                    unitAnimation = unitAnimation,
                    infoBuilding = infoBuilding,
                };
                break;
            case NinjaTycoon.BuildingType.Hospital:
                subAnimation = new SubAnimation.Hospital(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_Hospital) {
                    ninjaLogic = this,
                    objectWalkerAnimated = objectWalkerAnimated,
                    objectWalkerPathfinding = objectWalkerPathfinding,
                    unitAnimation = unitAnimation,
                    infoBuilding = infoBuilding,
                };
                break;
            }


            // Establecer nuevo estado
            SetState(State.Animation);
            // By the time OnArrivedAtPath runs, both the new routine and the Animation state are
            // in place. The routine itself begins in SubState.Idle, so its first frame walks to
            // the building entry.
            if (OnArrivedAtPath != null) OnArrivedAtPath();
        });
    }

    /// <summary>
    /// Overload for buildings whose routine needs no outer walk. Tower builds its routine
    /// immediately, because the Tower routine walks to its own point from SubState.Idle. Every
    /// other type gets a walk and then Animation state with no routine at all.
    /// </summary>
    public void MoveTo(Vector3 position, V_ObjectInfo_NinjaTycoon_Building infoBuilding, System.Action OnArrivedAtPath = null) {
        if (subAnimation != null) {
            subAnimation.DestroySelf();
            subAnimation = null;
        }

        switch (infoBuilding.buildingType) {
        // Animation is set at once, so the next Update forwards to the new Tower routine. In this
        // branch OnArrivedAtPath is not used.
        case NinjaTycoon.BuildingType.Tower:
            // Avoid Pathfinding, Start Animation directly
            SetState(State.Animation);
            // Create Sub-Animation
            subAnimation = new SubAnimation.Tower() {
                ninjaLogic = this,
                objectWalkerAnimated = objectWalkerAnimated,
                objectWalkerPathfinding = objectWalkerPathfinding,
                unitAnimation = unitAnimation,
                infoBuilding = infoBuilding,
            };
            break;

        // On arrival, state becomes Animation while subAnimation stays null. Update's null check
        // then keeps the unit idle in place.
        default:
            SetState(State.Walking);
            objectWalkerAnimated.MoveTo(position, 3f, null, delegate (Vector3 vec) {
                // Establecer nuevo estado
                SetState(State.Animation);
                if (OnArrivedAtPath != null) OnArrivedAtPath();
            });
            break;
        }
    }

    public void DestroyParent() {
        parentObject.DestroySelf();
    }

    /// <summary>
    /// Compares infoBuilding by reference. The result is true only while in Animation with a
    /// routine bound to that exact building object.
    /// </summary>
    public bool IsDoingBuildingAnimation(V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
        return state == State.Animation && subAnimation != null && subAnimation.infoBuilding == infoBuilding;
    }

    /// <summary>
    /// Only a Tower routine is torn down. Its DestroySelf resets the sort offset and walks the
    /// ninja back toward the entry. State stays Animation, which Update tolerates with its null
    /// check.
    /// </summary>
    public void StopRaiding() {
        if (subAnimation != null && subAnimation is SubAnimation.Tower) {
            subAnimation.DestroySelf();
            subAnimation = null;
        }
    }

    public void TeleportTo(Vector3 position) {
        objectWalkerAnimated.TeleportTo(position);
    }

    /// <summary>
    /// Base class for building routines. The ninja logic fills the public fields through object
    /// initializers; subclass constructors set only their visual. subState starts at Idle, the
    /// enum's first value, which every subclass Update treats as the signal to walk to the building
    /// entry.
    /// </summary>
    public class SubAnimation {
        public V_ObjectLogic_NinjaTycoon_Ninja ninjaLogic;
        public V_ObjectWalkerAnimated objectWalkerAnimated;
        public V_ObjectWalker_Pathfinding objectWalkerPathfinding;
        public V_AnimationSystem.V_UnitAnimation unitAnimation;

        public V_ObjectInfo_NinjaTycoon_Building infoBuilding;
        public NinjaTycoon.SkillTraining skillTraining;

        /// <summary>
        /// Private to this class, but the nested subclasses can read it because nested types may
        /// access their enclosing type's private members.
        /// </summary>
        private SubState subState;

        public SubAnimation() {
        }

        /// <summary>
        /// Called once per frame by the ninja logic while in Animation. The base version does
        /// nothing.
        /// </summary>
        public virtual void Update(float deltaTime) {
        }

        private void SetSubState(SubState subState) {
            this.subState = subState;
        }

        /// <summary>
        /// Returns the normalized direction from the ninja's walker position to the building
        /// object.
        /// </summary>
        private Vector3 GetDirToBuilding() {
            return (infoBuilding.vObject.GetPosition() - objectWalkerAnimated.GetPosition()).normalized;
        }

        private void SetAnimationIdle() {
            SetSubState(SubState.Animation_Idle);
        }

        /// <summary>
        /// Pathfinding walk. Arrival sets Animation_Idle, which is the state in which each subclass
        /// Update launches its scripted loop.
        /// </summary>
        public void MoveTo(Vector3 position) {
            SetSubState(SubState.Walking);
            objectWalkerAnimated.MoveTo(position, 3f, null, delegate (Vector3 vec) {
                // Establecer nuevo estado
                SetSubState(SubState.Animation_Idle);
            });
        }
        /// <summary>
        /// Walks a fake path that skips pathfinding. Arrival sets Animation_Animating, which most
        /// subclass Updates ignore, so the callback chain alone decides the next step. Tower is the
        /// exception and polls in that state. A null callback is allowed.
        /// </summary>
        public void MoveToNoPathfinding(Vector3 position, System.Action onArrivedAtPosition, float finalPathMaxDistance = 3f) {
            SetSubState(SubState.Walking);
            objectWalkerPathfinding.SetFakePath(position, finalPathMaxDistance, null, delegate (Vector3 vec) {
                // Establecer nuevo estado
                SetSubState(SubState.Animation_Animating);
                // Ejecutar siguiente paso
                if (onArrivedAtPosition != null) onArrivedAtPosition();
            });
        }
        /// <summary>
        /// Copies the array into a new List first, so the Add in the list overload never changes
        /// the caller's array.
        /// </summary>
        public void MoveToNoPathfinding(Vector3[] positionArr, System.Action onArrivedAtPosition, float finalPathMaxDistance = 3f) {
            MoveToNoPathfinding(new List<Vector3>(positionArr), onArrivedAtPosition, finalPathMaxDistance);
        }
        public void MoveToNoPathfinding(List<Vector3> positionList, System.Action onArrivedAtPosition, float finalPathMaxDistance = 3f) {
            SetSubState(SubState.Walking);
            // Appends a copy of the last point, so n points reach SetFakePath as n + 1 with the
            // final point doubled. For example, [(76,51)] becomes [(76,51),(76,51)]. The caller's
            // list is modified, and an empty list throws ArgumentOutOfRangeException here.
            positionList.Add(positionList[positionList.Count - 1]);
            objectWalkerPathfinding.SetFakePath(positionList, finalPathMaxDistance, null, delegate (Vector3 vec) {
                // Establecer nuevo estado
                SetSubState(SubState.Animation_Animating);
                // Ejecutar siguiente paso
                if (onArrivedAtPosition != null) onArrivedAtPosition();
            });
        }

        /// <summary>
        /// Forces an animation type facing dir at frameRateMod. onAnimCompleted is called with no
        /// null check, so it must not be null. onAnimTrigger is optional, and because the trigger
        /// name is discarded, every trigger in the clip invokes it.
        /// </summary>
        private void PlayAnim(V_AnimationSystem.UnitAnimType unitAnimType, Vector3 dir, float frameRateMod, System.Action onAnimCompleted, System.Action onAnimTrigger = null) {
            unitAnimation.PlayAnimForced(unitAnimType, dir, frameRateMod,
                delegate (V_AnimationSystem.UnitAnim unitAnim) {
                    onAnimCompleted();
                },
                delegate (string trigger) {
                    if (onAnimTrigger != null) onAnimTrigger();
                });
        }

        /// <summary>
        /// Forces a specific clip with an optional frameRateMod that defaults to 1. The completion
        /// callback is required, because it is called without a null check.
        /// </summary>
        private void PlayAnim(V_AnimationSystem.UnitAnim unitAnim, System.Action onAnimCompleted, float frameRateMod = 1f) {
            unitAnimation.PlayAnimForced(unitAnim, frameRateMod,
                delegate (V_AnimationSystem.UnitAnim u) {
                    onAnimCompleted();
                });
        }

        /// <summary>
        /// Same as the clip overload, but adds an optional trigger callback that ignores the
        /// trigger name.
        /// </summary>
        private void PlayAnim(V_AnimationSystem.UnitAnim unitAnim, float frameRateMod, System.Action onAnimCompleted, System.Action onAnimTrigger) {
            unitAnimation.PlayAnimForced(unitAnim, frameRateMod,
                delegate (V_AnimationSystem.UnitAnim u) {
                    onAnimCompleted();
                }, 
                delegate (string s) {
                    if (onAnimTrigger != null) onAnimTrigger();
                }
            );
        }

        /// <summary>
        /// Called by the ninja logic before it replaces or clears the routine. The base version
        /// does nothing, so TrainingField and SpecialTrainingField leave the ninja wherever it
        /// stands.
        /// </summary>
        public virtual void DestroySelf() {
        }


        /// <summary>
        /// Idle means not started. Walking means a walk is in flight. Animation_Idle means arrived
        /// at the entry and the loop should start. Animation_Animating means a scripted step is
        /// running.
        /// </summary>
        public enum SubState {
            Idle,
            Walking,
            Animation_Idle,
            Animation_Animating,
        }



        /// <summary>
        /// Loops one of four drills at a training field, chosen by the training's skill type. All
        /// waypoint arrays are offsets from the building object's position. GetPathListOffset turns
        /// them into world points at the moment each step starts, so a moved building is followed.
        /// </summary>
        public class TrainingField : SubAnimation {
            private V_ObjectInfo_NinjaTycoon_Building.Visual_TrainingField trainingFieldVisual;

            /// <summary>
            /// The stealth loop closes on (20,13). entranceToStealth ends there,
            /// stealthBushRightLeft starts there, and stealthToStealthStart ends there again before
            /// the next lap.
            /// </summary>
            private Vector3[] entranceToStealth = new Vector3[] { new Vector3(0, -1), new Vector3(11, 13.5f), new Vector3(20, 13f) };
            private Vector3[] stealthBushRightLeft = new Vector3[] { new Vector3(20f, 13f), new Vector3(13.4f, 20f), new Vector3(0f, 27f), new Vector3(-9.6f, 20), new Vector3(-22, 25), new Vector3(-24, 15), new Vector3(-4,13) };
            private Vector3[] stealthBushLeftRight = new Vector3[] { new Vector3(-9.4f, 8.3f), new Vector3(-12.7f, 19), new Vector3(0, 27.6f), new Vector3(13.5f, 18.5f), new Vector3(7.6f, 10f) };
            private Vector3[] stealthToStealthStart = new Vector3[] { new Vector3(7.6f, 8.5f), new Vector3(17.6f, 25.8f), new Vector3(29.4f, 21.9f), new Vector3(20, 13) };

            /// <summary>
            /// entranceToSupport ends at (-24,1). After that, the support lap shuttles along x =
            /// -24 between the cupboard at y = 6 and the table at y = -13.
            /// </summary>
            private Vector3[] entranceToSupport = new Vector3[] { new Vector3(-24f, 1) };
            private Vector3[] supportCupboardToTable = new Vector3[] { new Vector3(-24, 6), new Vector3(-24, -13) };
            private Vector3[] supportTableToCupboard = new Vector3[] { new Vector3(-24, -13), new Vector3(-24, 6) };

            public TrainingField(V_ObjectInfo_NinjaTycoon_Building.Visual_TrainingField trainingFieldVisual) {
                this.trainingFieldVisual = trainingFieldVisual;
            }

            /// <summary>
            /// Idle walks to the entry, and arrival sets Animation_Idle, which starts one drill.
            /// The drill's first MoveToNoPathfinding sets Walking at once, so each entry arrival
            /// starts the drill only once.
            /// </summary>
            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    switch (skillTraining.GetSkillType()) {
                    // Skill types without their own case fall back to the stealth drill.
                    default:
                    case NinjaTycoon.Ninja.Skill.Type.Stealth:
                        MoveToStealth();
                        break;
                    case NinjaTycoon.Ninja.Skill.Type.Attack:
                        MoveToAttack();
                        break;
                    case NinjaTycoon.Ninja.Skill.Type.Support:
                        MoveToSupport();
                        break;
                    case NinjaTycoon.Ninja.Skill.Type.Agility:
                        MoveToAgility();
                        break;
                    }
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }

            /// <summary>
            /// Spawns a shuriken at the ninja's position, sets its PositionMeshSorter offset to
            /// 1000 and its scale to 1.7, and plays its flying clip. A slide logic then moves it
            /// through its own transform setter and getter toward targetPosition and destroys it on
            /// arrival. No damage is dealt here.
            /// </summary>
            private void SpawnShuriken(Vector3 targetPosition) {
                V_Object ninjaObject = ninjaLogic.GetParentObject();

                V_Object shuriken = V_Object.CreateSkeleton(ninjaObject.GetPosition(), NinjaTycoonInspectorContainer.i.m_Shuriken);
                shuriken.SetUpdateType(V_Main.UpdateType.Unit);
                shuriken.GetLogic<V_IObjectTransformBody>().GetBodyTransform().GetComponent<PositionMeshSorter>().offset = 1000;
                shuriken.GetLogic<V_IObjectTransformBody>().GetBodyTransform().localScale = new Vector3(1.7f, 1.7f, 1.0f);
                shuriken.GetLogic<V_AnimationSystem.V_UnitAnimation>().PlayAnimForced(V_AnimationSystem.UnitAnim.GetUnitAnim("ShurikenFlying"), 2f);

                V_IObjectTransform shurikenTransform = shuriken.GetLogic<V_IObjectTransform>();

                V_ObjectLogic_SlideNoRaycast shurikenSlide = new V_ObjectLogic_SlideNoRaycast(shuriken, shurikenTransform.SetPosition, shurikenTransform.GetPosition, targetPosition, 8, delegate () {
                    // Arrived at target position, destroy shuriken
                    shuriken.DestroySelf();
                }, shuriken.GetSuperLogic(), 999, 3f);
                shuriken.AddActiveLogic(shurikenSlide);
            }

            /// <summary>
            /// Walks from the entry to the loop start with a final path distance of 0.5, then hands
            /// over to the repeating lap.
            /// </summary>
            private void MoveToStealth() {
                MoveToNoPathfinding(GetPathListOffset(entranceToStealth), MoveToStealthAnim, 0.5f);
            }
            /// <summary>
            /// One lap runs in this order: right-to-left bush route, stab up-right, left-to-right
            /// route, stab up-left, then back to (20,13). The last callback calls this method
            /// again, starting the next lap.
            /// </summary>
            private void MoveToStealthAnim() {
                MoveToNoPathfinding(GetPathListOffset(stealthBushRightLeft), delegate () {
                    PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("KunaiStabUpRight"), delegate () {
                        MoveToNoPathfinding(GetPathListOffset(stealthBushLeftRight), delegate () {

                            PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("KunaiStabUpLeft"), delegate () {
                                MoveToNoPathfinding(GetPathListOffset(stealthToStealthStart), MoveToStealthAnim, 0.5f);
                            });
                        }, 0.1f);
                    });
                }, 0.1f);
            }

            /// <summary>
            /// Walks from the entry to (-24,1), then starts the repeating support lap.
            /// </summary>
            private void MoveToSupport() {
                MoveToNoPathfinding(GetPathListOffset(entranceToSupport), MoveToSupportAnim, 0.5f);
            }
            /// <summary>
            /// One lap runs cupboard to table, plays MixVials, goes table to cupboard, and plays
            /// dBareHands_IdleUp twice at frameRateMod 0.3. The last completion then starts the lap
            /// again.
            /// </summary>
            private void MoveToSupportAnim() {
                MoveToNoPathfinding(GetPathListOffset(supportCupboardToTable), delegate () {
                    PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("MixVials"), delegate () {
                        MoveToNoPathfinding(GetPathListOffset(supportTableToCupboard), delegate () {
                            PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), delegate () {
                                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), delegate () {
                                    MoveToSupportAnim();
                                }, 0.3f);
                            }, 0.3f);
                        }, 0.5f);
                    });
                }, 0.5f);
            }

            /// <summary>
            /// Walks to the first throwing spot at (-14,-12.6) from the building. The final
            /// callback of each lap returns here, so every lap starts with this walk.
            /// </summary>
            private void MoveToAttack() {
                MoveToNoPathfinding(GetPathListOffset(new Vector3(-14f, -12.6f)), MoveToAttackAnim, 0.5f);
            }
            /// <summary>
            /// Each lap makes three throws, from (-14,-12.6), (0,-21.4) and (10,-12.6), each clip
            /// playing at frameRateMod 0.5. All throws aim at building + (0,19.8); with the
            /// building at (100,50), the target is (100,69.8). Each throw spawns one shuriken from
            /// a 0.05 s FunctionTimer and another from the clip's trigger.
            /// </summary>
            private void MoveToAttackAnim() {
                FunctionTimer.Create(delegate () {
                    SpawnShuriken(infoBuilding.vObject.GetPosition() + new Vector3(0, 19.8f));
                }, 0.05f);

                PlayAnim(
                    V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_AttackUpRight"),
                    0.5f,
                    delegate () {
                        MoveToNoPathfinding(GetPathListOffset(new Vector3(0, -21.4f)), delegate () {
                            FunctionTimer.Create(delegate () {
                                SpawnShuriken(infoBuilding.vObject.GetPosition() + new Vector3(0, 19.8f));
                            }, 0.05f);
                            PlayAnim(
                                V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_AttackUp"),
                                0.5f,
                                delegate () {
                                    MoveToNoPathfinding(GetPathListOffset(new Vector3(10, -12.6f)), delegate () {
                                        FunctionTimer.Create(delegate () {
                                            SpawnShuriken(infoBuilding.vObject.GetPosition() + new Vector3(0, 19.8f));
                                        }, 0.05f);
                                        PlayAnim(
                                            V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_AttackUpLeft"),
                                            0.5f,
                                            delegate () {
                                                MoveToAttack();
                                            },
                                            delegate () {
                                                SpawnShuriken(infoBuilding.vObject.GetPosition() + new Vector3(0, 19.8f));
                                            }
                                        );
                                    }, 0.2f);
                                },
                                delegate () {
                                    SpawnShuriken(infoBuilding.vObject.GetPosition() + new Vector3(0, 19.8f));
                                }
                            );
                        }, 0.2f);
                    },
                    delegate () {
                        // Slice trigger
                        SpawnShuriken(infoBuilding.vObject.GetPosition() + new Vector3(0, 19.8f));
                    }
                );
            }



            /// <summary>
            /// Walks to (7,-20.7), then makes four hops. Each hop plays OneLeggedUp, then slides
            /// the ninja itself by passing the walker's TeleportTo and GetPosition as setter and
            /// getter, which moves it without walking. The hops land at (19,-11), (30,-0.7),
            /// (19,10.7) and (7,4), and the last one restarts from the walk.
            /// </summary>
            private void MoveToAgility() {
                MoveToNoPathfinding(GetPathListOffset(new Vector3(7, -20.7f)), delegate () {
                    PlayAnim(
                        V_AnimationSystem.UnitAnim.GetUnitAnim("OneLeggedUp"),
                        delegate () {
                            ninjaLogic.GetParentObject().AddActiveLogic(new V_ObjectLogic_SlideNoRaycast(ninjaLogic.GetParentObject(), objectWalkerAnimated.TeleportTo, objectWalkerAnimated.GetPosition, infoBuilding.vObject.GetPosition() + new Vector3(19, -11), 10, delegate () {
                                PlayAnim(
                                    V_AnimationSystem.UnitAnim.GetUnitAnim("OneLeggedUp"),
                                    delegate () {
                                        ninjaLogic.GetParentObject().AddActiveLogic(new V_ObjectLogic_SlideNoRaycast(ninjaLogic.GetParentObject(), objectWalkerAnimated.TeleportTo, objectWalkerAnimated.GetPosition, infoBuilding.vObject.GetPosition() + new Vector3(30, -0.7f), 10, delegate () {
                                            PlayAnim(
                                        V_AnimationSystem.UnitAnim.GetUnitAnim("OneLeggedUp"),
                                        delegate () {
                                            ninjaLogic.GetParentObject().AddActiveLogic(new V_ObjectLogic_SlideNoRaycast(ninjaLogic.GetParentObject(), objectWalkerAnimated.TeleportTo, objectWalkerAnimated.GetPosition, infoBuilding.vObject.GetPosition() + new Vector3(19, 10.7f), 10, delegate () {
                                                PlayAnim(
                                                    V_AnimationSystem.UnitAnim.GetUnitAnim("OneLeggedUp"),
                                                    delegate () {
                                                        ninjaLogic.GetParentObject().AddActiveLogic(new V_ObjectLogic_SlideNoRaycast(ninjaLogic.GetParentObject(), objectWalkerAnimated.TeleportTo, objectWalkerAnimated.GetPosition, infoBuilding.vObject.GetPosition() + new Vector3(7, 4), 10, delegate () {
                                                            MoveToAgility();
                                                        }, ninjaLogic.GetParentObject().GetSuperLogic(), 990, 0.1f));
                                                    }, 1f);
                                            }, ninjaLogic.GetParentObject().GetSuperLogic(), 990, 0.1f));
                                        }, 1f);
                                    }, ninjaLogic.GetParentObject().GetSuperLogic(), 990, 0.1f));
                                }, 1f);
                        }, ninjaLogic.GetParentObject().GetSuperLogic(), 990, 0.1f));
                    }, 1f);
                }, 0.5f);
            }



            /// <summary>
            /// Builds a fresh list on every call, adding the building's current position to each
            /// offset. A fresh list is needed because MoveToNoPathfinding appends to the list it
            /// receives.
            /// </summary>
            private List<Vector3> GetPathListOffset(Vector3[] positionArr) {
                List<Vector3> list = new List<Vector3>();
                foreach (var position in positionArr) {
                    list.Add(infoBuilding.vObject.GetPosition() + position);
                }
                return list;
            }
            /// <summary>
            /// Wraps a single offset point in a new one-element list, for the same append reason.
            /// </summary>
            private List<Vector3> GetPathListOffset(Vector3 position) {
                return new List<Vector3>() { infoBuilding.vObject.GetPosition() + position };
            }
        }



        /// <summary>
        /// Special training field with its own four drills, dispatched the same way as
        /// TrainingField. Offsets are again relative to the building object and converted step by
        /// step by GetPathListOffset.
        /// </summary>
        public class SpecialTrainingField : SubAnimation {
            private V_ObjectInfo_NinjaTycoon_Building.Visual_SpecialTrainingField specialTrainingFieldVisual;

            /// <summary>
            /// The three stealth routes chain end to start. stealthMovement_1 ends at (-7,15.3),
            /// where _2 starts, and _2 ends at (-11,-11), where _3 starts.
            /// </summary>
            private Vector3[] stealthMovement_1 = new Vector3[] { new Vector3(0f, 1.4f), new Vector3(21, 14), new Vector3(13.5f, 29f), new Vector3(-5.8f, 28.6f), new Vector3(-10, 19.2f), new Vector3(-7, 15.3f) };
            private Vector3[] stealthMovement_2 = new Vector3[] { new Vector3(-7f, 15.3f), new Vector3(-11, -11.0f) };
            private Vector3[] stealthMovement_3 = new Vector3[] { new Vector3(-11f, -11), new Vector3(4.9f, -0.2f), new Vector3(16, -7) };
            private Vector3[] attackMovement_1 = new Vector3[] { new Vector3(-13.7f, -10.5f) };
            private Vector3[] attackMovement_2 = new Vector3[] { new Vector3(14.6f, 1) };
            /// <summary>
            /// The support entrance path ends at (0.6,14), just below cabinet 1 at (0.6,14.5),
            /// where the support lap begins.
            /// </summary>
            private Vector3[] supportEntrance = new Vector3[] { new Vector3(-24.7f, -20.9f), new Vector3(-24.7f, 4), new Vector3(0.6f, 14f) };
            private Vector3[] supportMovement_Cabinet_1 = new Vector3[] { new Vector3(0.6f, 14.5f) };
            private Vector3[] supportMovement_Cabinet_2 = new Vector3[] { new Vector3(-10.8f, 14.5f) };
            private Vector3[] supportMovement_Cabinet_3 = new Vector3[] { new Vector3(12.1f, 14.5f) };
            private Vector3[] supportMovement_Cabinet_4 = new Vector3[] { new Vector3(-24.3f, 14.5f) };
            private Vector3[] supportMovement_Cabinet_5 = new Vector3[] { new Vector3(24.3f, 14.5f) };
            private Vector3[] supportMovement_Table = new Vector3[] { new Vector3(0.4f, -4.6f)};

            public SpecialTrainingField(V_ObjectInfo_NinjaTycoon_Building.Visual_SpecialTrainingField specialTrainingFieldVisual) {
                this.specialTrainingFieldVisual = specialTrainingFieldVisual;
            }

            /// <summary>
            /// Same dispatch as TrainingField: walk to the entry on Idle, then start one drill on
            /// Animation_Idle.
            /// </summary>
            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    switch (skillTraining.GetSkillType()) {
                    default:
                    case NinjaTycoon.Ninja.Skill.Type.Stealth:
                        MoveToStealth();
                        break;
                    case NinjaTycoon.Ninja.Skill.Type.Attack:
                        MoveToAttack();
                        break;
                    case NinjaTycoon.Ninja.Skill.Type.Support:
                        // For support, the entrance path is walked here, before MoveToSupport.
                        // Later laps therefore go straight from the table back to cabinet 1
                        // without repeating the entrance.
                        MoveToNoPathfinding(GetPathListOffset(supportEntrance), MoveToSupport, 0.5f);
                        break;
                    case NinjaTycoon.Ninja.Skill.Type.Agility:
                        MoveToAgility();
                        break;
                    }
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }



            /// <summary>
            /// Spawns a purely visual shuriken, exactly as in TrainingField: sort offset 1000,
            /// scale 1.7, destroyed on reaching targetPosition.
            /// </summary>
            private void SpawnShuriken(Vector3 targetPosition) {
                V_Object ninjaObject = ninjaLogic.GetParentObject();

                V_Object shuriken = V_Object.CreateSkeleton(ninjaObject.GetPosition(), NinjaTycoonInspectorContainer.i.m_Shuriken);
                shuriken.SetUpdateType(V_Main.UpdateType.Unit);
                shuriken.GetLogic<V_IObjectTransformBody>().GetBodyTransform().GetComponent<PositionMeshSorter>().offset = 1000;
                shuriken.GetLogic<V_IObjectTransformBody>().GetBodyTransform().localScale = new Vector3(1.7f, 1.7f, 1.0f);
                shuriken.GetLogic<V_AnimationSystem.V_UnitAnimation>().PlayAnimForced(V_AnimationSystem.UnitAnim.GetUnitAnim("ShurikenFlying"), 2f);

                V_IObjectTransform shurikenTransform = shuriken.GetLogic<V_IObjectTransform>();

                V_ObjectLogic_SlideNoRaycast shurikenSlide = new V_ObjectLogic_SlideNoRaycast(shuriken, shurikenTransform.SetPosition, shurikenTransform.GetPosition, targetPosition, 8, delegate () {
                    // Arrived at target position, destroy shuriken
                    shuriken.DestroySelf();
                }, shuriken.GetSuperLogic(), 999, 3f);
                shuriken.AddActiveLogic(shurikenSlide);
            }



            /// <summary>
            /// One lap runs three routes, each followed by a stab: up-right, up-left, then up-right
            /// again. The restart walks from (16,-7) back to the first route's start at (0,1.4).
            /// </summary>
            private void MoveToStealth() {
                MoveToNoPathfinding(GetPathListOffset(stealthMovement_1), delegate () {
                    PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("KunaiStabUpRight"), delegate () {
                        MoveToNoPathfinding(GetPathListOffset(stealthMovement_2), delegate () {
                            PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("KunaiStabUpLeft"), delegate () {
                                MoveToNoPathfinding(GetPathListOffset(stealthMovement_3), delegate () {
                                    PlayAnim(
                                        V_AnimationSystem.UnitAnim.GetUnitAnim("KunaiStabUpRight"), delegate () {
                                            MoveToStealth();
                                        });
                                }, 0.2f);
                            });
                        }, 0.2f);
                    });
                }, 0.2f);
            }

            /// <summary>
            /// Each lap goes to (-13.7,-10.5) for a katana idle and slash down-left, then to
            /// (14.6,1) for the same facing down-right. It ends with a throw at building +
            /// (-1.1,39.8), spawned both from a 0.03 s timer and from the clip's trigger, and the
            /// throw's completion restarts the lap.
            /// </summary>
            private void MoveToAttack() {
                MoveToNoPathfinding(GetPathListOffset(attackMovement_1), delegate () {
                    PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("KatanaIdleDownLeft"), delegate () {
                        PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("KatanaDownLeft"), delegate () {
                            MoveToNoPathfinding(GetPathListOffset(attackMovement_2), delegate () {
                                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("KatanaIdleDownRight"), delegate () {
                                 PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("KatanaDownRight"), delegate () {
                                     FunctionTimer.Create(delegate () {
                                         SpawnShuriken(infoBuilding.vObject.GetPosition() + new Vector3(-1.1f, 39.8f));
                                     }, 0.03f);
                                     PlayAnim(
                                     V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_AttackUpLeft"),
                                     1f,
                                     delegate () {
                                         MoveToAttack();
                                     },
                                    delegate () {
                                        SpawnShuriken(infoBuilding.vObject.GetPosition() + new Vector3(-1.1f, 39.8f));
                                    });
                                 });
                                }, 1f);
                            }, 0.1f);
                        });
                    }, 1f);
                }, 0.1f);
            }

            /// <summary>
            /// Each lap visits cabinets 1, 2 and 3 in turn, playing dBareHands_IdleUp at each, then
            /// goes to the table for MixVials. The MixVials completion starts the next lap from
            /// cabinet 1.
            /// </summary>
            private void MoveToSupport() {
                MoveToNoPathfinding(GetPathListOffset(supportMovement_Cabinet_1), delegate () {
                    PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), delegate () {
                        MoveToNoPathfinding(GetPathListOffset(supportMovement_Cabinet_2), delegate () {
                            PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), delegate () {
                                MoveToNoPathfinding(GetPathListOffset(supportMovement_Cabinet_3), delegate () {
                                    PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), delegate () {
                                        MoveToNoPathfinding(GetPathListOffset(supportMovement_Table), delegate () {
                                            PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("MixVials"), delegate () {
                                                MoveToSupport();
                                            });
                                        }, 0.1f);
                                    });
                                }, 0.1f);
                            }, 0.2f);
                        }, 0.1f);
                    }, 0.2f);
                }, 0.1f);
            }

            /// <summary>
            /// Builds three local helpers and uses them to climb the right side with up-hops and
            /// descend the left side with down-hops. The last hop calls this method again.
            /// </summary>
            private void MoveToAgility() {
                // Slides the ninja to building + vec, using the walker's TeleportTo and
                // GetPosition as setter and getter, then calls OnSlideCompleted.
                System.Action<Vector3, System.Action> slideToPosition = delegate (Vector3 vec, System.Action OnSlideCompleted) {
                    V_Object obj = ninjaLogic.GetParentObject();
                    obj.AddActiveLogic(new V_ObjectLogic_SlideNoRaycast(obj, objectWalkerAnimated.TeleportTo, objectWalkerAnimated.GetPosition, infoBuilding.vObject.GetPosition() + vec, 10, delegate () {
                        OnSlideCompleted();
                    }, obj.GetSuperLogic(), 999, 0.1f));
                };
                // Plays OneLeggedUp to completion, then slides to the offset. The next step runs
                // only after the slide ends.
                System.Action<Vector3, System.Action> jumpToPosition = delegate (Vector3 vec, System.Action OnSlideCompleted) {
                    PlayAnim(
                        V_AnimationSystem.UnitAnim.GetUnitAnim("OneLeggedUp"),
                        delegate () {
                            slideToPosition(vec, delegate () {
                                OnSlideCompleted();
                            });
                        },
                        1f);
                };
                // Same as jumpToPosition, but plays OneLeggedDown for the descending side.
                System.Action<Vector3, System.Action> jumpToPositionDown = delegate (Vector3 vec, System.Action OnSlideCompleted) {
                    PlayAnim(
                        V_AnimationSystem.UnitAnim.GetUnitAnim("OneLeggedDown"),
                        delegate () {
                            slideToPosition(vec, delegate () {
                                OnSlideCompleted();
                            });
                        },
                        1f);
                };
                // Walks to (-11.5,37.9), then makes six down-hops alternating roughly between x =
                // -11 and x = -21.7, ending at (-11.7,-30). The last hop restarts the whole drill.
                System.Action secondJumpList = delegate () {
                    MoveToNoPathfinding(GetPathListOffset(new Vector3(-11.5f, 37.9f)), delegate () {
                        jumpToPositionDown(new Vector3(-10.8f, 31.6f), delegate () {
                            jumpToPositionDown(new Vector3(-21.6f, 20), delegate () {
                                jumpToPositionDown(new Vector3(-10.88f, 8.68f), delegate () {
                                    jumpToPositionDown(new Vector3(-21.74f, -2.44f), delegate () {
                                        jumpToPositionDown(new Vector3(-11.03f, -13.15f), delegate () {
                                            jumpToPositionDown(new Vector3(-11.7f, -30), delegate () {
                                                MoveToAgility();
                                            });
                                        });
                                    });
                                });
                            });
                        });
                    }, 0.1f);
                };
                // Walks to (14.3,-29.6), then makes five up-hops alternating between x ≈ 15.3 and
                // x ≈ 26, ending at (15.4,30.9). From there the left-side descent begins.
                MoveToNoPathfinding(GetPathListOffset(new Vector3(14.3f, -29.6f)), delegate () {
                    jumpToPosition(new Vector3(15.3f, -12.9f), delegate () {
                        jumpToPosition(new Vector3(26, -1.8f), delegate () {
                            jumpToPosition(new Vector3(15.3f, 9.2f), delegate () {
                                jumpToPosition(new Vector3(25.9f, 19.9f), delegate () {
                                    jumpToPosition(new Vector3(15.4f, 30.9f), delegate () {
                                        secondJumpList();
                                    });
                                });
                            });
                        });
                    });
                }, 0.1f);
            }



            private List<Vector3> GetPathListOffset(Vector3[] positionArr) {
                List<Vector3> list = new List<Vector3>();
                foreach (var position in positionArr) {
                    list.Add(infoBuilding.vObject.GetPosition() + position);
                }
                return list;
            }
            private List<Vector3> GetPathListOffset(Vector3 position) {
                return new List<Vector3>() { infoBuilding.vObject.GetPosition() + position };
            }
        }



        /// <summary>
        /// Raiding routine. It walks to 10 above the entry, climbs to 34 above the building object,
        /// then repeatedly throws damaging shurikens at whatever target the tower sub-building
        /// reports. SubAnimState tracks progress after the climb, and Tower_Attacking blocks new
        /// attacks until the current attack clip completes.
        /// </summary>
        public class Tower : SubAnimation {
            public enum SubAnimState {
                Idle,
                Tower_Idle,
                Tower_Attacking,
            }

            private V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Tower tower;
            /// <summary>
            /// Starts at Idle, and HandleSubAnimState ignores Idle until ArrivedAtTowerTop sets
            /// Tower_Idle.
            /// </summary>
            private SubAnimState subAnimState;

            public Tower() {
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    // The tower sub-building is read here rather than in the constructor, because
                    // infoBuilding is only assigned by the object initializer after the
                    // constructor has run.
                    subAnimState = SubAnimState.Idle;
                    tower = infoBuilding.subBuilding as V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Tower;
                    MoveTo(infoBuilding.GetEntryPosition() + new Vector3(0, 10f));
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    // ClimbTower begins with MoveToNoPathfinding, which sets Walking at once, so
                    // the climb starts only once.
                    ClimbTower();
                    break;
                case SubState.Animation_Animating:
                    // Animation_Animating is reached on arrival at the tower foot and lasts
                    // through the climb. HandleSubAnimState therefore runs every frame but does
                    // nothing until the ninja reaches the top.
                    HandleSubAnimState(deltaTime);
                    break;
                }
            }

            private void HandleSubAnimState(float deltaTime) {
                switch (subAnimState) {
                case SubAnimState.Idle:
                    break;
                case SubAnimState.Tower_Idle:
                    // Find Target
                    V_Object targetObject = tower.GetTargetObject();
                    if (targetObject != null) {
                        // Attack Target

                        subAnimState = SubAnimState.Tower_Attacking;

                        float attackSpeed = tower.GetAttackSpeed();
                        int attackDamageAmount = tower.GetAttackDamage();

                        V_Object ninjaObject = ninjaLogic.GetParentObject();
                        Vector3 dirToTarget = (targetObject.GetPosition() - ninjaObject.GetPosition()).normalized;

                        // Attack speed is passed as frameRateMod and the ninja faces the target's
                        // direction at attack start. Each trigger in the clip throws another
                        // shuriken.
                        PlayAnim(V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Attack"), dirToTarget, attackSpeed, delegate () {
                            // Animation completed
                            subAnimState = SubAnimState.Tower_Idle;
                        }, delegate () {
                            // Attack trigger
                            SpawnShuriken(targetObject, attackDamageAmount);
                        });

                        // A shuriken is also thrown 0.03 s after the attack starts, independent of
                        // the clip's triggers.
                        FunctionTimer.Create(delegate () {
                            SpawnShuriken(targetObject, attackDamageAmount);
                        }, 0.03f);
                    }
                    break;
                }
            }

            /// <summary>
            /// Throws a shuriken that deals damage. A target that is already dead gets none. The
            /// shuriken is drawn at scale 1.9 and is destroyed if the target dies before it lands.
            /// </summary>
            private void SpawnShuriken(V_Object targetObject, int attackDamageAmount) {
                if (targetObject.GetLogic<V_HealthSystem>().IsDead()) return;

                V_Object ninjaObject = ninjaLogic.GetParentObject();

                V_Object shuriken = V_Object.CreateSkeleton(ninjaObject.GetPosition(), NinjaTycoonInspectorContainer.i.m_Shuriken);
                shuriken.SetUpdateType(V_Main.UpdateType.Unit);
                shuriken.GetLogic<V_IObjectTransformBody>().GetBodyTransform().GetComponent<PositionMeshSorter>().offset = 1000;
                shuriken.GetLogic<V_IObjectTransformBody>().GetBodyTransform().localScale = new Vector3(1.9f, 1.9f, 1.0f);
                shuriken.GetLogic<V_AnimationSystem.V_UnitAnimation>().PlayAnimForced(V_AnimationSystem.UnitAnim.GetUnitAnim("ShurikenFlying"), 2f);



                // Each throw adds its own handler to the target's OnDead event, so a target that
                // is hit several times carries one handler per shuriken thrown at it.
                targetObject.GetLogic<V_HealthSystem>().OnDead += delegate (object sender, System.EventArgs e) {
                    shuriken.DestroySelf();
                };




                V_IObjectTransform shurikenTransform = shuriken.GetLogic<V_IObjectTransform>();

                // On arrival, the target is damaged with the ninja's object as the source, and
                // then the shuriken is destroyed.
                V_ObjectLogic_SlideNoRaycast shurikenSlide = new V_ObjectLogic_SlideNoRaycast(shuriken, shurikenTransform.SetPosition, shurikenTransform.GetPosition, targetObject.GetPosition(), 10, delegate () {
                    // Attack
                    targetObject.GetLogic<V_HealthSystem>().Damage(ninjaObject, attackDamageAmount);

                    // Arrived at target position, destroy shuriken
                    shuriken.DestroySelf();
                }, shuriken.GetSuperLogic(), 999, 8f);
                shuriken.AddActiveLogic(shurikenSlide);

                // Gives the slide the target's position getter, in addition to the position
                // captured when the slide was built.
                shurikenSlide.SetGetSlideTargetPosition(targetObject.GetPosition);
            }

            /// <summary>
            /// Sets the ninja's sort offset to 100 and walks without pathfinding to the tower foot
            /// at (0,-12). On arrival it starts the ladder clip and, at the same moment, a linear
            /// slide to (0,34), a rise of 46 units. The slide's completion, not the clip's, calls
            /// ArrivedAtTowerTop.
            /// </summary>
            private void ClimbTower() {
                V_Object parentObject = ninjaLogic.GetParentObject();
                parentObject.GetLogic<V_IObjectTransformBody>().GetBodyTransform().GetComponent<PositionMeshSorter>().offset = 100;
                MoveToNoPathfinding(
                    infoBuilding.vObject.GetPosition() + new Vector3(0f, -12),
                    delegate () {
                        PlayAnim(
                            V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_LadderUp"),
                            delegate () {
                            },
                            1f
                        );
                        parentObject.AddActiveLogic(new V_ObjectLogic_SlideLinearNoRaycast(
                            parentObject,
                            objectWalkerAnimated.TeleportTo,
                            objectWalkerAnimated.GetPosition,
                            infoBuilding.vObject.GetPosition() + new Vector3(0, 34f),
                            40f,
                            delegate () {
                                ArrivedAtTowerTop();
                            },
                            parentObject.GetSuperLogic(),
                            990,
                            0.1f
                        ));
                    },
                    0.1f
                );
            }

            /// <summary>
            /// Plays the idle-facing-down clip once, with an empty completion, and enables target
            /// polling by setting Tower_Idle.
            /// </summary>
            private void ArrivedAtTowerTop() {
                PlayAnim(
                    V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleDown"),
                    delegate () {

                    },
                    1f
                );

                subAnimState = SubAnimState.Tower_Idle;
            }

            /// <summary>
            /// Resets the ninja's sort offset to 10, then walks without pathfinding to 5 above the
            /// entry, with no callback.
            /// </summary>
            public override void DestroySelf() {
                V_Object parentObject = ninjaLogic.GetParentObject();
                parentObject.GetLogic<V_IObjectTransformBody>().GetBodyTransform().GetComponent<PositionMeshSorter>().offset = 10;
                MoveToNoPathfinding(infoBuilding.GetEntryPosition() + new Vector3(0f, 5f), null, 0.5f);
            }
        }



        /// <summary>
        /// Walks to the entry, then to building + (0,16). There it raises the ninja's sort offset
        /// to 100 and plays the Inspire clip in an endless loop.
        /// </summary>
        public class Inspire : SubAnimation {
            private V_ObjectInfo_NinjaTycoon_Building.Visual_Inspire inspireVisual;

            public Inspire(V_ObjectInfo_NinjaTycoon_Building.Visual_Inspire inspireVisual) {
                this.inspireVisual = inspireVisual;
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:

                    // MoveToNoPathfinding sets Walking at once, so this branch runs only once per
                    // entry arrival.
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(0f, 16f), delegate () {
                        V_Object parentObject = ninjaLogic.GetParentObject();
                        parentObject.GetLogic<V_IObjectTransformBody>().GetBodyTransform().GetComponent<PositionMeshSorter>().offset = 100;
                        PlayInspireAnim();
                    }, 0.1f);
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }

            /// <summary>
            /// Each completion starts the same clip again, so the loop continues until the routine
            /// is replaced.
            /// </summary>
            void PlayInspireAnim() {
                PlayAnim(
                    V_AnimationSystem.UnitAnim.GetUnitAnim("Inspire"),()=> {
                        PlayInspireAnim();
                    }
                );
            }

            /// <summary>
            /// Restores sort offset 10 and walks without pathfinding to 5 above the entry, with no
            /// callback.
            /// </summary>
            public override void DestroySelf() {
                V_Object parentObject = ninjaLogic.GetParentObject();
                parentObject.GetLogic<V_IObjectTransformBody>().GetBodyTransform().GetComponent<PositionMeshSorter>().offset = 10;
                MoveToNoPathfinding(infoBuilding.GetEntryPosition() + new Vector3(0f, 5f), null, 0.5f);
            }
        }



        /// <summary>
        /// Walks to the entry, then to building + (0,6.2). There it sets the ninja's sort offset to
        /// 15 and loops the LyingUp clip.
        /// </summary>
        public class Hospital : SubAnimation {
            private V_ObjectInfo_NinjaTycoon_Building.Visual_Hospital hospitalVisual;

            public Hospital(V_ObjectInfo_NinjaTycoon_Building.Visual_Hospital hospitalVisual) {
                this.hospitalVisual = hospitalVisual;
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:

                    // MoveToNoPathfinding sets Walking at once, so this branch runs only once per
                    // entry arrival.
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(0f, 6.2f), delegate () {
                        V_Object parentObject = ninjaLogic.GetParentObject();
                        parentObject.GetLogic<V_IObjectTransformBody>().GetBodyTransform().GetComponent<PositionMeshSorter>().offset = 15;
                        PlayInspireAnim();
                    }, 0.1f);
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }

            /// <summary>
            /// Loops LyingUp by replaying the clip from its own completion callback.
            /// </summary>
            void PlayInspireAnim() {
                PlayAnim(
                    V_AnimationSystem.UnitAnim.GetUnitAnim("LyingUp"), () => {
                        PlayInspireAnim();
                    }
                );
            }

            /// <summary>
            /// Restores sort offset 10 and walks without pathfinding to 5 above the entry, with no
            /// callback.
            /// </summary>
            public override void DestroySelf() {
                V_Object parentObject = ninjaLogic.GetParentObject();
                parentObject.GetLogic<V_IObjectTransformBody>().GetBodyTransform().GetComponent<PositionMeshSorter>().offset = 10;
                MoveToNoPathfinding(infoBuilding.GetEntryPosition() + new Vector3(0f, 5f), null, 0.5f);
            }
        }
    }


    /// <summary>
    /// Outer state of the ninja. Update has cases only for Idle, Walking, Waiting, Mission and
    /// Animation. The other values are never assigned by this class and fall through Update without
    /// action.
    /// </summary>
    public enum State {
        Idle,
        Walking,
        Waiting,
        Mission,
        Tower,
        Hospital,
        Inspire,
        Training,
        Hide,
        Animation,
    }
}

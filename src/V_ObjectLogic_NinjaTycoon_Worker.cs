/*
 * Drives one worker unit. While idle it wanders to random points. When sent to a building it walks
 * there and hands each frame's Update to a per-building SubAnimation that loops a scripted routine
 * of moves and animations. The outer class owns a coarse State plus the shared walker, pathfinding
 * and animation objects; on arrival it copies these into the chosen SubAnimation and switches to
 * Building, after which only SubAnimation.Update runs. Each SubAnimation keeps its own SubState,
 * and most of its loops are chains of completion callbacks that call each other again.
 * Construction and builder routines can register a forced walk back to the entry that runs before
 * the worker's next building assignment, with that assignment queued until the walk ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using CodeMonkey;
using static NinjaTycoon;

/// <summary>
/// Worker logic attached to a V_Object. Update runs through UpdateAsSuperLogicActive, and building
/// assignments arrive through the MoveTo overloads that take a building.
/// </summary>
public class V_ObjectLogic_NinjaTycoon_Worker : V_IObjectActiveLogic {

    /// <summary>
    /// Base for the per-building routines. Its public fields are empty after construction and are
    /// filled by the outer MoveTo only when the worker reaches the building. The outer class calls
    /// Update only in State.Building, which it sets after that wiring, so Update never sees the
    /// fields unset.
    /// </summary>
    public class SubAnimation {
        /// <summary>
        /// Idle is the default value of a new instance, so the first Update walks to the entry.
        /// Walking and Animation_Animating are waiting phases that only a movement or animation
        /// callback ends. Animation_Idle tells the subclass to start or restart its loop.
        /// </summary>
        public enum SubState {
            Idle,
            Walking,
            Animation_Idle,
            Animation_Animating,
        }

        public V_ObjectLogic_NinjaTycoon_Worker workerLogic;
        public V_ObjectWalkerAnimated objectWalkerAnimated;
        public V_ObjectWalker_Pathfinding objectWalkerPathfinding;
        public V_AnimationSystem.V_UnitAnimation unitAnimation;
        public V_ObjectInfo_NinjaTycoon_Building infoBuilding;
        /// <summary>
        /// Private, but the nested subclasses' Update methods can still read it because nested
        /// types may access their enclosing type's private members.
        /// </summary>
        private SubState subState;

        public SubAnimation() {
        }

        /// <summary>
        /// Per-frame hook that subclasses override to switch on subState. The base version does
        /// nothing.
        /// </summary>
        public virtual void Update(float deltaTime) {
        }

        void SetSubState(SubState subState) {
            this.subState = subState;
        }

        /// <summary>
        /// Unit vector from the worker to the building's position, used to face hammer and idle
        /// animations toward the building. Unity's normalized gives a zero vector when the two
        /// positions coincide.
        /// </summary>
        Vector3 GetDirToBuilding() {
            return (infoBuilding.vObject.GetPosition() - objectWalkerAnimated.GetPosition()).normalized;
        }

        /// <summary>
        /// Passed as an animation completion callback to end a burst of animations. The next Update
        /// then sees Animation_Idle and starts a new burst.
        /// </summary>
        void SetAnimationIdle() {
            SetSubState(SubState.Animation_Idle);
        }

        /// <summary>
        /// Walks with the animated walker and sets Animation_Idle on arrival, so the following
        /// Update begins the building routine. Setting Walking first keeps Update from issuing the
        /// same move again every frame.
        /// </summary>
        public void MoveTo(Vector3 position) {
            SetSubState(SubState.Walking);
            objectWalkerAnimated.MoveTo(position, 3f, null, delegate (Vector3 vec) {
                SetSubState(SubState.Animation_Idle);
            });
        }

        /// <summary>
        /// Moves along a fake path straight to a point instead of pathfinding; every position
        /// inside a building is reached this way. The arrival callback sets Animation_Animating
        /// before it calls onArrivedAtPosition. Whatever that callback starts (an animation, a
        /// timer, another move) therefore decides the next phase, and a new move inside it sets
        /// Walking again. A null callback only changes the phase.
        /// </summary>
        public void MoveToNoPathfinding(Vector3 position, Action onArrivedAtPosition, float finalPathMaxDistance = 3f) {
            SetSubState(SubState.Walking);
            objectWalkerPathfinding.SetFakePath(position, finalPathMaxDistance, null, delegate (Vector3 vec) {
                SetSubState(SubState.Animation_Animating);
                if (onArrivedAtPosition != null) {
                    onArrivedAtPosition();
                }
            });
        }

        /// <summary>
        /// Plays an animation type aimed along dir at frame rate 1 and adapts the library's
        /// per-UnitAnim completion callback to a plain Action. onAnimCompleted is invoked without a
        /// null check, so callers pass a delegate, even an empty one.
        /// </summary>
        void PlayAnim(V_AnimationSystem.UnitAnimType unitAnimType, Vector3 dir, Action onAnimCompleted) {
            unitAnimation.PlayAnimForced(unitAnimType, dir, 1f, delegate (V_AnimationSystem.UnitAnim unitAnim) {
                onAnimCompleted();
            });
        }

        /// <summary>
        /// Same adapter for a concrete UnitAnim with an optional frame rate. Hospital passes random
        /// rates between .1 and .5 here.
        /// </summary>
        void PlayAnim(V_AnimationSystem.UnitAnim unitAnim, Action onAnimCompleted, float frameRate = 1f) {
            unitAnimation.PlayAnimForced(unitAnim, frameRate, delegate (V_AnimationSystem.UnitAnim u) {
                onAnimCompleted();
            });
        }

        /// <summary>
        /// Variant that also forwards an animation trigger handler. The harvesting routines use it
        /// to play a sound whenever the animation fires a trigger.
        /// </summary>
        void PlayAnim(V_AnimationSystem.UnitAnim unitAnim, Action onAnimCompleted, float frameRate, V_AnimationSystem.V_UnitSkeleton.OnAnimTrigger onAnimTrigger) {
            unitAnimation.PlayAnimForced(unitAnim, frameRate, delegate (V_AnimationSystem.UnitAnim u) {
                onAnimCompleted();
            }, onAnimTrigger);
        }

        /// <summary>
        /// Cuts wood in an endless loop. The worker walks to a tree ready to cut, chops it a random
        /// number of times and cuts it. It then carries a wood bundle to a deposit point and
        /// returns to the next ready tree.
        /// </summary>
        public class HarvestWood : SubAnimation {
            private V_ObjectInfo_NinjaTycoon_Building.Visual_WoodGenerator woodGeneratorVisual;
            private int state;
            private int animCount;
            private int animCountMax;
            private V_ObjectInfo_NinjaTycoon_Building.Visual_WoodGenerator.Tree activeTree;
            /// <summary>
            /// Wood bundle sprite shown on the worker while carrying; null when empty-handed.
            /// </summary>
            private World_Sprite holdingWood;

            public HarvestWood(V_ObjectInfo_NinjaTycoon_Building.Visual_WoodGenerator woodGeneratorVisual) : base() {
                this.woodGeneratorVisual = woodGeneratorVisual;
                // A tree is picked at construction, but MoveToTree picks again before this value
                // is ever used.
                activeTree = woodGeneratorVisual.GetTreeReadyToCut();
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    // MoveTo sets Walking, so the walk to the entry is issued only once.
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                // Reached only once, after the entry walk. From then on the chain MoveToTree,
                // PlayWoodCutAnim, OnAnimComplete, MoveToWoodDeposit, ArrivedAtWoodDeposit keeps
                // itself going through callbacks.
                case SubState.Animation_Idle:
                    MoveToTree();
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }

            /// <summary>
            /// Replaces any held bundle with a fresh wood sprite parented to the worker's transform
            /// at offset (0, -3), so the bundle moves with the worker. The worker then walks to the
            /// deposit at the building position plus (19, -28).
            /// </summary>
            void MoveToWoodDeposit() {
                if (holdingWood != null) holdingWood.DestroySelf();
                holdingWood = new World_Sprite(workerLogic.parentObject.GetLogic<V_IObjectTransform>().GetTransform(), new Vector3(0, -3), Vector3.one, NinjaTycoonInspectorContainer.i.s_WoodBundle, Color.white);
                holdingWood.gameObject.AddComponent<PositionSpriteSorter>().SetOffset(10);
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(19, -28), ArrivedAtWoodDeposit, 1f);
            }

            /// <summary>
            /// Drops the bundle by destroying the sprite. The field is cleared so the next
            /// MoveToWoodDeposit does not destroy it a second time. The worker then starts on the
            /// next tree.
            /// </summary>
            void ArrivedAtWoodDeposit() {
                if (holdingWood != null) holdingWood.DestroySelf();
                holdingWood = null;
                MoveToTree();
            }

            void MoveToTree() {
                activeTree = woodGeneratorVisual.GetTreeReadyToCut();
                // Integer Random.Range excludes the upper bound, so each tree takes 8 to 13 chops.
                animCountMax = UnityEngine.Random.Range(8, 14);
                animCount = 0;
                // The tree's animationPosition is relative to the building. Arriving there starts
                // the first chop.
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + activeTree.animationPosition, PlayWoodCutAnim, 1f);
            }

            void PlayWoodCutAnim() {
                // Each chop plays the tree's own worker animation. The trigger callback plays the
                // plonk sound at the worker's position.
                PlayAnim(activeTree.workerUnitAnim, OnAnimComplete, 1f,  delegate (string s) {
                    Sound_Manager.PlaySound(Sound_Manager.Sound.LumberjackPlonk, workerLogic.parentObject.GetPosition());
                });
            }

            /// <summary>
            /// Counts finished chops. With animCountMax 8, MoveToTree's arrival starts the first
            /// chop and completions 1 to 7 replay it. So exactly 8 chops play, and the eighth
            /// completion cuts the tree and sends the worker to the deposit.
            /// </summary>
            void OnAnimComplete() {
                animCount++;
                if (animCount < animCountMax) {
                    PlayWoodCutAnim();
                } else {
                    activeTree.CutTree();
                    MoveToWoodDeposit();
                }
            }
        }
        /// <summary>
        /// Mines gold by cycling through six points around the building. At points 0, 2, 3 and 5
        /// the worker plays a mining animation several times. Points 1 and 4 are waypoints whose
        /// arrival moves straight on to the next point.
        /// </summary>
        public class GoldMine : SubAnimation {
            private int animCount;
            private int animCountMax;
            /// <summary>
            /// Starts at -1 so the first MoveToNewAnimPosition advances to point 0.
            /// </summary>
            private int positionIndex = -1;
            private int positionMax = 6;

            public GoldMine() : base() {
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    MoveToNewAnimPosition();
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }

            /// <summary>
            /// Maps a point to a mining animation name. Only 0, 1, 3 and 5 are listed. Any other
            /// index, including mining point 2, falls through default into case 1 and gets
            /// MineDownLeft.
            /// </summary>
            string GetUnitAnimForPosition(int positionIndex) {
                switch (positionIndex) {
                default:
                case 1: return "MineDownLeft";
                case 3: return "MineDownRight";
                case 5: return "MineUpRight";
                case 0: return "MineUpLeft";
                }
            }
            
            /// <summary>
            /// The index wraps with modulo positionMax, so 5 becomes 0. Each call rerolls the burst
            /// length to 4 to 7 (upper bound excluded) and walks to the point's offset from the
            /// building. The waypoint cases pass this method as their arrival callback, so their
            /// count reset has no effect.
            /// </summary>
            void MoveToNewAnimPosition() {
                positionIndex = (positionIndex + 1) % positionMax;
                animCountMax = UnityEngine.Random.Range(4, 8);
                animCount = 0;
                switch (positionIndex) {
                case 0:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(20, -5), PlayMineAnim, 1f);
                    break;
                case 1:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(30, 0), MoveToNewAnimPosition, 1f);
                    break;
                case 2:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(20, 17), PlayMineAnim, 1f);
                    break;
                case 3:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-20, 17), PlayMineAnim, 1f);
                    break;
                case 4:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-30, 0), MoveToNewAnimPosition, 1f);
                    break;
                case 5:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-20, -6), PlayMineAnim, 1f);
                    break;
                }
            }

            /// <summary>
            /// Plays the current point's mining animation at frame rate 1 and plays the ping sound
            /// on each animation trigger.
            /// </summary>
            void PlayMineAnim() {
                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim(GetUnitAnimForPosition(positionIndex)), OnAnimComplete, 1f,  delegate (string s) {
                    Sound_Manager.PlaySound(Sound_Manager.Sound.MinerPing, workerLogic.parentObject.GetPosition());
                });
            }

            /// <summary>
            /// Same counting as the wood cutter: animCountMax plays happen at one point, then the
            /// worker moves on.
            /// </summary>
            void OnAnimComplete() {
                animCount++;
                if (animCount < animCountMax) {
                    PlayMineAnim();
                } else {
                    MoveToNewAnimPosition();
                }
            }
        }
        /// <summary>
        /// Stone version of the mining loop with seven points. Points 1, 4 and 6 are waypoints and
        /// 0, 2, 3 and 5 are mining points, using the same animation mapping and ping sound as
        /// GoldMine.
        /// </summary>
        public class StoneHarvester : SubAnimation {
            private int animCount;
            private int animCountMax;
            private int positionIndex = -1;
            private int positionMax = 7;
            private int workerIndex;
            private V_ObjectInfo_NinjaTycoon_Building.Visual_StoneHarvester stoneHarvesterVisual;

            public StoneHarvester(V_ObjectInfo_NinjaTycoon_Building.Visual_StoneHarvester stoneHarvesterVisual) : base() {
                this.stoneHarvesterVisual = stoneHarvesterVisual;
                workerIndex = stoneHarvesterVisual.GetNextWorkerIndex();
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    MoveToNewAnimPosition();
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }

            /// <summary>
            /// Point 2 again falls through default to MineDownLeft. Points 1, 4 and 6 never reach
            /// this method because they are waypoints.
            /// </summary>
            string GetUnitAnimForPosition(int positionIndex) {
                switch (positionIndex) {
                default:
                case 1: return "MineDownLeft";
                case 3: return "MineDownRight";
                case 5: return "MineUpRight";
                case 0: return "MineUpLeft";
                }
            }
            
            /// <summary>
            /// The index runs 0 to 6 and wraps after 6. Offsets are relative to the building's
            /// position.
            /// </summary>
            void MoveToNewAnimPosition() {
                positionIndex = (positionIndex + 1) % positionMax;
                animCountMax = UnityEngine.Random.Range(4, 8);
                animCount = 0;
                switch (positionIndex) {
                case 0:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(19, -6), PlayMineAnim, 1f);
                    break;
                case 1:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(30, 0), MoveToNewAnimPosition, 1f);
                    break;
                case 2:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(20, 9), PlayMineAnim, 1f);
                    break;
                case 3:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-15, 6), PlayMineAnim, 1f);
                    break;
                case 4:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-25, 0), MoveToNewAnimPosition, 1f);
                    break;
                case 5:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-14, -10), PlayMineAnim, 1f);
                    break;
                case 6:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(0, -15), MoveToNewAnimPosition, 1f);
                    break;
                }
            }

            void PlayMineAnim() {
                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim(GetUnitAnimForPosition(positionIndex)), OnAnimComplete, 1f,  delegate (string s) {
                    Sound_Manager.PlaySound(Sound_Manager.Sound.MinerPing, workerLogic.parentObject.GetPosition());
                });
            }

            /// <summary>
            /// animCountMax plays happen at a mining point before the worker advances to the next
            /// point.
            /// </summary>
            void OnAnimComplete() {
                animCount++;
                if (animCount < animCountMax) {
                    PlayMineAnim();
                } else {
                    MoveToNewAnimPosition();
                }
            }
        }
        /// <summary>
        /// Iron version with the same seven-point cycle as StoneHarvester; only point 5's offset
        /// differs.
        /// </summary>
        public class IronHarvester : SubAnimation {
            private int animCount;
            private int animCountMax;
            private int positionIndex = -1;
            private int positionMax = 7;

            public IronHarvester() : base() {
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    MoveToNewAnimPosition();
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }

            string GetUnitAnimForPosition(int positionIndex) {
                switch (positionIndex) {
                default:
                case 1: return "MineDownLeft";
                case 3: return "MineDownRight";
                case 5: return "MineUpRight";
                case 0: return "MineUpLeft";
                }
            }
            
            /// <summary>
            /// Seven-point cycle. Points 1, 4 and 6 chain straight to the next point; the others
            /// start a burst of 4 to 7 mining plays.
            /// </summary>
            void MoveToNewAnimPosition() {
                positionIndex = (positionIndex + 1) % positionMax;
                animCountMax = UnityEngine.Random.Range(4, 8);
                animCount = 0;
                switch (positionIndex) {
                case 0:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(19, -6), PlayMineAnim, 1f);
                    break;
                case 1:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(30, 0), MoveToNewAnimPosition, 1f);
                    break;
                case 2:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(20, 9), PlayMineAnim, 1f);
                    break;
                case 3:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-15, 6), PlayMineAnim, 1f);
                    break;
                case 4:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-25, 0), MoveToNewAnimPosition, 1f);
                    break;
                case 5:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-11, -10), PlayMineAnim, 1f);
                    break;
                case 6:
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(0, -15), MoveToNewAnimPosition, 1f);
                    break;
                }
            }

            void PlayMineAnim() {
                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim(GetUnitAnimForPosition(positionIndex)), OnAnimComplete, 1f,  delegate (string s) {
                    Sound_Manager.PlaySound(Sound_Manager.Sound.MinerPing, workerLogic.parentObject.GetPosition());
                });
            }

            void OnAnimComplete() {
                animCount++;
                if (animCount < animCountMax) {
                    PlayMineAnim();
                } else {
                    MoveToNewAnimPosition();
                }
            }
        }
        /// <summary>
        /// Library routine driven by a timer in Update rather than by animation callbacks. The
        /// worker stands at its bookshelf, and each time the timer passes 5 it rolls whether to go
        /// and read at its table. While reading, the same kind of roll decides whether to keep
        /// reading or return to the shelf.
        /// </summary>
        public class Library : SubAnimation {
            enum SubAnimState {
                MovingToBookshelf,
                LookingAtBookshelf,
                MovingToTable,
                ReadingBook,
            }
            /// <summary>
            /// Index taken from the visual at construction. It selects this worker's own bookshelf
            /// and table.
            /// </summary>
            private int workerIndex;
            private float timer;
            private V_ObjectInfo_NinjaTycoon_Building.Visual_Library libraryVisual;
            /// <summary>
            /// Finer phase, used only while subState is Animation_Animating. MoveToNoPathfinding
            /// sets that subState on each arrival.
            /// </summary>
            private SubAnimState subAnimState;

            public Library(V_ObjectInfo_NinjaTycoon_Building.Visual_Library libraryVisual) : base() {
                this.libraryVisual = libraryVisual;
                workerIndex = libraryVisual.GetNextWorkerIndex();
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    // Reached once after the entry walk. Later phases go through
                    // HandleSubAnimState, because the looking and reading animations end with
                    // empty callbacks and never return to Animation_Idle.
                    MoveToBookshelf();
                    break;
                case SubState.Animation_Animating:
                    HandleSubAnimState(deltaTime);
                    break;
                }
            }

            /// <summary>
            /// During a move subState is Walking, so Update skips this method; the moving cases are
            /// reached only if Update calls in before the walk starts.
            /// </summary>
            void HandleSubAnimState(float deltaTime) {
                switch (subAnimState) {
                case SubAnimState.MovingToBookshelf:
                    break;
                case SubAnimState.LookingAtBookshelf:
                    timer += deltaTime;
                    if (timer >= 5f) {
                        // Random.Range(0, 100) yields 0 to 99, so values below 40 send the worker
                        // to the table 40% of the time. Otherwise the worker walks back to the
                        // same bookshelf, and LookAtBookshelf resets the timer on arrival.
                        int playerPick = UnityEngine.Random.Range(0, 100);
                        if (playerPick < 40) {
                            MoveToTable();
                        } else {
                            MoveToBookshelf();
                        }
                    }
                    break;
                case SubAnimState.MovingToTable:
                    break;
                case SubAnimState.ReadingBook:
                    timer += deltaTime;
                    if (timer >= 5f) {
                        // The 40% roll resets the timer, so the next roll comes after another 5.
                        // In the other 60% the worker returns to the bookshelf.
                        int playerPick = UnityEngine.Random.Range(0, 100);
                        if (playerPick < 40) {
                            // Continue reading book
                            timer = 0f;
                        } else {
                            MoveToBookshelf();
                        }
                    }
                    break;
                }
            }

            /// <summary>
            /// Looks up this worker's bookshelf. Its accessPosition is relative to the building.
            /// </summary>
            void MoveToBookshelf() {
                subAnimState = SubAnimState.MovingToBookshelf;
                V_ObjectInfo_NinjaTycoon_Building.Visual_Library.Bookshelf bookshelf = libraryVisual.GetBookshelf(workerIndex);
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + bookshelf.accessPosition, LookAtBookshelf, 1f);
            }

            /// <summary>
            /// Resets the timer for the next wait and plays the upward idle once. The empty
            /// completion leaves the worker standing until HandleSubAnimState decides what comes
            /// next.
            /// </summary>
            void LookAtBookshelf() {
                subAnimState = SubAnimState.LookingAtBookshelf;
                timer = 0f;
                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), delegate() {
                });
            }

            void MoveToTable() {
                subAnimState = SubAnimState.MovingToTable;
                V_ObjectInfo_NinjaTycoon_Building.Visual_Library.Table table = libraryVisual.GetTable(workerIndex);
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + table.accessPosition, ReadBook, 1f);
            }

            /// <summary>
            /// Same pattern as LookAtBookshelf with the ReadBook animation; the roll in
            /// HandleSubAnimState ends it.
            /// </summary>
            void ReadBook() {
                subAnimState = SubAnimState.ReadingBook;
                timer = 0f;
                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("ReadBook"), delegate() {
                });
            }
        }
        /// <summary>
        /// Blacksmith routine selected by worker index. Index 0, and any index above 2, hammers at
        /// the anvil forever. Indices 1 and 2 each fetch iron from their own pile on either side
        /// and carry it to a point near the anvil, then go back for more.
        /// </summary>
        public class Blacksmith : SubAnimation {
            enum SubAnimState {
                Nothing,
                WaitingForTimer,
            }

            private int workerIndex;
            private V_ObjectInfo_NinjaTycoon_Building.Visual_Blacksmith blacksmithVisual;
            /// <summary>
            /// Timer that ends the wait at an iron pile. HandleSubAnimState advances it by hand
            /// with the worker's deltaTime, so it runs only while subState is Animation_Animating
            /// and subAnimState is WaitingForTimer.
            /// </summary>
            private FunctionTimer.FunctionTimerObject functionTimerObject;
            /// <summary>
            /// Iron sprite carried from the pile toward the anvil; destroyed when the next trip
            /// starts.
            /// </summary>
            private World_Sprite holdingIron;
            private SubAnimState subAnimState;

            public Blacksmith(V_ObjectInfo_NinjaTycoon_Building.Visual_Blacksmith blacksmithVisual) : base() {
                this.blacksmithVisual = blacksmithVisual;
                workerIndex = blacksmithVisual.GetNextWorkerIndex();
                subAnimState = SubAnimState.Nothing;
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    // Reached once after the entry walk. The chosen routine then keeps itself
                    // going through callbacks.
                    switch (workerIndex) {
                    default:
                    case 0:
                        MoveToAnvil();
                        break;
                    case 1:
                        MoveToIronPile_1();
                        break;
                    case 2:
                        MoveToIronPile_2();
                        break;
                    }
                    break;
                case SubState.Animation_Animating:
                    HandleSubAnimState(deltaTime);
                    break;
                }
            }

            /// <summary>
            /// Only ticks the pile timer. Nothing covers the time before the worker reaches a pile.
            /// </summary>
            void HandleSubAnimState(float deltaTime) {
                switch (subAnimState) {
                case SubAnimState.Nothing:
                    break;
                case SubAnimState.WaitingForTimer:
                    functionTimerObject.Update(deltaTime);
                    break;
                }
            }


            /// <summary>
            /// Trip for worker 1. Any carried iron is destroyed, the wait phase is cleared, and the
            /// worker walks to the pile at (20, 17). On arrival a timer of 3 to 5 is created and
            /// the phase set to WaitingForTimer. When the timer fires, an iron sprite is attached
            /// to the worker at (0, -1) with scale 4. The worker then walks to (5, 2), and that
            /// arrival calls this method again to start the next trip.
            /// </summary>
            void MoveToIronPile_1() {
                if (holdingIron != null) holdingIron.DestroySelf();
                subAnimState = SubAnimState.Nothing;
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(20, 17), delegate () {
                    functionTimerObject = FunctionTimer.CreateObject(delegate () {
                        if (holdingIron != null) holdingIron.DestroySelf();
                        holdingIron = new World_Sprite(workerLogic.parentObject.GetLogic<V_IObjectTransform>().GetTransform(), new Vector3(0, -1), new Vector3(4, 4, 1), Resource.GetSprite(Resource.Type.Iron), Color.white);
                        holdingIron.gameObject.AddComponent<PositionSpriteSorter>().SetOffset(10);

                        MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(5, 2), MoveToIronPile_1, .5f);
                    }, UnityEngine.Random.Range(3f, 5f));
                    subAnimState = SubAnimState.WaitingForTimer;
                }, .5f);
            }

            /// <summary>
            /// Mirror of MoveToIronPile_1 for worker 2, with the pile at (-20, 17) and the drop
            /// point at (-5, 2).
            /// </summary>
            void MoveToIronPile_2() {
                if (holdingIron != null) holdingIron.DestroySelf();
                subAnimState = SubAnimState.Nothing;
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-20, 17), delegate () {
                    functionTimerObject = FunctionTimer.CreateObject(delegate () {
                        if (holdingIron != null) holdingIron.DestroySelf();
                        holdingIron = new World_Sprite(workerLogic.parentObject.GetLogic<V_IObjectTransform>().GetTransform(), new Vector3(0, -1), new Vector3(4, 4, 1), Resource.GetSprite(Resource.Type.Iron), Color.white);
                        holdingIron.gameObject.AddComponent<PositionSpriteSorter>().SetOffset(10);

                        MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-5, 2), MoveToIronPile_2, .5f);
                    }, UnityEngine.Random.Range(3f, 5f));
                    subAnimState = SubAnimState.WaitingForTimer;
                }, .5f);
            }

            /// <summary>
            /// The anvil worker walks to (5, 2), the same point where worker 1 drops its iron, and
            /// starts hammering.
            /// </summary>
            void MoveToAnvil() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(5, 2), PlayHammerAnim, .5f);
            }

            /// <summary>
            /// Passes itself as the completion callback, so HammerDownLeft replays with no end
            /// while the routine is active.
            /// </summary>
            void PlayHammerAnim() {
                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("HammerDownLeft"), PlayHammerAnim);
            }
        }
        /// <summary>
        /// Training field. Worker 0, and any index other than 1, stands at (15, -35); worker 1
        /// stands at (-15, -35). Both loop the downward idle animation.
        /// </summary>
        public class TrainingField : SubAnimation {
            private int workerIndex;
            private V_ObjectInfo_NinjaTycoon_Building.Visual_TrainingField trainingFieldVisual;

            public TrainingField(V_ObjectInfo_NinjaTycoon_Building.Visual_TrainingField trainingFieldVisual) : base() {
                this.trainingFieldVisual = trainingFieldVisual;
                workerIndex = trainingFieldVisual.GetNextWorkerIndex();
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    switch (workerIndex) {
                    default:
                    case 0:
                        MoveToPosition_1();
                        break;
                    case 1:
                        MoveToPosition_2();
                        break;
                    }
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }
            
            void MoveToPosition_1() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(15, -35), PlayIdleAnim, 0.2f);
            }

            void MoveToPosition_2() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-15, -35), PlayIdleAnim, 0.2f);
            }

            /// <summary>
            /// Loops by passing itself as the completion callback.
            /// </summary>
            void PlayIdleAnim() {
                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleDown"), PlayIdleAnim);
            }
        }
        /// <summary>
        /// Same as TrainingField with five standing spots: two below the building's position and
        /// three above it, chosen by worker index. Indices outside 0 to 4 use the first spot.
        /// </summary>
        public class SpecialTrainingField : SubAnimation {
            private int workerIndex;
            private V_ObjectInfo_NinjaTycoon_Building.Visual_SpecialTrainingField specialTrainingFieldVisual;

            public SpecialTrainingField(V_ObjectInfo_NinjaTycoon_Building.Visual_SpecialTrainingField specialTrainingFieldVisual) : base() {
                this.specialTrainingFieldVisual = specialTrainingFieldVisual;
                workerIndex = specialTrainingFieldVisual.GetNextWorkerIndex();
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    switch (workerIndex) {
                    default:
                    case 0:
                        MoveToPosition_1();
                        break;
                    case 1:
                        MoveToPosition_2();
                        break;
                    case 2:
                        MoveToPosition_3();
                        break;
                    case 3:
                        MoveToPosition_4();
                        break;
                    case 4:
                        MoveToPosition_5();
                        break;
                    }
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }
            
            void MoveToPosition_1() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(15, -35), PlayIdleAnim, 0.2f);
            }

            void MoveToPosition_2() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-15, -35), PlayIdleAnim, 0.2f);
            }

            void MoveToPosition_3() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(0, 43), PlayIdleAnim, 0.2f);
            }

            void MoveToPosition_4() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-28, 43), PlayIdleAnim, 0.2f);
            }

            void MoveToPosition_5() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(28, 43), PlayIdleAnim, 0.2f);
            }

            void PlayIdleAnim() {
                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleDown"), PlayIdleAnim);
            }
        }
        /// <summary>
        /// Construction worker. It picks a random point 20 units from the building in a random
        /// direction and hammers toward the building 5 to 9 times. It then picks a new point, and
        /// repeats until the construction area is fully built.
        /// </summary>
        public class ConstructionArea : SubAnimation {
            private int hammerCount;
            private int hammerCountMax;

            public ConstructionArea() : base() {
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    // Registers a walk back to the entry that the outer MoveTo runs before this
                    // worker's next building assignment. The outer code calls the delegate with
                    // OnArrivedAtForcedMovement, which then performs the queued assignment.
                    workerLogic.ForcedMovementBeforeMovement = delegate (Action OnForcedMovementComplete) {
                        MoveToNoPathfinding(infoBuilding.GetEntryPosition(), OnForcedMovementComplete, 3f);
                    };
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    hammerCount = 0;
                    // Integer range, so 5 to 9 hammers per spot.
                    hammerCountMax = UnityEngine.Random.Range(5, 10);
                    // MyUtils.GetRandomDir scaled by 20 gives this spot's offset from the
                    // building's position.
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + MyUtils.GetRandomDir() * 20f, delegate () {
                        PlayHammerAnim();
                    }, 3f);
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }

            void PlayHammerAnim() {
                // Checked before every hammer so the loop ends once building completes. The return
                // leaves subState at Animation_Animating, which Update ignores, so the worker
                // stays put until it is reassigned. The buildingType test comes first because
                // subBuilding is cast to ConstructionArea only for that type.
                if (infoBuilding.buildingType == BuildingType.ConstructionArea && (infoBuilding.subBuilding as V_ObjectInfo_NinjaTycoon_Building.SubBuilding.ConstructionArea).IsFullyBuilt()) {
                    // Construction Complete, stop animating
                    return;
                }

                hammerCount++;
                // With hammerCountMax 5, calls 1 to 4 loop back here and call 5 plays the last
                // hammer with SetAnimationIdle. So 5 hammers play at each spot before a new spot
                // is chosen.
                if (hammerCount < hammerCountMax) {
                    PlayAnim(V_AnimationSystem.UnitAnimType.GetUnitAnimType("Hammer"), GetDirToBuilding(), PlayHammerAnim);
                } else {
                    PlayAnim(V_AnimationSystem.UnitAnimType.GetUnitAnimType("Hammer"), GetDirToBuilding(), SetAnimationIdle);
                }
            }
        }
        /// <summary>
        /// Builders hut worker. Follows the ConstructionArea pattern without a completion check: it
        /// idles 5 to 14 times facing the building at a random point 16 units away, then moves to
        /// another point.
        /// </summary>
        public class BuildersHut : SubAnimation {
            private int idleCount;
            private int idleCountMax;

            public BuildersHut() : base() {
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    // Same forced walk back to the entry as in ConstructionArea, run before the
                    // worker's next building assignment.
                    workerLogic.ForcedMovementBeforeMovement = delegate (Action OnForcedMovementComplete) {
                        MoveToNoPathfinding(infoBuilding.GetEntryPosition(), OnForcedMovementComplete, 3f);
                    };
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    idleCount = 0;
                    // Integer range with the upper bound excluded, so 5 to 14 idles.
                    idleCountMax = UnityEngine.Random.Range(5, 15);
                    MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + MyUtils.GetRandomDir() * 16f, delegate () {
                        PlayIdleAnim();
                    }, 3f);
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }

            void PlayIdleAnim() {
                idleCount++;
                // With idleCountMax 5, calls 1 to 4 loop and call 5 ends with SetAnimationIdle,
                // which starts a new spot on the next Update.
                if (idleCount < idleCountMax) {
                    PlayAnim(V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Idle"), GetDirToBuilding(), PlayIdleAnim);
                } else {
                    PlayAnim(V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Idle"), GetDirToBuilding(), SetAnimationIdle);
                }
            }
        }
        /// <summary>
        /// Inspire building with up to four standing spots chosen by worker index. The two lower
        /// spots loop the upward idle and the two upper spots loop the downward idle. Indices above
        /// 3 use the first spot.
        /// </summary>
        public class Inspire : SubAnimation {
            private int workerIndex;
            private V_ObjectInfo_NinjaTycoon_Building.Visual_Inspire inspireVisual;

            public Inspire(V_ObjectInfo_NinjaTycoon_Building.Visual_Inspire inspireVisual) : base() {
                this.inspireVisual = inspireVisual;
                workerIndex = inspireVisual.GetNextWorkerIndex();
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    switch (workerIndex) {
                    default:
                    case 0:
                        MoveToPosition_1();
                        break;
                    case 1:
                        MoveToPosition_2();
                        break;
                    case 2:
                        MoveToPosition_3();
                        break;
                    case 3:
                        MoveToPosition_4();
                        break;
                    }
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }
            
            void MoveToPosition_1() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-19.6f, -13.3f), PlayIdleAnim_Up, 0.2f);
            }

            void MoveToPosition_2() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(19.6f, -13.3f), PlayIdleAnim_Up, 0.2f);
            }

            void MoveToPosition_3() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-19.6f, 27), PlayIdleAnim_Down, 0.2f);
            }

            void MoveToPosition_4() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(19.6f, 27), PlayIdleAnim_Down, 0.2f);
            }

            /// <summary>
            /// Both idle methods loop by passing themselves as their completion callback.
            /// </summary>
            void PlayIdleAnim_Down() {
                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleDown"), PlayIdleAnim_Down);
            }

            void PlayIdleAnim_Up() {
                PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), PlayIdleAnim_Up);
            }
        }
        /// <summary>
        /// Hospital. Each of three workers paces between two points at its own height and pauses
        /// with an idle animation at each end. Indices above 2 act as worker 0.
        /// </summary>
        public class Hospital : SubAnimation {
            private int workerIndex;
            private V_ObjectInfo_NinjaTycoon_Building.Visual_Hospital hospitalVisual;

            public Hospital(V_ObjectInfo_NinjaTycoon_Building.Visual_Hospital hospitalVisual) : base() {
                this.hospitalVisual = hospitalVisual;
                workerIndex = hospitalVisual.GetNextWorkerIndex();
            }

            public override void Update(float deltaTime) {
                switch (subState) {
                case SubState.Idle:
                    MoveTo(infoBuilding.GetEntryPosition());
                    break;
                case SubState.Walking:
                    break;
                case SubState.Animation_Idle:
                    switch (workerIndex) {
                    default:
                    case 0:
                        AnimWorker_0();
                        break;
                    case 1:
                        AnimWorker_1();
                        break;
                    case 2:
                        AnimWorker_2();
                        break;
                    }
                    break;
                case SubState.Animation_Animating:
                    break;
                }
            }
            
            /// <summary>
            /// Each leg is a nested callback: walk, play one idle at a random frame rate of .1 to
            /// .5 so pauses vary, walk to the other point, pause again, then call itself to repeat.
            /// </summary>
            void AnimWorker_0() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(6.4f, 19.2f), delegate () {
                    PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), delegate () {
                        MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(20.1f, 19.2f), delegate() {
                            PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), delegate () {
                                AnimWorker_0();
                            }, UnityEngine.Random.Range(.1f, .5f));
                        }, 0.2f);
                    }, UnityEngine.Random.Range(.1f, .5f));
                }, 0.2f);
            }

            /// <summary>
            /// Worker 1 paces between (5.6, 9.6) and (-4.8, 9.6), facing down.
            /// </summary>
            void AnimWorker_1() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(5.6f, 9.6f), delegate () {
                    PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleDown"), delegate () {
                        // Move to other side
                        MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-4.8f, 9.6f), delegate () {
                            PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleDown"), delegate () {
                                AnimWorker_1();
                            }, UnityEngine.Random.Range(.1f, .5f));
                        }, 0.2f);
                    }, UnityEngine.Random.Range(.1f, .5f));
                }, 0.2f);
            }

            /// <summary>
            /// Worker 2 paces between (5.6, -1) and (-4.8, -1), facing up.
            /// </summary>
            void AnimWorker_2() {
                MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(5.6f, -1), delegate () {
                    PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), delegate () {
                        // Move to other side
                        MoveToNoPathfinding(infoBuilding.vObject.GetPosition() + new Vector3(-4.8f, -1), delegate () {
                            PlayAnim(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"), delegate () {
                                AnimWorker_2();
                            }, UnityEngine.Random.Range(.1f, .5f));
                        }, 0.2f);
                    }, UnityEngine.Random.Range(.1f, .5f));
                }, 0.2f);
            }
        }
    }

    /// <summary>
    /// Coarse worker state. Update acts only on Idle and Building; for every other value it does
    /// nothing, and a callback or an outside call has to change it.
    /// </summary>
    public enum State {
        Idle,
        Walking,
        Waiting,
        Building,
        Hide,
        ConstructionArea,
        ForcedMovement,
    }

    /// <summary>
    /// Owning object. Its position is used for sounds and its transform parents carried sprites.
    /// </summary>
    public V_Object parentObject;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_ObjectWalker_Pathfinding objectWalkerPathfinding;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private NinjaTycoon.Worker worker;
    private State state;
    /// <summary>
    /// The active building routine. It is null while wandering or while walking to a building, and
    /// is set only on arrival.
    /// </summary>
    private SubAnimation subAnimation;
    /// <summary>
    /// One-shot walk that must happen before the next building assignment. ConstructionArea and
    /// BuildersHut routines set it, and MoveTo clears it when it is consumed.
    /// </summary>
    private Action<Action> ForcedMovementBeforeMovement;
    /// <summary>
    /// Pending building assignment, run when the forced walk ends. It holds at most one, so a later
    /// assignment made during the walk replaces an earlier one.
    /// </summary>
    private Action OnArrivedAtForcedMovementFunc;

    private bool TESTER;

    public V_ObjectLogic_NinjaTycoon_Worker(V_Object parentObject, V_ObjectWalkerAnimated objectWalkerAnimated, V_ObjectWalker_Pathfinding objectWalkerPathfinding, V_AnimationSystem.V_UnitAnimation unitAnimation, NinjaTycoon.Worker worker) : base() {
        this.parentObject = parentObject;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.objectWalkerPathfinding = objectWalkerPathfinding;
        this.unitAnimation = unitAnimation;
        this.worker = worker;

        // Starts Idle with no routine, so the first Update starts wandering.
        state = State.Idle;
        subAnimation = null;
    }

    public void Update(float deltaTime) {
        switch (state) {
        case State.Idle:
            // MoveTo switches to Walking, so a new random target is chosen only once per arrival.
            // The result is an endless wander while Idle.
            MoveTo(MyUtils.GetRandomPositionWithinRectangle(290f, 710f, 370f, 590f), State.Idle, null);
            break;
        case State.Walking:
        case State.Waiting:
            // Do nothing
            break;
        case State.Building:
            if (subAnimation != null) {
                subAnimation.Update(deltaTime);
            }
            break;
        }
    }

    /// <summary>
    /// Entry point for the object system while this logic is active. The inactive variant does
    /// nothing, so the worker is not updated then.
    /// </summary>
    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }
    
    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

    void SetState(State state) {
        this.state = state;
    }

    /// <summary>
    /// Stops the walker only if a walk is in progress, then returns the worker to wandering on the
    /// next Update.
    /// </summary>
    public void SetIdle() {
        if (state == State.Walking) {
            objectWalkerAnimated.StopMoving();
        }
        SetState(State.Idle);
    }

    /// <summary>
    /// Ends a forced walk. State goes to Idle first so the queued MoveTo does not hit the
    /// ForcedMovement branch and queue itself again. The pending delegate is copied and cleared
    /// before it is called, because that call may store a new pending delegate that clearing
    /// afterwards would erase.
    /// </summary>
    void OnArrivedAtForcedMovement() {
        SetState(State.Idle);
        if (OnArrivedAtForcedMovementFunc != null) {
            Action tmp = OnArrivedAtForcedMovementFunc;
            OnArrivedAtForcedMovementFunc = null;
            tmp();
        }
    }

    /// <summary>
    /// Plain move used for wandering. It clears any routine, walks, and on arrival sets
    /// onArrivedState and then calls the optional callback. It does not check for a forced walk in
    /// progress.
    /// </summary>
    public void MoveTo(Vector3 position, State onArrivedState, Action OnArrivedAtPath = null) {
        subAnimation = null;
        SetState(State.Walking);
        objectWalkerAnimated.MoveTo(position, 3f, null, delegate (Vector3 vec) {
            SetState(onArrivedState);
            if (OnArrivedAtPath != null) {
                OnArrivedAtPath();
            }
        });
    }

    /// <summary>
    /// Assigns the worker to a building. If a forced walk is running, the request is stored for
    /// OnArrivedAtForcedMovement to replay. If a forced walk is registered, it is taken and cleared
    /// so it runs only once, then started with this request queued behind it. Otherwise the worker
    /// walks to position and wires the routine only on arrival.
    /// </summary>
    public void MoveTo(Vector3 position, V_ObjectInfo_NinjaTycoon_Building infoBuilding, SubAnimation subAnimation, Action OnArrivedAtPath) {
        if (state == State.ForcedMovement) {
            // Queue!
            OnArrivedAtForcedMovementFunc = delegate () {
                MoveTo(position, infoBuilding, subAnimation, OnArrivedAtPath);
            };
            return;
        }

        if (ForcedMovementBeforeMovement != null) {
            Action<Action> forceMovement = ForcedMovementBeforeMovement;
            ForcedMovementBeforeMovement = null;
            SetState(State.ForcedMovement);
            OnArrivedAtForcedMovementFunc = delegate () {
                MoveTo(position, infoBuilding, subAnimation, OnArrivedAtPath);
            };
            forceMovement(OnArrivedAtForcedMovement);
            return;
        }
        
        // Called when worker has been sent to work at a building
        this.subAnimation = null;
        SetState(State.Walking);
        objectWalkerAnimated.MoveTo(position, 3f, null, delegate (Vector3 vec) {
            // Gives the routine the shared walker, pathfinding and animation objects and the
            // building before it is stored, so its first Update finds them set.
            subAnimation.workerLogic = this;
            subAnimation.objectWalkerAnimated = objectWalkerAnimated;
            subAnimation.objectWalkerPathfinding = objectWalkerPathfinding;
            subAnimation.unitAnimation = unitAnimation;
            subAnimation.infoBuilding = infoBuilding;
            this.subAnimation = subAnimation;

            // Building is set after the wiring so Update never forwards to a half-set routine.
            SetState(State.Building);
            if (OnArrivedAtPath != null) {
                OnArrivedAtPath();
            }
        });
    }

    /// <summary>
    /// Builds the routine for the building's type and passes it on. Unlisted types fall to the
    /// default, the ConstructionArea routine. For types that take a visual, the visual must be of
    /// the matching Visual class, because the as cast otherwise yields null and those constructors
    /// call methods on it. Each call takes a fresh worker index or tree from the visual.
    /// </summary>
    public void MoveTo(Vector3 position, V_ObjectInfo_NinjaTycoon_Building infoBuilding, Action OnArrivedAtPath) {
        SubAnimation subAnimation;
        switch (infoBuilding.buildingType) {
        default:
        case NinjaTycoon.BuildingType.ConstructionArea: subAnimation = new SubAnimation.ConstructionArea(); break;
        case NinjaTycoon.BuildingType.BuildersHut     : subAnimation = new SubAnimation.BuildersHut();      break;
        case NinjaTycoon.BuildingType.WoodGenerator   : subAnimation = new SubAnimation.HarvestWood(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_WoodGenerator);    break;
        case NinjaTycoon.BuildingType.GoldMine        : subAnimation = new SubAnimation.GoldMine();         break;
        case NinjaTycoon.BuildingType.HarvestStone    : subAnimation = new SubAnimation.StoneHarvester(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_StoneHarvester);    break;
        case NinjaTycoon.BuildingType.HarvestIron     : subAnimation = new SubAnimation.IronHarvester();    break;
        case NinjaTycoon.BuildingType.Library         : subAnimation = new SubAnimation.Library(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_Library);              break;
        case NinjaTycoon.BuildingType.Inspire         : subAnimation = new SubAnimation.Inspire(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_Inspire);              break;
        case NinjaTycoon.BuildingType.Hospital        : subAnimation = new SubAnimation.Hospital(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_Hospital);            break;
        case NinjaTycoon.BuildingType.Blacksmith      : subAnimation = new SubAnimation.Blacksmith(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_Blacksmith);          break;
        case NinjaTycoon.BuildingType.TrainingField   : subAnimation = new SubAnimation.TrainingField(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_TrainingField);    break;
        case NinjaTycoon.BuildingType.SpecialTrainingField: subAnimation = new SubAnimation.SpecialTrainingField(infoBuilding.visual as V_ObjectInfo_NinjaTycoon_Building.Visual_SpecialTrainingField);    break;
        }
        MoveTo(position, infoBuilding, subAnimation, OnArrivedAtPath);
    }

    public void DestroyParent() {
        parentObject.DestroySelf();
    }

    /// <summary>
    /// True only while the worker is in Building with the routine for this exact building. It is
    /// false while still walking there or during a forced walk.
    /// </summary>
    public bool IsDoingBuildingAnimation(V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
        return state == State.Building && subAnimation != null && subAnimation.infoBuilding == infoBuilding;
    }

    /// <summary>
    /// Moves the walker directly and leaves the worker's state unchanged.
    /// </summary>
    public void TeleportTo(Vector3 position) {
        objectWalkerAnimated.TeleportTo(position);
    }

    public void DEBUG_SetTester() {
        TESTER = true;
    }
}

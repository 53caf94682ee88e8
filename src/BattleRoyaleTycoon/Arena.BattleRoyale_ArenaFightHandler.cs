/*
 * Battle royale variant of the fight handler: besides the base fight, it draws a shrinking circle
 * over the arena and hurts guests standing outside it. Setup builds a mesh the size of the grid
 * and two textures. Each shrink step redraws a square texture with the resampled ring, crops it to
 * the grid's shape into the visible texture, and recomputes the safe radius in world units. Update
 * shrinks the circle on a timer and, on a cooldown, damages living guests beyond that radius,
 * while guests are sent to random spots inside it.
 */
using UnityEngine;
using System;
using CodeMonkey.Utils;
using System.Collections.Generic;
using System.Linq;

namespace BattleRoyaleTycoon {
    public partial class Arena {

        /// <summary>
        /// Logic for each arena fight when it's a Battle Royale fight
        /// </summary>
        private class BattleRoyale_ArenaFightHandler : ArenaFightHandler {

            private GameMode.BattleRoyale battleRoyaleGameMode;
            private V_Object circleObject;
            private V_ObjectLogic_GuestArenaAI guestCarryingFlag;

            /// <summary>
            /// Static and shared by all instances: the ring texture and its pixels are read on the
            /// first setup and reused as the unscaled source for every redraw.
            /// </summary>
            private static Texture2D circleTexture;
            private static Color[] baseCirclePixels;
            /// <summary>
            /// Texture pixels per grid quadrant; this links pixel sizes to world distances.
            /// </summary>
            private const int pixelsPerQuadrant = 5;

            /// <summary>
            /// The base constructor, which starts every guest, runs before SetupBattleRoyaleCircle,
            /// so the circle fields still hold defaults (radius 0) during it.
            /// </summary>
            public BattleRoyale_ArenaFightHandler(BuildingQuadrantSystem buildingQuadrantSystem, ItemsHandler itemsHandler, List<V_ObjectLogic_GuestArenaAI> guestArenaAIList, Action onFightCompleteAction, GameMode.BattleRoyale battleRoyaleGameMode, MapUsageQuadrantSystem mapUsageQuadrantSystem, ArenaDesireMap arenaDesireMap, ArenaPlacedItemsHandler arenaPlacedItemsHandler) : base(buildingQuadrantSystem, itemsHandler, guestArenaAIList, onFightCompleteAction, mapUsageQuadrantSystem, arenaDesireMap, arenaPlacedItemsHandler) {
                this.battleRoyaleGameMode = battleRoyaleGameMode;

                SetupBattleRoyaleCircle();
            }

            private Vector3 circleOriginPosition;

            private Texture2D largeCircleTexture;
            private Texture2D smallCircleTexture;
            private bool widthLargerThanHeight;
            private int largestSidePixels;
            /// <summary>
            /// Extra pixels along the grid's shorter side in the square texture; half of this is
            /// the crop offset.
            /// </summary>
            private int largestSideDifference;
            private Color[] baseColorArray;

            /// <summary>
            /// Pixels removed from the ring's diameter so far. It starts at 0 and grows by 2 per
            /// shrink step.
            /// </summary>
            private int circleReducedPixelSize;
            /// <summary>
            /// Safe radius in world units around circleOriginPosition, recomputed on every resize.
            /// </summary>
            private float circleSpawnPointDistance;
            /// <summary>
            /// Counts down and starts at 0, so the first Update shrinks the circle at once.
            /// </summary>
            private float shrinkCircleTimer;
            private float shrinkCircleTimerBase;

            private V_ICooldown circleDamageCooldown;

            private void SetupBattleRoyaleCircle() {
                if (circleTexture == null) {
                    circleTexture = Assets.i.t_BattleRoyaleCircle;
                    baseCirclePixels = circleTexture.GetPixels();
                }

                circleOriginPosition = buildingQuadrantSystem.GetCenterPosition();
                shrinkCircleTimerBase = 0.2f;

                circleDamageCooldown = new V_ICooldown_Class(.3f, true);

                GameObject circleGameObject = new GameObject("BattleRoyale_Circle", typeof(MeshFilter), typeof(MeshRenderer));
                Mesh circleMesh = null;
                // A quad sized width by height quadrants in world units, with UVs from 0 to 1, so
                // the cropped texture stretches over the whole grid.
                circleMesh = UtilsClass.CreateMesh(
                    Vector3.zero, 0f,
                    new Vector3(buildingQuadrantSystem.GetWidth(), buildingQuadrantSystem.GetHeight()) * buildingQuadrantSystem.GetQuadrantSize(),
                    new Vector2(0, 0),
                    new Vector2(1, 1)
                );
                circleGameObject.GetComponent<MeshFilter>().mesh = circleMesh;

                Material circleMaterial = new Material(Assets.i.m_White);
                
                widthLargerThanHeight = buildingQuadrantSystem.GetWidth() >= buildingQuadrantSystem.GetHeight();

                // Example: a 40 by 30 grid gives a 200 by 200 square texture, a 200 by 150 visible
                // texture and a difference of 50, so the crop starts at row 25.
                largestSidePixels = Mathf.Max(buildingQuadrantSystem.GetWidth(), buildingQuadrantSystem.GetHeight()) * pixelsPerQuadrant;

                largeCircleTexture = new Texture2D(largestSidePixels, largestSidePixels, TextureFormat.RGBA32, true);

                // Fill base color array
                baseColorArray = new Color[largeCircleTexture.width * largeCircleTexture.height];
                // A semi-transparent red fill. It resets the square texture before each redraw, so
                // pixels outside the resampled ring stay red.
                for (int i = 0; i < baseColorArray.Length; i++) {
                    baseColorArray[i] = new Color(1, 0, 0, 0.5f);
                }

                if (widthLargerThanHeight) {
                    largestSideDifference = Mathf.Abs(largeCircleTexture.height - buildingQuadrantSystem.GetHeight() * 5);
                } else {
                    largestSideDifference = Mathf.Abs(largeCircleTexture.width - buildingQuadrantSystem.GetWidth() * 5);
                }

                smallCircleTexture = new Texture2D(
                    buildingQuadrantSystem.GetWidth()  * pixelsPerQuadrant,
                    buildingQuadrantSystem.GetHeight() * pixelsPerQuadrant,
                    TextureFormat.RGBA32,
                    true
                );

                circleReducedPixelSize = 0;
                // Draws the ring at full size with no reduction, so the visible texture and the
                // radius are valid before the first Update.
                SetBattleRoyaleCircleSize(circleReducedPixelSize, out circleSpawnPointDistance);
                circleMaterial.mainTexture = smallCircleTexture;

                circleGameObject.GetComponent<MeshRenderer>().material = circleMaterial;
                this.circleObject = V_Object.CreateObjectGameObject(circleGameObject);
                // Placed at the grid center, the same point circleOriginPosition holds and from
                // which the radius is measured.
                circleObject.GetLogic<V_IObjectTransform>().SetPosition(
                    buildingQuadrantSystem.GetCenterPosition()
                );
            }

            /// <summary>
            /// Default step of 2 pixels every 0.2 s, which is 10 pixels, or 2 quadrants, of
            /// diameter per second.
            /// </summary>
            private void ShrinkCircle() {
                ShrinkCircle(2);
            }

            private void ShrinkCircle(int shrinkAmount) {
                circleReducedPixelSize += shrinkAmount;
                // Don't shrink more tha 70x (2m) so the center spot of the Top-Down view never disappears
                int maxDiameter = Mathf.Min(largeCircleTexture.width, largeCircleTexture.height) - 70;
                if (circleReducedPixelSize > maxDiameter) {
                    circleReducedPixelSize = maxDiameter;
                }
                SetBattleRoyaleCircleSize(circleReducedPixelSize, out circleSpawnPointDistance);
            }

            /// <summary>
            /// The radius is half the square side in world units minus half the reduction. With a
            /// 200 pixel side, quadrant size 10 and a reduction of 20, that is 40 * 10 / 2 - 2 * 10
            /// = 180.
            /// </summary>
            private void SetBattleRoyaleCircleSize(int circleReducedPixelSize, out float circleSpawnPointDistance) {
                circleSpawnPointDistance = (largestSidePixels * 1f / pixelsPerQuadrant) * buildingQuadrantSystem.GetQuadrantSize() / 2f - ((circleReducedPixelSize / 2f) / pixelsPerQuadrant) * buildingQuadrantSystem.GetQuadrantSize();

                // Clears the previous, larger ring back to the red fill before the new ring is
                // pasted.
                largeCircleTexture.SetPixels(baseColorArray);

                // Scale the Circle ring
                Color[] originalArray = baseCirclePixels;
                // Resamples the unscaled ring pixels into a square smaller than the texture by the
                // reduction on each axis.
                Color[] newArray = TextureScale.Bilinear(originalArray, circleTexture.width, circleTexture.height, largeCircleTexture.width - circleReducedPixelSize, largeCircleTexture.height - circleReducedPixelSize);

                // Replace existing pixels using start coordinates (bottom-left)
                int newWidth = largeCircleTexture.width - circleReducedPixelSize;
                int newHeight = largeCircleTexture.height - circleReducedPixelSize;
                // Pastes the ring centered. The offset is half the reduction, rounded down by
                // integer division.
                largeCircleTexture.SetPixels((largeCircleTexture.width - newWidth) / 2, (largeCircleTexture.height - newHeight) / 2, newWidth, newHeight, newArray);

                // Capture all pixels inside the border
                Color[] circlePixels;
                // Cuts the grid-shaped window from the middle of the square, offset along the
                // shorter axis by half the side difference.
                if (widthLargerThanHeight) {
                    circlePixels = largeCircleTexture.GetPixels(0, largestSideDifference / 2, smallCircleTexture.width, smallCircleTexture.height);
                } else {
                    circlePixels = largeCircleTexture.GetPixels(largestSideDifference / 2, 0, smallCircleTexture.width, smallCircleTexture.height);
                }

                // Overwrite the small circle texture
                smallCircleTexture.SetPixels(circlePixels);

                // Apply, otherwise doesn't show
                smallCircleTexture.Apply();
            }

            /// <summary>
            /// Falls back to the grid center once FightComplete has cleared circleObject.
            /// </summary>
            private Vector3 GetRandomPositionInsideCircle() {
                // Get a random Position inside the Circle
                if (circleObject != null) {
                    return circleObject.GetPosition() + UtilsClass.GetRandomDir(50);
                } else {
                    return buildingQuadrantSystem.GetCenterPosition();
                }
            }

            public override Vector3 GetGuestMoveToPosition(V_ObjectLogic_GuestArenaAI guestArenaAI) {
                // A random direction times a random distance up to the current safe radius, taken
                // from the grid center; the damage check measures from this same point.
                Vector3 randomPosition = UtilsClass.GetRandomDir() * UnityEngine.Random.Range(0, circleSpawnPointDistance);
                Vector3 positionInsideCircle = buildingQuadrantSystem.GetCenterPosition() + randomPosition;
                // Snap position to the Quadrant instead of random inside
                return buildingQuadrantSystem.GetWorldPositionFromQuadrant(buildingQuadrantSystem.GetQuadrantPositionFromWorld(positionInsideCircle));
            }

            public override V_ObjectLogic_GuestArenaAI GetTargetInRange(V_ObjectLogic_GuestArenaAI attacker) {
                return base.GetTargetInRange(attacker);
            }

            public override void Update(float deltaTime) {
                base.Update(deltaTime);

                // Base Update still runs first, so fight time and map usage keep counting on this
                // frame.
                if (IsFightCompleted()) {
                    // Fight has completed, stop logic
                    return;
                }

                shrinkCircleTimer -= deltaTime;
                if (shrinkCircleTimer <= 0) {
                    // Adding the base interval keeps the remainder, so one long frame yields only
                    // one shrink step.
                    shrinkCircleTimer += shrinkCircleTimerBase;
                    ShrinkCircle();
                }

                // Check if Guests are inside the correct Circle
                if (circleDamageCooldown.TryUpdateAutoResetNotZero(deltaTime)) {
                    // Each pass is gated by the 0.3 s cooldown created in SetupBattleRoyaleCircle.
                    foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in guestArenaAIList) {
                        if (guestArenaAI.IsDead()) {
                            // Dead, skip
                            continue;
                        }
                        // Only guests strictly beyond the radius count as outside. With a 180 unit
                        // radius, a guest 190 units from the origin takes 6 damage, with no
                        // attacker, on each pass.
                        if (Vector3.Distance(guestArenaAI.GetPosition(), circleOriginPosition) > circleSpawnPointDistance) {
                            // Outside the Circle! Damage
                            guestArenaAI.Damage(null, 6);
                        }
                    }
                }
            }

            /// <summary>
            /// Destroys the circle only once; clearing the reference makes repeat calls go straight
            /// to the base completion.
            /// </summary>
            protected override void FightComplete() {
                if (circleObject != null) {
                    circleObject.DestroySelf();
                    circleObject = null;
                }
                base.FightComplete();
            }

            public override bool ShouldDropItemOnDeath(V_ObjectLogic_GuestArenaAI guestArenaAI) {
                // Let Guest keep both the Head and the Weapon in this mode
                return false;
            }
        }
    }
}

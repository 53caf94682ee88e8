/*
 * Drives an arena's build panel. The constructor wires each tool button to report a State number
 * through the owner's SetState callback. SwitchState then turns the current state and mouse input
 * into edits on the bound arena. Show binds the panel to one Arena.BuildingComplete: it subscribes
 * to its events, fits the tool set to the game mode, and paints the size, layout, attribute and
 * rating bars; Hide removes the subscriptions. Each of the class's own Try methods snaps the mouse
 * to the park's building quadrant grid before passing it on. Show must run before any Try method
 * or bar refresh, since those use the bound arena without a null check.
 */
using UnityEngine;
using CodeMonkey.Utils;
using UnityEngine.UI;
using static MyUtils;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// Holds no Unity component itself and reaches its UI only through the transform passed to the
    /// constructor.
    /// </summary>
    public class BRT_Window_BuildArenaBase {

        /// <summary>
        /// Tool modes are plain int constants so they can travel through the int SetState callback.
        /// SwitchState and SwitchStateGhost match on them, so each value must stay distinct.
        /// </summary>
        public class State {
            public const int Idle = 0;
            public const int EntrancePosition = 1;
            public const int ExitPosition = 2;
            public const int AddBuilding_WallHigh = 3;
            public const int AddBuilding_WallChest = 4;
            public const int RemoveBuilding = 5;
            public const int ItemSlot = 6;
            public const int SpawnPosition = 7;
            public const int ItemPosition = 8;
            public const int RiskNone = 9;
            public const int RiskLow = 10;
            public const int RiskMed = 11;
            public const int RiskHigh = 12;
            public const int DesireNone = 13;
            public const int DesireDesire = 14;
            public const int DesireAvoid = 15;
            public const int SpawnPositionWithItem = 16;
            public const int SpawnPositionRed = 17;
            public const int SpawnPositionBlue = 18;
            public const int FlagPosition = 19;
            public const int BasePositionRed = 20;
            public const int BasePositionBlue = 21;
            public const int PlacedItem_HealthPack = 30;
            public const int PlacedItem_Flashbang = 31;
            public const int PlacedItem_FragGrenade = 32;
            /// <summary>
            /// One state covers every environment object kind; the kind itself is kept in
            /// environmentObjectType, which the clicked button sets.
            /// </summary>
            public const int EnvironmentObject = 60;
        }

        /// <summary>
        /// Set by Show and null until then. The tooltip and cost methods check it for null; the Try
        /// methods and bar refreshes do not.
        /// </summary>
        Arena.BuildingComplete arenaBuildingComplete;
        /// <summary>
        /// Show assigns it the same object as arenaBuildingComplete, held as its base type for the
        /// guest-open event. Its null test stands for both fields.
        /// </summary>
        BaseBuildingComplete baseBuildingComplete;
        Window_BuildBase windowBuildBase;
        /// <summary>
        /// Supplied by the owner. Buttons call it with a State value, and SwitchState calls it to
        /// move from entrance to exit to idle.
        /// </summary>
        System.Action<int> SetState;

        /// <summary>
        /// Last environment object kind chosen by button; SwitchState reads it when the state is
        /// EnvironmentObject.
        /// </summary>
        private Arena.EnvironmentObject.Type environmentObjectType;

        private Transform transform;

        /// <summary>
        /// Wires click handlers and tooltips once; later calls to Show rebind the panel to other
        /// arenas without rewiring.
        /// </summary>
        public BRT_Window_BuildArenaBase(Transform transform, Window_BuildBase windowBuildBase, System.Action<int> SetState) {
            this.transform = transform;
            this.windowBuildBase = windowBuildBase;
            this.SetState = SetState;
            
            // A button only changes the tool state; the actual placement happens later in
            // SwitchState when the mouse is used.
            transform.Find("wallHighBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.AddBuilding_WallHigh); };
            transform.Find("wallChestBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.AddBuilding_WallChest); };
            transform.Find("demolishBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.RemoveBuilding); };
            transform.Find("itemSlotBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.ItemSlot); };
            // itemPositionBtn, spawnPositionBtn, arenaPlacedItemsContainer and
            // environmentObjectsContainer are checked for null here. Every other child looked up
            // in this constructor must exist, or Find returns null and the chained call throws.
            if (transform.Find("itemPositionBtn") != null) {
                transform.Find("itemPositionBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.ItemPosition); };
            }
            if (transform.Find("spawnPositionBtn") != null) {
                // The single spawn button enters SpawnPositionWithItem rather than SpawnPosition,
                // so its clicks add team-less spawns with item None.
                transform.Find("spawnPositionBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.SpawnPositionWithItem); };
            }

            CodeMonkey.Utils.Tooltip_UI.AddTip(transform.Find("itemSlotBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.ItemSlot); });
            CodeMonkey.Utils.Tooltip_UI.AddTip(transform.Find("demolishBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.Demolish); });
            CodeMonkey.Utils.Tooltip_UI.AddTip(transform.Find("wallHighBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.HighWall); });
            CodeMonkey.Utils.Tooltip_UI.AddTip(transform.Find("wallChestBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.ChestWall); });
            if (transform.Find("spawnPositionBtn") != null) {
                CodeMonkey.Utils.Tooltip_UI.AddTip(transform.Find("spawnPositionBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.SpawnPositions); });
            }
            CodeMonkey.Utils.Tooltip_UI.AddTip(transform.Find("gameMode").Find("btn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.GameMode); });
            // Size and layout tooltips are passed as method groups, so their text is built when
            // shown and reflects whichever arena is bound at that moment.
            CodeMonkey.Utils.Tooltip_UI.AddTip(transform.Find("size").Find("btn"), GetTooltipSize);
            CodeMonkey.Utils.Tooltip_UI.AddTip(transform.Find("layout").Find("btn"), GetTooltipLayout);


            Transform arenaPlacedItemsContainer = transform.Find("arenaPlacedItemsContainer");
            if (arenaPlacedItemsContainer != null) {
                if (arenaPlacedItemsContainer.Find("healthPackBtn") != null) {
                    arenaPlacedItemsContainer.Find("healthPackBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.PlacedItem_HealthPack); };
                    CodeMonkey.Utils.Tooltip_UI.AddTip(arenaPlacedItemsContainer.Find("healthPackBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.HealthPack); });
                }

                if (arenaPlacedItemsContainer.Find("flashbangBtn") != null) {
                    arenaPlacedItemsContainer.Find("flashbangBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.PlacedItem_Flashbang); };
                    CodeMonkey.Utils.Tooltip_UI.AddTip(arenaPlacedItemsContainer.Find("flashbangBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.Flashbang); });
                }

                if (arenaPlacedItemsContainer.Find("fragGrenadeBtn") != null) {
                    arenaPlacedItemsContainer.Find("fragGrenadeBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.PlacedItem_FragGrenade); };
                    CodeMonkey.Utils.Tooltip_UI.AddTip(arenaPlacedItemsContainer.Find("fragGrenadeBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.FragGrenade); });
                }
            }

            // The team modes' tools: Show shows them only for the modes that need them.
            Transform teamSpawnsContainer = transform.Find("teamSpawnsContainer");
            // Team and flag tools are wired here whatever the mode; Show decides whether their
            // containers are visible.
            teamSpawnsContainer.Find("spawnPositionRedBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.SpawnPositionRed); };
            teamSpawnsContainer.Find("spawnPositionBlueBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.SpawnPositionBlue); };
            CodeMonkey.Utils.Tooltip_UI.AddTip(teamSpawnsContainer.Find("spawnPositionRedBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.SpawnPositions); });
            CodeMonkey.Utils.Tooltip_UI.AddTip(teamSpawnsContainer.Find("spawnPositionBlueBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.SpawnPositions); });
            Transform captureTheFlagContainer = transform.Find("captureTheFlagContainer");
            captureTheFlagContainer.Find("flagPositionBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.FlagPosition); };
            captureTheFlagContainer.Find("basePositionRedBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.BasePositionRed); };
            captureTheFlagContainer.Find("basePositionBlueBtn").GetComponent<Button_UI>().ClickFunc = () => { SetState(State.BasePositionBlue); };
            CodeMonkey.Utils.Tooltip_UI.AddTip(captureTheFlagContainer.Find("flagPositionBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.PlaceFlagPosition); });
            CodeMonkey.Utils.Tooltip_UI.AddTip(captureTheFlagContainer.Find("basePositionRedBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.PlaceBothBasePositions); });
            CodeMonkey.Utils.Tooltip_UI.AddTip(captureTheFlagContainer.Find("basePositionBlueBtn"), () => { return BRT_Localization.GetString(BRT_Localization.Key.PlaceBothBasePositions); });

            if (transform.Find("environmentObjectsContainer") != null) {
                // Buttons are found by name from each enum value: a value named X maps to the
                // child environmentObjectXBtn. Values without a matching child get no handler.
                Arena.EnvironmentObject.Type[] environmentObjectTypeArray = (Arena.EnvironmentObject.Type[]) System.Enum.GetValues(typeof(Arena.EnvironmentObject.Type));
                foreach (Arena.EnvironmentObject.Type type in environmentObjectTypeArray) {
                    Transform environmentObjectBtn = transform.Find("environmentObjectsContainer").Find("environmentObject" + type + "Btn");
                    if (environmentObjectBtn != null) {
                        // The foreach variable is a fresh copy per iteration, so each lambda keeps
                        // its own type. The click stores that type before changing state, so
                        // SwitchState later places that kind.
                        environmentObjectBtn.GetComponent<Button_UI>().ClickFunc = () => { environmentObjectType = type; SetState(State.EnvironmentObject); };
                        CodeMonkey.Utils.Tooltip_UI.AddTip(environmentObjectBtn, () => { return Arena.EnvironmentObject.GetNameString(type); });
                    }
                }
            }
        }

        /// <summary>
        /// With no arena bound, only the plain label is returned.
        /// </summary>
        private string GetTooltipLayout() {
            if (arenaBuildingComplete != null) {
                return BRT_Localization.GetString(BRT_Localization.Key.Layout) + ": " + Arena.GetArenaLayoutString(arenaBuildingComplete.GetArenaLayout());
            } else {
                return BRT_Localization.GetString(BRT_Localization.Key.Layout);
            }
        }

        /// <summary>
        /// Same pattern as GetTooltipLayout, for the arena size.
        /// </summary>
        private string GetTooltipSize() {
            if (arenaBuildingComplete != null) {
                return BRT_Localization.GetString(BRT_Localization.Key.Size) + ": " + Arena.GetArenaSizeString(arenaBuildingComplete.GetArenaSize());
            } else {
                return BRT_Localization.GetString(BRT_Localization.Key.Size);
            }
        }

        /// <summary>
        /// Does nothing until Show has bound an arena.
        /// </summary>
        public void IncreaseCost() {
            if (arenaBuildingComplete != null) {
                arenaBuildingComplete.IncreaseCost();
            }
        }

        /// <summary>
        /// Like IncreaseCost, this does nothing until an arena is bound.
        /// </summary>
        public void DecreaseCost() {
            if (arenaBuildingComplete != null) {
                arenaBuildingComplete.DecreaseCost();
            }
        }

        /// <summary>
        /// Acts on the current tool state. Each tool reads the mouse itself, so calling this with
        /// no click changes nothing. Idle has no case and does nothing.
        /// </summary>
        public void SwitchState(int state) {
            switch (state) {
            case State.EntrancePosition:
                // Entrance and exit are placed in order: a placed entrance moves the tool to
                // ExitPosition, and a placed exit returns it to Idle. On failure the state stays,
                // so a later call tries again.
                if (windowBuildBase.TryPlaceEntrance(true)) {
                    SetState(State.ExitPosition);
                }
                break;
            case State.ExitPosition:
                if (windowBuildBase.TryPlaceExit()) {
                    SetState(State.Idle);
                }
                break;
            case State.RemoveBuilding:
                windowBuildBase.TryRemoveBuilding();
                break;
            case State.ItemSlot:
                TryPlaceItemSlot();
                break;
            case State.SpawnPosition:
                // Team and item None produce team-less, item-less entries; the team modes use the
                // Red and Blue cases below instead.
                TryAddSpawnPosition(Arena.ArenaTeam.None);
                break;
            case State.ItemPosition:
                TryAddItemSpawnPosition(V_Item.Type.None);
                break;
            case State.SpawnPositionWithItem:
                TryAddSpawnPositionWithItem(Arena.ArenaTeam.None, V_Item.Type.None);
                break;
            case State.SpawnPositionRed:
                TryAddSpawnPositionWithItem(Arena.ArenaTeam.Red, V_Item.Type.None);
                break;
            case State.SpawnPositionBlue:
                TryAddSpawnPositionWithItem(Arena.ArenaTeam.Blue, V_Item.Type.None);
                break;
            case State.FlagPosition:
                TrySetFlagPosition();
                break;
            case State.BasePositionRed:
                TrySetBasePosition(Arena.ArenaTeam.Red);
                break;
            case State.BasePositionBlue:
                TrySetBasePosition(Arena.ArenaTeam.Blue);
                break;
            case State.AddBuilding_WallHigh:
                TryAddBuilding_WallHigh();
                break;
            case State.AddBuilding_WallChest:
                TryAddBuilding_WallChest();
                break;
            case State.RiskNone:
                TrySetRiskNone();
                break;
            case State.DesireNone:
                TrySetDesireNone();
                break;
            case State.DesireDesire:
                TrySetDesireDesire();
                break;
            case State.DesireAvoid:
                TrySetDesireAvoid();
                break;
            case State.PlacedItem_HealthPack:
                TryAddArenaPlacedItem(Arena.ArenaPlacedItem.Type.HealthPack);
                break;
            case State.PlacedItem_Flashbang:
                TryAddArenaPlacedItem(Arena.ArenaPlacedItem.Type.Flashbang);
                break;
            case State.PlacedItem_FragGrenade:
                TryAddArenaPlacedItem(Arena.ArenaPlacedItem.Type.FragGrenade);
                break;
            case State.EnvironmentObject:
                TryAddEnvironmentObject(environmentObjectType);
                break;
            }
        }

        /// <summary>
        /// Picks the cursor ghost for a state. Idle hides it, entrance and exit show their own
        /// shapes, and every other state shows one square, all turned to the build window's current
        /// direction.
        /// </summary>
        public void SwitchStateGhost(BuildingGhost.IGhostCaller ghostCaller, int state) {
            switch (state) {
            case State.Idle:
                BuildingGhost.Hide(ghostCaller);
                break;
            case State.EntrancePosition:
                BuildingGhost.Show(ghostCaller, BuildingGhost.GhostType.Entrance, windowBuildBase.GetBuildingDir());
                break;
            case State.ExitPosition:
                BuildingGhost.Show(ghostCaller, BuildingGhost.GhostType.Exit, windowBuildBase.GetBuildingDir());
                break;
            default:
                BuildingGhost.Show(ghostCaller, BuildingGhost.GhostType.SingleSquare, windowBuildBase.GetBuildingDir());
                break;
            }
        }

        /// <summary>
        /// Uses GetMouseButton, which is true while the button is held, so a drag fills item slots
        /// across many quadrants. The one-off placements below use GetMouseButtonDown, which is
        /// true only on the press frame, so one click adds one entry. True means the input was
        /// passed to the arena, not that the arena accepted it.
        /// </summary>
        public bool TryPlaceItemSlot() {
            if (Input.GetMouseButton(0) && IsPointerValid()) {
                arenaBuildingComplete.TryAddItemSlot(GetParkQuadrantWorldPosition());
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// The arena call's own outcome is not returned; the result only says a click on a valid
        /// pointer happened.
        /// </summary>
        public bool TryAddSpawnPosition(Arena.ArenaTeam arenaTeam) {
            if (Input.GetMouseButtonDown(0) && IsPointerValid()) {
                arenaBuildingComplete.TryAddSpawnPosition(GetParkQuadrantWorldPosition(), arenaTeam);
                return true;
            } else {
                return false;
            }
        }
        
        /// <summary>
        /// Passes both team and item on to the arena; every caller in SwitchState passes item None.
        /// </summary>
        public bool TryAddSpawnPositionWithItem(Arena.ArenaTeam arenaTeam, V_Item.Type itemType) {
            if (Input.GetMouseButtonDown(0) && IsPointerValid()) {
                arenaBuildingComplete.TryAddSpawnWithItemPosition(GetParkQuadrantWorldPosition(), arenaTeam, itemType);
                return true;
            } else {
                return false;
            }
        }

        public bool TryAddItemSpawnPosition(V_Item.Type itemType) {
            if (Input.GetMouseButtonDown(0) && IsPointerValid()) {
                arenaBuildingComplete.TryAddItemSpawnPosition(GetParkQuadrantWorldPosition(), itemType);
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// One press places one item of the given type at the snapped cell.
        /// </summary>
        public bool TryAddArenaPlacedItem(Arena.ArenaPlacedItem.Type arenaPlacedItemType) {
            if (Input.GetMouseButtonDown(0) && IsPointerValid()) {
                arenaBuildingComplete.TryAddArenaPlacedItem(GetParkQuadrantWorldPosition(), arenaPlacedItemType);
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Receives the kind stored by the environment button, by way of SwitchState.
        /// </summary>
        public bool TryAddEnvironmentObject(Arena.EnvironmentObject.Type environmentObjectType) {
            if (Input.GetMouseButtonDown(0) && IsPointerValid()) {
                arenaBuildingComplete.TryAddEnvironmentObject(GetParkQuadrantWorldPosition(), environmentObjectType);
                return true;
            } else {
                return false;
            }
        }

        public bool TrySetFlagPosition() {
            if (Input.GetMouseButtonDown(0) && IsPointerValid()) {
                // The snapped world point is converted again, into the arena's own building
                // quadrant coordinates, which the flag setter takes.
                arenaBuildingComplete.SetFlagPosition(arenaBuildingComplete.GetBuildingQuadrantPosition(GetParkQuadrantWorldPosition()));
                return true;
            } else {
                return false;
            }
        }

        public bool TrySetBasePosition(Arena.ArenaTeam arenaTeam) {
            if (Input.GetMouseButtonDown(0) && IsPointerValid()) {
                // Converted the same way as the flag position; the team chooses which base is set.
                arenaBuildingComplete.SetBasePosition(arenaBuildingComplete.GetBuildingQuadrantPosition(GetParkQuadrantWorldPosition()), arenaTeam);
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// A held-button tool like the item slot, so a drag lays walls along every quadrant the
        /// cursor crosses. Rejections by the arena are not reported here.
        /// </summary>
        public bool TryAddBuilding_WallHigh() {
            if (Input.GetMouseButton(0) && IsPointerValid()) {
                arenaBuildingComplete.TryAddBuilding(Arena.ArenaBuilding.Type.WallHigh, GetParkQuadrantWorldPosition());
                return true;
            } else {
                return false;
            }
        }

        public bool TryAddBuilding_WallChest() {
            if (Input.GetMouseButton(0) && IsPointerValid()) {
                arenaBuildingComplete.TryAddBuilding(Arena.ArenaBuilding.Type.WallChest, GetParkQuadrantWorldPosition());
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// The desire and risk tools also use the held button, so a drag repaints an area quadrant
        /// by quadrant.
        /// </summary>
        public bool TrySetDesireNone() {
            if (Input.GetMouseButton(0) && IsPointerValid()) {
                arenaBuildingComplete.SetDesireNone(GetParkQuadrantWorldPosition());
                return true;
            } else {
                return false;
            }
        }

        public bool TrySetDesireDesire() {
            if (Input.GetMouseButton(0) && IsPointerValid()) {
                arenaBuildingComplete.SetDesireArea(GetParkQuadrantWorldPosition());
                return true;
            } else {
                return false;
            }
        }

        public bool TrySetDesireAvoid() {
            if (Input.GetMouseButton(0) && IsPointerValid()) {
                arenaBuildingComplete.SetAvoidArea(GetParkQuadrantWorldPosition());
                return true;
            } else {
                return false;
            }
        }

        public bool TrySetRiskNone() {
            if (Input.GetMouseButton(0) && IsPointerValid()) {
                arenaBuildingComplete.SetRiskNone(GetParkQuadrantWorldPosition());
                return true;
            } else {
                return false;
            }
        }



        /// <summary>
        /// Delegates to the build window, which holds the rule for when the cursor may act.
        /// </summary>
        public bool IsPointerValid() {
            return windowBuildBase.IsPointerValid();
        }

        /// <summary>
        /// Snaps the mouse to the park's base building grid: the world point becomes a quadrant
        /// cell, then that cell's world position. Every point inside one cell therefore yields the
        /// same result.
        /// </summary>
        private Vector3 GetParkQuadrantWorldPosition() {
            Vector3 mousePosition = UtilsClass.GetMouseWorldPosition();
            PosXY_Int quadrantPosition = Park.buildingManager.GetBaseBuildingQuadrantSystem().GetQuadrantPositionFromWorld(mousePosition);
            Vector3 worldPosition = Park.buildingManager.GetBaseBuildingQuadrantSystem().GetWorldPositionFromQuadrant(quadrantPosition);
            return worldPosition;
        }

        /// <summary>
        /// Refills the four attribute bar groups from the arena's current attributes, each through
        /// UpdateBars as a fill fraction.
        /// </summary>
        private void CalculateAttributes() {
            Arena.ArenaAttributes arenaAttributes = arenaBuildingComplete.GetArenaAttributes();
            UpdateBars(transform.Find("attributes").Find("openness"), arenaAttributes.attr_openness);
            UpdateBars(transform.Find("attributes").Find("size"), arenaAttributes.attr_size);
            UpdateBars(transform.Find("attributes").Find("playerAmount"), arenaAttributes.attr_playerAmount);
            UpdateBars(transform.Find("attributes").Find("weaponAmount"), arenaAttributes.attr_weaponAmount);
        }

        private void UpdateRatingBars() {
            Arena.ArenaRating arenaRating = arenaBuildingComplete.GetArenaRating();
            // GetRatingNormalized fills four out values; the total comes from a separate call
            // below.
            arenaRating.GetRatingNormalized(out float avgTimeAliveNormalized, out float itemQualityNormalized, out float mapUsageNormalized, out float decorationScoreNormalized);
            UpdateBars(transform.Find("rating").Find("avgTimeAlive"), avgTimeAliveNormalized);
            UpdateBars(transform.Find("rating").Find("itemQuality"), itemQualityNormalized);
            UpdateBars(transform.Find("rating").Find("mapUsage"), mapUsageNormalized);
            UpdateBars(transform.Find("rating").Find("decoration"), decorationScoreNormalized);
            UpdateBars(transform.Find("rating").Find("total"), arenaRating.GetTotalRatingNormalized());
        }

        /// <summary>
        /// A 0..1 value lights as many of the three bars as it fills, to the nearest bar: 0.5
        /// lights two.
        /// </summary>
        private void UpdateBars(Transform barsTransform, float value) {
            Color colorEmpty = CodeMonkey.Utils.UtilsClass.GetColorFromString("544F44");
            Color colorHilight = CodeMonkey.Utils.UtilsClass.GetColorFromString("CC9933");
            // Bars light cumulatively. For example, 0.2 gives 0.6, which rounds to 1 and lights
            // bar_1 only; 0.15 gives 0.45, which rounds to 0 and lights none. Values above 1 still
            // light three, and negatives light none.
            int barCount = Mathf.RoundToInt(value * 3f);
            barsTransform.Find("bar_1").Find("bar").GetComponent<Image>().color = barCount >= 1 ? colorHilight : colorEmpty;
            barsTransform.Find("bar_2").Find("bar").GetComponent<Image>().color = barCount >= 2 ? colorHilight : colorEmpty;
            barsTransform.Find("bar_3").Find("bar").GetComponent<Image>().color = barCount >= 3 ? colorHilight : colorEmpty;
        }

        /// <summary>
        /// Removes both handlers but leaves the fields set, so tooltips and cost changes still
        /// reach the last bound arena.
        /// </summary>
        public void Hide() {
            if (baseBuildingComplete != null) {
                baseBuildingComplete.OnIsOpenForGuestsChanged -= BaseBuildingComplete_OnIsOpenForGuestsChanged;
                arenaBuildingComplete.OnArenaAttributesChanged -= ArenaBuildingComplete_OnArenaAttributesChanged;
            }
        }

        /// <summary>
        /// Can be called again for another arena. The previous arena's handlers are removed first,
        /// so its events stop updating this panel, and showing the same arena twice does not leave
        /// duplicate subscriptions.
        /// </summary>
        public void Show(Arena.BuildingComplete arenaBuildingComplete) {
            Sound_Manager.PlaySound(Sound_Manager.Sound.BuildingPlacement_Reset);

            if (baseBuildingComplete != null) {
                baseBuildingComplete.OnIsOpenForGuestsChanged -= BaseBuildingComplete_OnIsOpenForGuestsChanged;
                this.arenaBuildingComplete.OnArenaAttributesChanged -= ArenaBuildingComplete_OnArenaAttributesChanged;
            }

            // Both fields get the same object. They must be set before the subscriptions and
            // before CalculateAttributes and UpdateRatingBars, which read them.
            this.arenaBuildingComplete = arenaBuildingComplete;
            this.baseBuildingComplete = arenaBuildingComplete;
            baseBuildingComplete.OnIsOpenForGuestsChanged += BaseBuildingComplete_OnIsOpenForGuestsChanged;
            arenaBuildingComplete.OnArenaAttributesChanged += ArenaBuildingComplete_OnArenaAttributesChanged;



            // The label joins the mode's name and its player count text with a space.
            transform.Find("gameMode").Find("text").GetComponent<Text>().text = arenaBuildingComplete.arena.gameMode.GetNameString() + " " + arenaBuildingComplete.arena.gameMode.GetPlayerCountString();
            // The team modes place red and blue spawns in place of team-less ones; Capture the
            // Flag also places its flag and the two bases.
            Arena.GameMode.Type gameModeType = arenaBuildingComplete.GetArenaGameModeType();
            bool hasTeams = gameModeType == Arena.GameMode.Type.TeamDeathmatch || gameModeType == Arena.GameMode.Type.CaptureTheFlag;
            // For example, TeamDeathmatch hides the single spawn button and shows the red and blue
            // spawns without the flag tools. CaptureTheFlag shows both containers. Any other mode
            // shows only the single spawn button.
            transform.Find("spawnPositionBtn").gameObject.SetActive(!hasTeams);
            transform.Find("teamSpawnsContainer").gameObject.SetActive(hasTeams);
            transform.Find("captureTheFlagContainer").gameObject.SetActive(gameModeType == Arena.GameMode.Type.CaptureTheFlag);


            Arena.ArenaSize arenaSize = arenaBuildingComplete.GetArenaSize();
            // Sizes outside the listed three fall to default, which shares the Small case, so they
            // show as one bar.
            int barSize = 1;
            switch (arenaSize) {
            default:
            case Arena.ArenaSize.Small: barSize = 1; break;
            case Arena.ArenaSize.Medium: barSize = 2; break;
            case Arena.ArenaSize.Large: barSize = 3; break;
            }
            // Open, Balanced and Closed map to bars 1, 2 and 3; unlisted layouts show as Open.
            Arena.ArenaLayout arenaLayout = arenaBuildingComplete.GetArenaLayout();
            int barCap = 1;
            switch (arenaLayout) {
            default:
            case Arena.ArenaLayout.Open: barCap = 1; break;
            case Arena.ArenaLayout.Balanced: barCap = 2; break;
            case Arena.ArenaLayout.Closed: barCap = 3; break;
            }


            // Hex RGB strings for the unlit and highlighted bar colours. The attribute handler and
            // UpdateBars repeat them, so all three places must change together.
            Color colorEmpty = CodeMonkey.Utils.UtilsClass.GetColorFromString("544F44");
            Color colorHilight = CodeMonkey.Utils.UtilsClass.GetColorFromString("CC9933");
            // Unlike UpdateBars, size and layout light exactly one bar, the one at their level:
            // Medium lights bar_2 alone.
            transform.Find("size").Find("bar_1").Find("bar").GetComponent<Image>().color = barSize == 1 ? colorHilight : colorEmpty;
            transform.Find("size").Find("bar_2").Find("bar").GetComponent<Image>().color = barSize == 2 ? colorHilight : colorEmpty;
            transform.Find("size").Find("bar_3").Find("bar").GetComponent<Image>().color = barSize == 3 ? colorHilight : colorEmpty;

            transform.Find("layout").Find("bar_1").Find("bar").GetComponent<Image>().color = barCap == 1 ? colorHilight : colorEmpty;
            transform.Find("layout").Find("bar_2").Find("bar").GetComponent<Image>().color = barCap == 2 ? colorHilight : colorEmpty;
            transform.Find("layout").Find("bar_3").Find("bar").GetComponent<Image>().color = barCap == 3 ? colorHilight : colorEmpty;

            CalculateAttributes();
            UpdateRatingBars();
        }

        /// <summary>
        /// Refreshes the attribute bars and the layout bars only; the size and rating bars keep
        /// what Show painted.
        /// </summary>
        private void ArenaBuildingComplete_OnArenaAttributesChanged(object sender, System.EventArgs e) {
            CalculateAttributes();

            Color colorEmpty = CodeMonkey.Utils.UtilsClass.GetColorFromString("544F44");
            Color colorHilight = CodeMonkey.Utils.UtilsClass.GetColorFromString("CC9933");
            // Update Bars
            Arena.ArenaLayout arenaLayout = arenaBuildingComplete.GetArenaLayout();
            int barCap = 1;
            switch (arenaLayout) {
            default:
            case Arena.ArenaLayout.Open: barCap = 1; break;
            case Arena.ArenaLayout.Balanced: barCap = 2; break;
            case Arena.ArenaLayout.Closed: barCap = 3; break;
            }
            transform.Find("layout").Find("bar_1").Find("bar").GetComponent<Image>().color = barCap == 1 ? colorHilight : colorEmpty;
            transform.Find("layout").Find("bar_2").Find("bar").GetComponent<Image>().color = barCap == 2 ? colorHilight : colorEmpty;
            transform.Find("layout").Find("bar_3").Find("bar").GetComponent<Image>().color = barCap == 3 ? colorHilight : colorEmpty;
        }

        private void BaseBuildingComplete_OnIsOpenForGuestsChanged(object sender, System.EventArgs e) {

        }

    }
}

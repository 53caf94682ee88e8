/*
 * Builds a building-info window out of optional parts, each bound to one shared Transform and
 * reaching its widgets by child name. Constructor flags decide which parts exist. Requirements is
 * always created and the portrait camera is on by default. Show writes the title and hands the
 * building to each part; OpenClose and Requirements then subscribe to that building's events. Hide
 * removes those subscriptions and disables the camera, and Update refreshes the displayed values.
 * Callers attach button actions through each part's Setup, while the constructor only prepares the
 * parts.
 */
using System;
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;


namespace BattleRoyaleTycoon {
    /*
     * Windows Part
     * */
    public class BRT_Window_Generic {
        // Components part
        public class Base {
            /// <summary>
            /// Shared by every part. Each widget is looked up by name under it, and Transform.Find
            /// returns null for a missing child, so a chained Find or GetComponent on that result
            /// throws.
            /// </summary>
            protected Transform transform;

            /// <summary>
            /// Virtual so a part can register tooltips as soon as its transform is known. Overrides
            /// call this base first so the field is set before later methods read it.
            /// </summary>
            public virtual void SetTransform(Transform transform) {
                this.transform = transform;
            }
        }

        //BRT_Window_Generic Parts
        private Transform transform;
        /// <summary>
        /// Each part field stays null when its constructor flag is false, which is why Hide, Show
        /// and Update test each one before use.
        /// </summary>
        public Workers workers;
        public Guests guests;
        public Cost cost;
        public OpenClose openClose;
        public PortraitCamera portraitCamera;
        public WeaponType weaponType;
        public Requirements requirements;

        /*
         * Building parts
         * */
        public BRT_Window_Generic(Transform transform, bool hasWorkers = false,
            bool hasGuests = false,
            bool hasCost = false,
            bool hasOpenClose = false,
            bool hasWeaponType = false,
            bool hasPortraitCamera = true) {
            this.transform = transform;
            if (hasWorkers) {
                workers = new Workers(transform);
            }

            if (hasGuests) {
                guests = new Guests(transform);
            }

            if (hasCost) {
                cost = new Cost(transform);
            }

            if (hasOpenClose) {
                openClose = new OpenClose(transform);
            }

            // Unlike the other flags, this one defaults to true, so a portrait camera is created
            // unless the caller turns it off.
            if (hasPortraitCamera) {
                portraitCamera = new PortraitCamera(transform);
            }

            if (hasWeaponType) {
                weaponType = new WeaponType(transform);
            }

            // Created regardless of flags. Its Update runs from Show and looks up
            // "requirements/text" without a check, so the window needs that child.
            requirements = new Requirements(transform);
        }

        /// <summary>
        /// Only OpenClose and Requirements hold event subscriptions, and only the camera holds
        /// something to disable. Workers, Guests and Cost have nothing to undo here.
        /// </summary>
        public void Hide() {
            if (openClose != null) openClose.Hide();
            if (portraitCamera != null) portraitCamera.Hide();
            if (weaponType != null) weaponType.Hide();
            if (requirements != null) requirements.Hide();
        }

        /// <summary>
        /// The title label may sit on this transform or on its parent. Both are checked, and if
        /// both exist both get the upper-cased name. The parent lookup expects this transform to
        /// have a parent.
        /// </summary>
        public void Show(BaseBuildingComplete baseBuildingComplete) {
            if (transform.Find("titleLabel") != null)
                transform.Find("titleLabel").GetComponent<Text>().text =
                    baseBuildingComplete.name.ToUpper();
            if (transform.parent.Find("titleLabel") != null)
                transform.parent.Find("titleLabel").GetComponent<Text>().text =
                    baseBuildingComplete.name.ToUpper();

            // These two Show calls only hide the +/- buttons. The counts and cost text are written
            // by Update, so an Update after Show fills them.
            if (workers != null) workers.Show();
            if (cost != null) cost.Show();

            if (openClose != null) openClose.Show(baseBuildingComplete);
            if (portraitCamera != null) portraitCamera.Show(baseBuildingComplete);
            if (weaponType != null) weaponType.Show(baseBuildingComplete);
            if (requirements != null) requirements.Show(baseBuildingComplete);
        }


        /// <summary>
        /// Refreshes the text-based parts. The portrait camera and weapon type are not refreshed
        /// here; weapon type redraws itself when a new type is picked. Guests is filled only by
        /// this method.
        /// </summary>
        public void Update(BaseBuildingComplete baseBuildingComplete) {
            if (workers != null) workers.Update(baseBuildingComplete);
            if (guests != null) guests.Update(baseBuildingComplete);
            if (cost != null) cost.Update(baseBuildingComplete);
            if (openClose != null) openClose.Update(baseBuildingComplete);
            if (requirements != null) requirements.Update(baseBuildingComplete);
        }


        /// <summary>
        /// Keeps the building it shows so Hide can unsubscribe from that same building and the
        /// event handler has something to refresh.
        /// </summary>
        public class OpenClose : Base {
            BaseBuildingComplete baseBuildingComplete;

            public OpenClose(Transform transform) {
                SetTransform(transform);
            }

            /// <summary>
            /// Assigning ClickFunc replaces any earlier action, so a second Setup overrides the
            /// first.
            /// </summary>
            public void Setup(Action openCloseBuildingAction) {
                transform.Find("openCloseBtn")
                    .GetComponent<Button_UI>().ClickFunc = openCloseBuildingAction;
            }

            public void Hide() {
                if (baseBuildingComplete != null)
                    baseBuildingComplete.OnIsOpenForGuestsChanged -=
                        BaseBuildingComplete_OnIsOpenForGuestsChanged;
            }

            /// <summary>
            /// Unsubscribing the previously shown building first means switching buildings leaves
            /// no handler on the old one. Showing the same building twice does not subscribe twice.
            /// </summary>
            public void Show(BaseBuildingComplete baseBuildingComplete) {
                Hide();
                this.baseBuildingComplete = baseBuildingComplete;
                baseBuildingComplete.OnIsOpenForGuestsChanged +=
                    BaseBuildingComplete_OnIsOpenForGuestsChanged;
                Update(baseBuildingComplete);
            }

            /// <summary>
            /// Ignores the sender and refreshes from the stored building.
            /// </summary>
            void BaseBuildingComplete_OnIsOpenForGuestsChanged(object sender, EventArgs e) {
                Update(baseBuildingComplete);
            }

            /// <summary>
            /// Both the button colour and its upper-cased label come from the same open state, so
            /// they always agree.
            /// </summary>
            public void Update(BaseBuildingComplete baseBuildingComplete) {
                var openState =
                    baseBuildingComplete.GetOpenState();
                transform.Find("openCloseBtn")
                    .Find("background")
                    .GetComponent<Image>().color =
                    BaseBuildingComplete.GetOpenStateColor(openState);

                transform.Find("openCloseBtn")
                    .Find("text")
                    .GetComponent<Text>().text =
                    BaseBuildingComplete.GetOpenStateString(openState).ToUpper();
            }
        }


        /// <summary>
        /// The +/- cost buttons are hidden on each Show and revealed when the cursor first moves
        /// over costBtn.
        /// </summary>
        public class Cost : Base {
            public Cost(Transform transform) {
                SetTransform(transform);
            }

            public void Setup(Action increaseCostAction, Action decreaseCostAction) {

                transform.Find("cost")
                    .Find("increaseCostBtn")
                    .GetComponent<Button_UI>().ClickFunc = increaseCostAction;
                transform.Find("cost")
                    .Find("decreaseCostBtn")
                    .GetComponent<Button_UI>().ClickFunc = decreaseCostAction;

                // The lambda reads the transform field when it runs, not when Setup is called.
                transform.Find("cost")
                    .Find("costBtn")
                    .GetComponent<Button_UI>().MouseOverOnceFunc = () => {
                        transform.Find("cost")
                            .Find("increaseCostBtn").gameObject.SetActive(true);
                        transform.Find("cost")
                            .Find("decreaseCostBtn").gameObject.SetActive(true);
                            };
            }

            /// <summary>
            /// Runs from the constructor, so the three cost tooltips are attached when the part is
            /// created. The base call stores the field; the lookups on these lines use the
            /// parameter.
            /// </summary>
            public  override void SetTransform(Transform transform) {
                base.SetTransform(transform);
                Tooltip_UI.AddTip(transform.Find("cost").Find("increaseCostBtn"), () => BRT_Localization.GetString(BRT_Localization.Key.IncreaseCost));
                Tooltip_UI.AddTip(transform.Find("cost").Find("decreaseCostBtn"), () => BRT_Localization.GetString(BRT_Localization.Key.DecreaseCost));
                Tooltip_UI.AddTip(transform.Find("cost").Find("costBtn"), () => BRT_Localization.GetString(BRT_Localization.Key.Cost));
            }

            /// <summary>
            /// Shows the building's gold cost through ToStringNoDollarSign.
            /// </summary>
            public void Update(BaseBuildingComplete baseBuildingComplete) {
                transform.Find("cost")
                    .Find("costText")
                    .GetComponent<Text>().text =
                    baseBuildingComplete.GetGoldCost().ToStringNoDollarSign();
            }

            /// <summary>
            /// Resets both buttons to hidden. The mouse-over handler from Setup shows them again.
            /// </summary>
            public void Show() {
                transform.Find("cost")
                    .Find("increaseCostBtn").gameObject.SetActive(false);
                transform.Find("cost")
                    .Find("decreaseCostBtn").gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Has no Show or Hide and no event subscriptions. Its text changes only when the window's
        /// Update runs.
        /// </summary>
        public class Guests : Base {
            public Guests(Transform transform) {
                SetTransform(transform);
            }

            /// <summary>
            /// Registers tooltips at construction. The first one joins two localized strings with "
            /// + ", matching the "inside + queue" layout of guestText.
            /// </summary>
            public override void SetTransform(Transform transform) {
                base.SetTransform(transform);
                Tooltip_UI.AddTip(transform.Find("guests").Find("guestsBtn"), () => BRT_Localization.GetString(BRT_Localization.Key.GuestsInside) + 
                    " + " + BRT_Localization.GetString(BRT_Localization.Key.Queue));
                Tooltip_UI.AddTip(transform.Find("guests").Find("waitTimeBtn"), () => BRT_Localization.GetString(BRT_Localization.Key.QueueWaitTime));
            }

            /// <summary>
            /// Example: 3 guests inside and 5 in the queue give "3 + 5". An average wait of 12.6
            /// rounds to 13 and shows as "13". The leading string.Empty makes each expression
            /// string concatenation.
            /// </summary>
            public void Update(BaseBuildingComplete baseBuildingComplete) {
                transform.Find("guests")
                    .Find("guestText")
                    .GetComponent<Text>().text =
                    string.Empty 
                        + (baseBuildingComplete.GetGuestCountInside())
                        + " + "
                        + (baseBuildingComplete.GetGuestCountInWaitingQueue());

                transform.Find("guests")
                    .Find("waitTimeText")
                    .GetComponent<Text>().text =
                    string.Empty 
                        + Mathf.Round(baseBuildingComplete.GetWaitingQueueAverageWaitTime());
            }
        }


        /// <summary>
        /// Unlike Cost, Workers registers its tooltips in Setup rather than SetTransform, so they
        /// exist only after Setup is called.
        /// </summary>
        public class Workers : Base {
            public Workers(Transform transform) {
                SetTransform(transform);
            }

            public void Setup(Action addWorkerAction, Action removeWorkerAction) {
                transform.Find("workers")
                    .Find("addWorkerBtn")
                    .GetComponent<Button_UI>().ClickFunc = addWorkerAction;
                transform.Find("workers")
                    .Find("removeWorkerBtn")
                    .GetComponent<Button_UI>().ClickFunc = removeWorkerAction;

                // Hovering showWorkerBtnsBtn reveals both add and remove buttons; Show hides them
                // again.
                transform.Find("workers")
                    .Find("showWorkerBtnsBtn")
                    .GetComponent<Button_UI>().MouseOverOnceFunc = () => {
                        transform.Find("workers")
                            .Find("addWorkerBtn")
                            .gameObject.SetActive(true); transform.Find("workers")
                            .Find("removeWorkerBtn")
                            .gameObject.SetActive(true);
                    };

                Tooltip_UI.AddTip(transform.Find("workers")
                    .Find("addWorkerBtn"), () => BRT_Localization.GetString(BRT_Localization.Key.AddWorker));
                Tooltip_UI.AddTip(transform.Find("workers")
                    .Find("removeWorkerBtn"), () => BRT_Localization.GetString(BRT_Localization.Key.RemoveWorker));
                Tooltip_UI.AddTip(transform.Find("workers")
                    .Find("showWorkerBtnsBtn"), () => BRT_Localization.GetString(BRT_Localization.Key.Workers));
            }

            /// <summary>
            /// Writes the building's current worker count as plain text.
            /// </summary>
            public void Update(BaseBuildingComplete baseBuildingComplete) {
                transform.Find("workers")
                    .Find("workerText")
                    .GetComponent<Text>().text =
                    string.Empty
                    + baseBuildingComplete.GetWorkerCount();
            }

            public void Show() {
                transform.Find("workers")
                    .Find("addWorkerBtn")
                    .gameObject.SetActive(false);

                transform.Find("workers")
                    .Find("removeWorkerBtn")
                    .gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Creates its camera on the first Show and reuses it afterwards, moving it and resizing
        /// its view for each building.
        /// </summary>
        public class PortraitCamera : Base {
            private Camera portraitCamera;
            public PortraitCamera(Transform transform) {
                SetTransform(transform);
            }
            public void Hide() {
                if (portraitCamera != null) {
                    portraitCamera.enabled = false;
                }
            }

            public void Show(BaseBuildingComplete baseBuildingComplete) {
                // The render size comes from rawImage's sizeDelta truncated to int; for example,
                // 180.6 × 120 becomes 180 × 120. The camera's target texture is then shown in that
                // RawImage.
                if (portraitCamera == null) {
                    var rawImageRectTransform = transform.Find("rawImage").GetComponent<RectTransform>();
                    Vector2 rawImageSizeDelta = rawImageRectTransform.sizeDelta;
                    portraitCamera = V_ObjectLogic_UnitCamera.AddCamera(
                        null,
                        baseBuildingComplete.GetBaseBuildingManager().GetCenterPosition(),
                        50f,
                        (int)rawImageSizeDelta.x,
                        (int)rawImageSizeDelta.y
                    );
                    transform.Find("rawImage")
                    .GetComponent<RawImage>().texture = portraitCamera.targetTexture;
                }
                // Re-enabled on every Show because Hide disables it.
                portraitCamera.enabled = true;
                portraitCamera.transform.position =
                    baseBuildingComplete.GetBaseBuildingManager().GetCenterPosition();

                // Example: a height of 4 and a quadrant size of 5 give 20 world units, so
                // orthographicSize is 20 / 2 + 10 = 20. That is half the vertical view, so the
                // view spans 40 units.
                var buildingHeight = baseBuildingComplete.GetBaseBuildingManager().GetHeight() *  baseBuildingComplete.GetBaseBuildingManager().GetBaseBuildingQuadrantSystem().GetQuadrantSize();
                portraitCamera.orthographicSize = buildingHeight / 2f + 10;
                
            }
        }


        /// <summary>
        /// The tooltip is added by Setup, which the constructor calls, so it is attached once per
        /// part.
        /// </summary>
        public class WeaponType : Base {
            BaseBuildingComplete baseBuildingComplete;

            public WeaponType(Transform transform) {
                SetTransform(transform);
                Setup();
            }

            public void Setup() {
                Tooltip_UI.AddTip(transform.Find("weaponType").Find("btn"), () => BRT_Localization.GetString(BRT_Localization.Key.WeaponType));
            }

            public void Hide() {
            }

            /// <summary>
            /// ClickFunc is replaced on each Show, so only the latest building's picker callback is
            /// active. The delegate captures this call's building.
            /// </summary>
            public void Show(BaseBuildingComplete baseBuildingComplete) {
                Hide();
                this.baseBuildingComplete = baseBuildingComplete;
                transform.Find("weaponType")
                    .Find("btn")
                    .GetComponent<Button_UI>().ClickFunc = delegate () {
                        // Stores the picked type on the building, then Update redraws from the
                        // stored field. Both refer to the building passed to this Show.
                        BRT_Window_PickWeaponType.Show_Static(delegate (V_Item.Type itemType) {
                            baseBuildingComplete.buildingWeaponType.SetWeaponItemType(itemType);
                            Update();
                        });
                    };
                Update();
            }

            /// <summary>
            /// The icon and name are always set. The item-slot image is updated only where
            /// "itemSlotBtn" exists, either directly under the transform or under "buttons".
            /// </summary>
            void Update() {
                transform.Find("weaponType")
                    .Find("icon")
                    .GetComponent<Image>().sprite =
                    V_Item.GetItemSprite(baseBuildingComplete.buildingWeaponType.GetWeaponItemType());
                
                transform.Find("weaponType")
                    .Find("text")
                    .GetComponent<Text>().text =
                    V_Item.GetItemName(baseBuildingComplete.buildingWeaponType.GetWeaponItemType());
                
                if (transform.Find("itemSlotBtn") != null) {
                    transform.Find("itemSlotBtn")
                    .Find("image")
                    .GetComponent<Image>().sprite =
                    V_Item.GetItemSprite(baseBuildingComplete.buildingWeaponType.GetWeaponItemType());
                }
                
                if (transform.Find("buttons") != null &&
                    transform.Find("buttons").Find("itemSlotBtn") != null) {
                    transform.Find("buttons")
                    .Find("itemSlotBtn")
                    .Find("image")
                    .GetComponent<Image>().sprite =
                    V_Item.GetItemSprite(baseBuildingComplete.buildingWeaponType.GetWeaponItemType());
                }
            }

        }

        /// <summary>
        /// Subscribes to the building's failed-open event so the requirements text can flash when
        /// opening is refused.
        /// </summary>
        public class Requirements : Base {
            BaseBuildingComplete baseBuildingComplete;
            public Requirements(Transform transform) {
                SetTransform(transform);
            }

            /// <summary>
            /// Uses the stored field, not a parameter, so it detaches from the building last passed
            /// to Show.
            /// </summary>
            public void Hide() {
                if (baseBuildingComplete != null)
                    baseBuildingComplete.OnTriedAndFailedToSetOpenForGuests -=
                        BaseBuildingComplete_OnTriedAndFailedToSetOpenForGuests;
            }

            public void Show(BaseBuildingComplete baseBuildingComplete) {
                Hide();
                this.baseBuildingComplete = baseBuildingComplete;
                baseBuildingComplete.OnTriedAndFailedToSetOpenForGuests +=
                    BaseBuildingComplete_OnTriedAndFailedToSetOpenForGuests;
                Update(baseBuildingComplete);
            }

            /// <summary>
            /// Guards against a missing "requirements" child, since the event can fire while the
            /// window lacks one. The text turns red, then a periodic function runs every 0.1
            /// seconds and sets it white on even counts and red on odd ones. The stop condition
            /// becomes true once the counter reaches 7.
            /// </summary>
            void BaseBuildingComplete_OnTriedAndFailedToSetOpenForGuests(object sender, EventArgs e) {
                if (transform != null && transform.Find("requirements") != null) {
                    int blinkTimes = 0;
                    Text requirementsText =
                        transform.Find("requirements")
                        .Find("text")
                        .GetComponent<Text>();
                    requirementsText.color = Color.red;
                    FunctionPeriodic.Create(delegate () { 
                        // Skips the colour change if the text object has been destroyed in the
                        // meantime; the counter still advances, so the timer still stops.
                        if (requirementsText != null) {
                            if (blinkTimes % 2 == 0) {
                                requirementsText.color = Color.white;
                            } else {
                                requirementsText.color = Color.red;
                            }
                        }
                        blinkTimes++;
                    }, delegate () { return blinkTimes >= 7; }, .1f);
                }
            }

            /// <summary>
            /// The text is cleared when the building is null or its requirements are met. Otherwise
            /// it shows the building's missing-requirements string. The parameter shadows the
            /// stored field.
            /// </summary>
            public void Update(BaseBuildingComplete baseBuildingComplete) {
                Text requirementsText =
                    transform.Find("requirements")
                    .Find("text")
                    .GetComponent<Text>();
                if (baseBuildingComplete != null
                    && !baseBuildingComplete.AreBuildingRequirementsFulfilled()) {

                    requirementsText.text = baseBuildingComplete.GetMissingRequirementsString();
                } else {
                    requirementsText.text = string.Empty;
                }
            }
        }
    }
}

/*
 * Base for the per-building windows. A subclass's Awake calls Setup once with its feature flags,
 * and each subclass's static Show_Static and IsVisible_Static forward to Show and IsVisible here.
 * A small integer state picks the active tool: SetState changes it and shows the matching ghost,
 * and Update runs that tool every frame. Placing an entrance moves straight on to the exit tool,
 * and placing an exit returns to Idle.
 */
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// The window of one park building other than the Arena: open or close it, set its price,
    /// add or remove workers, pick its weapon type, and place its entrance, exit and own objects.
    /// The shown window reads the building again every frame.
    /// </summary>
    public abstract class BRT_Window_BuildBuilding : Window_BuildBase {

        private const int STATE_IDLE = 0;
        private const int STATE_ENTRANCE = 1;
        private const int STATE_EXIT = 2;
        private const int STATE_REMOVE = 3;
        private const int STATE_OBJECT = 4;

        private BRT_Window_Generic windowGeneric;
        private int state;
        private System.Action<BuildingLogic.BuildingCompleteBase, Vector3> tryAddObject;

        /// <summary>
        /// Call once from the subclass's Awake before the window is used. It fills windowGeneric,
        /// which Update, Show and Hide use without a null check, and it ends by hiding the window.
        /// </summary>
        protected void Setup(bool hasWorkers, bool hasGuests, bool hasCost, bool hasWeaponType) {
            transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            windowGeneric = new BRT_Window_Generic(transform, hasWorkers, hasGuests, hasCost, hasGuests, hasWeaponType, false);

            if (hasWorkers) {
                windowGeneric.workers.Setup(AddWorker, () => baseBuildingComplete.TryRemoveWorker());
            }
            if (hasCost) {
                // The casts happen at click time, against whatever building is shown then.
                windowGeneric.cost.Setup(
                    () => (baseBuildingComplete as BuildingLogic.BuildingCompleteBase).IncreaseCost(),
                    () => (baseBuildingComplete as BuildingLogic.BuildingCompleteBase).DecreaseCost());
            }
            if (hasGuests) {
                windowGeneric.openClose.Setup(() => {
                    if (baseBuildingComplete.GetOpenState() == BaseBuildingComplete.OpenState.Closed) {
                        baseBuildingComplete.TrySetOpenForGuests();
                    } else {
                        baseBuildingComplete.TrySetClosedForGuests();
                    }
                });
                // The entrance, exit and demolish tools are wired only when the building takes
                // guests. Without them, the only way out of Idle is an object tool from
                // SetupObjectTool.
                transform.Find("entranceBtn").GetComponent<Button_UI>().ClickFunc = () => SetState(STATE_ENTRANCE);
                transform.Find("exitBtn").GetComponent<Button_UI>().ClickFunc = () => SetState(STATE_EXIT);
                transform.Find("demolishBtn").GetComponent<Button_UI>().ClickFunc = () => SetState(STATE_REMOVE);
            }
            transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide;

            Hide();
        }

        /// <summary>
        /// Every state other than Idle, Entrance and Exit, that is Remove and Object, shows a
        /// single-square ghost.
        /// </summary>
        private void SetState(int state) {
            this.state = state;
            switch (state) {
            case STATE_IDLE: BuildingGhost.Hide(this); break;
            case STATE_ENTRANCE: BuildingGhost.Show(this, BuildingGhost.GhostType.Entrance, GetBuildingDir()); break;
            case STATE_EXIT: BuildingGhost.Show(this, BuildingGhost.GhostType.Exit, GetBuildingDir()); break;
            default: BuildingGhost.Show(this, BuildingGhost.GhostType.SingleSquare, GetBuildingDir()); break;
            }
        }

        private void Update() {
            windowGeneric.Update(baseBuildingComplete);
            switch (state) {
            case STATE_ENTRANCE:
                // Once TryPlaceEntrance(true) succeeds, the tool goes straight to the exit, so one
                // sequence of clicks places both.
                if (TryPlaceEntrance(true)) SetState(STATE_EXIT);
                break;
            case STATE_EXIT:
                if (TryPlaceExit()) SetState(STATE_IDLE);
                break;
            case STATE_REMOVE:
                // The remove tool never ends by itself: only a right click, another tool or Hide
                // leaves it.
                TryRemoveBuilding();
                break;
            case STATE_OBJECT:
                // Only a fresh left press that passes IsPointerValid adds an object, at the
                // mouse's world position. The tool stays on for the next click.
                if (Input.GetMouseButtonDown(0) && IsPointerValid()) tryAddObject(baseBuildingComplete as BuildingLogic.BuildingCompleteBase, UtilsClass.GetMouseWorldPosition());
                break;
            }
            // The right click is checked after the tool ran, so this frame's tool step still
            // happens before the state returns to Idle.
            if (Input.GetMouseButtonDown(1)) SetState(STATE_IDLE);
        }

        /// <summary>
        /// The button picks a tool that places one of the building's own objects (a target lane,
        /// an item slot, a workbench) on each click on the building.
        /// </summary>
        protected void SetupObjectTool(string buttonName, System.Action<BuildingLogic.BuildingCompleteBase, Vector3> tryAddObject) {
            // The action is stored when the button is clicked, so the object button picked last
            // decides what STATE_OBJECT adds.
            transform.Find(buttonName).GetComponent<Button_UI>().ClickFunc = () => {
                this.tryAddObject = tryAddObject;
                SetState(STATE_OBJECT);
            };
        }

        protected void Show(BaseBuildingComplete baseBuildingComplete) {
            // Hiding before switching buildings resets the state to Idle, so a tool started for
            // one building never acts on the next.
            if (gameObject.activeSelf) Hide();
            this.baseBuildingComplete = baseBuildingComplete;
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
            windowGeneric.Show(baseBuildingComplete);
        }

        protected void Hide() {
            windowGeneric.Hide();
            SetState(STATE_IDLE);
            gameObject.SetActive(false);
        }

        protected bool IsVisible(BaseBuildingComplete baseBuildingComplete) {
            // This is a reference comparison: it is true only while this window is open on that
            // exact building.
            return gameObject.activeSelf && this.baseBuildingComplete == baseBuildingComplete;
        }
    }
}

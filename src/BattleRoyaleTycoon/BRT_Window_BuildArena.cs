/*
 * Drives the Arena's window. Awake wires the shared BRT_Window_Generic panels and the
 * BRT_Window_BuildArenaBase tools to this window's buttons. SetState is the one place the state
 * field changes, and it always tells the base to switch its ghost in the same step. Static calls
 * act on the instance set in Awake.
 */
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// The Arena window: open or close it, set its price, add or remove workers, place its
    /// entrance and exit, and design the inside through BRT_Window_BuildArenaBase's tools. The
    /// active tool acts on the mouse every frame until a right click returns to Idle.
    /// </summary>
    public class BRT_Window_BuildArena : Window_BuildBase {

        private static BRT_Window_BuildArena instance;

        private BRT_Window_Generic windowGeneric;
        private BRT_Window_BuildArenaBase windowBuildArenaBase;
        private int state;

        private void Awake() {
            instance = this;
            transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // The fifth and sixth flags are false here, while BRT_Window_BuildBuilding passes its
            // weapon-type flag in the fifth place.
            windowGeneric = new BRT_Window_Generic(transform, true, true, true, true, false, false);
            // The base receives SetState as a callback, so any state change coming from it takes
            // the same path as the buttons.
            windowBuildArenaBase = new BRT_Window_BuildArenaBase(transform, this, SetState);

            // The lambda reads baseBuildingComplete when clicked, so the button acts on whichever
            // arena is shown at that moment.
            windowGeneric.workers.Setup(AddWorker, () => baseBuildingComplete.TryRemoveWorker());
            windowGeneric.cost.Setup(windowBuildArenaBase.IncreaseCost, windowBuildArenaBase.DecreaseCost);
            windowGeneric.openClose.Setup(() => {
                // A Closed arena is asked to open; in any other open state the arena is asked to
                // close.
                if (baseBuildingComplete.GetOpenState() == BaseBuildingComplete.OpenState.Closed) {
                    baseBuildingComplete.TrySetOpenForGuests();
                } else {
                    baseBuildingComplete.TrySetClosedForGuests();
                }
            });
            transform.Find("entranceBtn").GetComponent<Button_UI>().ClickFunc = () => SetState(BRT_Window_BuildArenaBase.State.EntrancePosition);
            transform.Find("exitBtn").GetComponent<Button_UI>().ClickFunc = () => SetState(BRT_Window_BuildArenaBase.State.ExitPosition);
            transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide;

            // Hiding in Awake starts the window closed with the state set to Idle.
            Hide();
        }

        private void SetState(int state) {
            this.state = state;
            windowBuildArenaBase.SwitchStateGhost(this, state);
        }

        private void Update() {
            windowGeneric.Update(baseBuildingComplete);
            // SwitchState runs every frame, not only when the state changes. The right-click check
            // comes after it, so on a right-click frame the tool still runs once before the state
            // drops to Idle.
            windowBuildArenaBase.SwitchState(state);
            if (Input.GetMouseButtonDown(1)) SetState(BRT_Window_BuildArenaBase.State.Idle);
        }

        private void Show(Arena.BuildingComplete arenaBuildingComplete) {
            // Hiding first resets both parts and the state before the new arena is taken, so no
            // tool carries over from the previous arena.
            if (gameObject.activeSelf) Hide();
            baseBuildingComplete = arenaBuildingComplete;
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
            windowGeneric.Show(arenaBuildingComplete);
            windowBuildArenaBase.Show(arenaBuildingComplete);
        }

        private void Hide() {
            windowGeneric.Hide();
            windowBuildArenaBase.Hide();
            // Resetting to Idle on hide keeps a tool from being active when the window is next
            // shown.
            SetState(BRT_Window_BuildArenaBase.State.Idle);
            gameObject.SetActive(false);
        }

        private bool IsVisible(Arena.BuildingComplete arenaBuildingComplete) {
            return gameObject.activeSelf && baseBuildingComplete == arenaBuildingComplete;
        }

        public static void Show_Static(Arena.BuildingComplete arenaBuildingComplete) {
            instance.Show(arenaBuildingComplete);
        }

        /// <summary>
        /// Only hides the window when it shows this arena.
        /// </summary>
        public static void Hide_Static(Arena.BuildingComplete arenaBuildingComplete) {
            // A call for an arena that is not the one shown does nothing.
            if (instance.IsVisible(arenaBuildingComplete)) instance.Hide();
        }

        public static bool IsVisible_Static(Arena.BuildingComplete arenaBuildingComplete) {
            return instance.IsVisible(arenaBuildingComplete);
        }
    }
}

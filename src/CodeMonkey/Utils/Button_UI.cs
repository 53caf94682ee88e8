/*
 * Turns the event system's pointer events on a UI object into optional callbacks. On enter and on
 * exit it runs the tooltip callback first, then the hover behaviour, then the plain callback.
 * Clicks are split by mouse button. Pointer down, pointer up and the per-frame MouseUpdate are
 * passed on as they arrive. hoverBehaviourType selects the hover behaviour, which is built into
 * two closures by Awake or by SetHoverBehaviourType.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CodeMonkey.Utils {

    /// <summary>
    /// Mouse callbacks for a UI object, fed by the event system's pointer events. The hover
    /// behaviour changes the colour, sprite or visibility of hoverBehaviour_Image on enter and exit.
    /// </summary>
    public class Button_UI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {

        public Action ClickFunc = null;
        public Action MouseRightClickFunc = null;
        public Action MouseMiddleClickFunc = null;
        public Action MouseDownOnceFunc = null;
        public Action MouseUpFunc = null;
        public Action MouseOverOnceTooltipFunc = null;
        public Action MouseOutOnceTooltipFunc = null;
        public Action MouseOverOnceFunc = null;
        public Action MouseOutOnceFunc = null;
        public Action MouseUpdate = null;
        /// <summary>
        /// Receives the raw event for every button, before the callbacks for a single button run.
        /// </summary>
        public Action<PointerEventData> OnPointerClickFunc;

        public enum HoverBehaviour {
            Custom,
            Change_Color,
            Change_Image,
            Change_SetActive,
        }
        public HoverBehaviour hoverBehaviourType = HoverBehaviour.Custom;
        private Action hoverBehaviourFunc_Enter, hoverBehaviourFunc_Exit;

        public Color hoverBehaviour_Color_Enter, hoverBehaviour_Color_Exit;
        public Image hoverBehaviour_Image;
        public Sprite hoverBehaviour_Sprite_Exit, hoverBehaviour_Sprite_Enter;
        /// <summary>
        /// When set, a click first runs the exit callbacks, which can hide a tooltip or reset the
        /// hover look on a button that opens something.
        /// </summary>
        public bool triggerMouseOutFuncOnClick = false;

        private void Awake() {
            // Builds the hover closures from the value set in the inspector. Without this call the
            // hover behaviour would do nothing until SetHoverBehaviourType is called.
            SetHoverBehaviourType(hoverBehaviourType);
        }

        private void Update() {
            if (MouseUpdate != null) MouseUpdate();
        }

        public virtual void OnPointerEnter(PointerEventData eventData) {
            if (MouseOverOnceTooltipFunc != null) MouseOverOnceTooltipFunc();
            if (hoverBehaviourFunc_Enter != null) hoverBehaviourFunc_Enter();
            if (MouseOverOnceFunc != null) MouseOverOnceFunc();
        }

        public virtual void OnPointerExit(PointerEventData eventData) {
            if (MouseOutOnceTooltipFunc != null) MouseOutOnceTooltipFunc();
            if (hoverBehaviourFunc_Exit != null) hoverBehaviourFunc_Exit();
            if (MouseOutOnceFunc != null) MouseOutOnceFunc();
        }

        public virtual void OnPointerClick(PointerEventData eventData) {
            // Runs before the click callbacks, so they see the button in its non-hover state.
            if (triggerMouseOutFuncOnClick) {
                OnPointerExit(eventData);
            }
            if (OnPointerClickFunc != null) OnPointerClickFunc(eventData);
            // An event matches at most one of the three button branches.
            if (eventData.button == PointerEventData.InputButton.Left) {
                if (ClickFunc != null) ClickFunc();
            }
            if (eventData.button == PointerEventData.InputButton.Right) {
                if (MouseRightClickFunc != null) MouseRightClickFunc();
            }
            if (eventData.button == PointerEventData.InputButton.Middle) {
                if (MouseMiddleClickFunc != null) MouseMiddleClickFunc();
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData) {
            if (MouseDownOnceFunc != null) MouseDownOnceFunc();
        }

        public virtual void OnPointerUp(PointerEventData eventData) {
            if (MouseUpFunc != null) MouseUpFunc();
        }

        /// <summary>
        /// Runs the exit callbacks as if the pointer had left, e.g. before the button is hidden.
        /// </summary>
        public void Manual_OnPointerExit() {
            // The event argument here is null. OnPointerExit does not read it, but a subclass
            // override must allow for null.
            OnPointerExit(null);
        }

        public void SetHoverBehaviourType(HoverBehaviour hoverBehaviourType) {
            this.hoverBehaviourType = hoverBehaviourType;
            switch (hoverBehaviourType) {
            // An unknown value falls through to Custom and clears both hooks.
            default:
            case HoverBehaviour.Custom:
                hoverBehaviourFunc_Enter = null;
                hoverBehaviourFunc_Exit = null;
                break;
            case HoverBehaviour.Change_Color:
                // Each closure reads the image, colour and sprite fields at the moment it runs.
                // Changing those fields later therefore takes effect without calling this method
                // again. A null image makes the hover do nothing.
                hoverBehaviourFunc_Enter = () => { if (hoverBehaviour_Image != null) hoverBehaviour_Image.color = hoverBehaviour_Color_Enter; };
                hoverBehaviourFunc_Exit = () => { if (hoverBehaviour_Image != null) hoverBehaviour_Image.color = hoverBehaviour_Color_Exit; };
                break;
            case HoverBehaviour.Change_Image:
                hoverBehaviourFunc_Enter = () => { if (hoverBehaviour_Image != null) hoverBehaviour_Image.sprite = hoverBehaviour_Sprite_Enter; };
                hoverBehaviourFunc_Exit = () => { if (hoverBehaviour_Image != null) hoverBehaviour_Image.sprite = hoverBehaviour_Sprite_Exit; };
                break;
            // The image's whole GameObject acts as the highlight: it is shown on enter and hidden
            // on exit.
            case HoverBehaviour.Change_SetActive:
                hoverBehaviourFunc_Enter = () => { if (hoverBehaviour_Image != null) hoverBehaviour_Image.gameObject.SetActive(true); };
                hoverBehaviourFunc_Exit = () => { if (hoverBehaviour_Image != null) hoverBehaviour_Image.gameObject.SetActive(false); };
                break;
            }
        }
    }
}

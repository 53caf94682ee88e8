/*
 * Turns a Button_UI into a two-state button that swaps ToggledImage's sprite. A click flips the
 * state, fires the toggle callbacks and then ClickFunc, unless CanToggle or CanUntoggle vetoes it.
 * The Manual_ methods set the state and sprite without any callbacks, and Start uses them to apply
 * toggleOnStart unless runStart is false.
 */
using CodeMonkey.Utils;
using static MyUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Button_Toggle : CodeMonkey.Utils.Button_UI {
    bool isToggled;
    public DelVoid OnToggle;
    public DelVoid OnUntoggle;
    public DelBool CanToggle;
    public DelBool CanUntoggle;
    public DelVoid_Bool OnToggleUntoggle;
    public bool toggleOnStart;
    /// <summary>
    /// When false, Start leaves the sprite as it is in the scene, and isToggled stays false until
    /// code sets it.
    /// </summary>
    public bool runStart = true;
    public Image ToggledImage;
    public Sprite ToggledSprite;
    public Sprite UntoggledSprite;

    private void Start() {
        if (!runStart) {
            return;
        }
        if (toggleOnStart) {
            Manual_Toggle();
        } else {
            Manual_Untoggle();
        }
    }
    public bool GetState() {
        return isToggled;
    }

    public override void OnPointerClick(PointerEventData eventData) {
        if (!isToggled) {
            // A refused click returns before ClickFunc, so nothing at all runs for it.
            if (CanToggle != null) if (!CanToggle()) return;
            Toggle();
        } else {
            if (CanUntoggle != null) if (!CanUntoggle()) return;
            Untoggle();
        }
        // ClickFunc runs after OnToggle and OnToggleUntoggle, so it sees the new state.
        if (ClickFunc != null) ClickFunc();
    }

    private void Toggle() {
        ToggledImage.sprite = ToggledSprite;
        isToggled = true;
        if (OnToggle != null) OnToggle();
        if (OnToggleUntoggle != null) OnToggleUntoggle(true);
    }
    private void Untoggle() {
        ToggledImage.sprite = UntoggledSprite;
        isToggled = false;
        if (OnUntoggle != null) OnUntoggle();
        if (OnToggleUntoggle != null) OnToggleUntoggle(false);
    }
    /// <summary>
    /// Sets the state from code without notifying listeners, for example to match saved settings.
    /// </summary>
    public void Manual_Toggle() {
        ToggledImage.sprite = ToggledSprite;
        isToggled = true;
    }

    public void Manual_Untoggle() {
        ToggledImage.sprite = UntoggledSprite;
        isToggled = false;
    }
    public void Set_Manual_Toggle(bool toggle) {
        if (toggle) {
            Manual_Toggle();
        } else {
            Manual_Untoggle();
        }
    }
}

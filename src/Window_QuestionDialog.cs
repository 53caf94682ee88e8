/*
 * A centered two-button question dialog driven through static Show and Hide calls on the instance
 * stored in Awake. Awake builds a two-entry CursorMenu whose selection toggles each button's
 * Background child and whose activation runs Click_Yes or Click_No, then hides the window. Show
 * relabels the buttons, sets the message, selection and callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/*
 * Dialog Box that centers on the screen and takes control of the inputs
 * */
public class Window_QuestionDialog : MonoBehaviour {
    public enum Buttons {
        YesNo,
        OkCancel,
    }

    /// <summary>
    /// Set in Awake; every static method dereferences it, so Awake must have run on a scene object
    /// before any of them is called.
    /// </summary>
    private static Window_QuestionDialog instance;

    private CursorMenu cursorMenu;

    private MyUtils.DelVoid yesFunc;
    private MyUtils.DelVoid noFunc;
    private Text uiText;

    private void Awake() {
        instance = this;
        // A zero anchored position puts the dialog's pivot exactly on its anchors.
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        cursorMenu = new CursorMenu();
        //Yes button
        cursorMenu.AddCursorAction(0, -1, -1, -1, 1,
            SetBackgroundVisibility("Yes", false),
            SetBackgroundVisibility("Yes", true),
            Click_Yes
        );
        //No button
        cursorMenu.AddCursorAction(1, -1, -1, 0, -1,
            SetBackgroundVisibility("No", false),
            SetBackgroundVisibility("No", true),
            Click_No
        );
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
        //Mouse button hovering
        cursorMenu.AddMouseButtonToIndex(0, base.transform.Find("Yes").Find("MouseButton"));
        cursorMenu.AddMouseButtonToIndex(1, base.transform.Find("No").Find("MouseButton"));
        uiText = transform.Find("Text").GetComponent<Text>();
        // Hidden at startup, so the dialog stays inactive and its Update does not run until Show
        // is called.
        Hide_Instance();
    }

    /// <summary>
    /// The returned delegate looks up the child each time it runs rather than caching it.
    /// </summary>
    private Action SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    private void Click_Yes() {
        // Hiding before the callback lets the callback call Show again for a follow-up question
        // without the dialog being hidden afterwards.
        Hide_Instance();
        if(yesFunc != null) {
            yesFunc();
        }
    }

    private void Click_No() {
        Hide_Instance();
        if(noFunc != null) {
            noFunc();
        }
    }


    private void Update() {
        cursorMenu.Update();
    }

    private void Show_Instance(string text, Buttons buttons, MyUtils.DelVoid yesFunc, MyUtils.DelVoid noFunc, int defaultSelectedIndex = 0) {
        //Show
        gameObject.SetActive(true);

        //Yes button
        transform.Find("Yes").Find("Text").GetComponent<UnityEngine.UI.Text>().font = Localization.GetFont();
       
        //No button
        transform.Find("No").Find("Text").GetComponent<UnityEngine.UI.Text>().font = Localization.GetFont();

        // OkCancel reuses the same two buttons, so Ok still triggers yesFunc and Cancel noFunc.
        switch (buttons) {
            case Buttons.YesNo:
                transform.Find("Yes").Find("Text").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.Yes).ToUpper();
                transform.Find("No").Find("Text").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.No).ToUpper();
                break;
            case Buttons.OkCancel:
                transform.Find("Yes").Find("Text").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.Ok).ToUpper();
                transform.Find("No").Find("Text").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.Cancel).ToUpper();
                break;
        }
        //Text

        uiText.font = Localization.GetFont();
        uiText.text = text;
        //Set starting point for cursor
        cursorMenu.SelectActionIndex(defaultSelectedIndex);

        // Each Show replaces the previous callbacks; either may be null, in which case that button
        // only closes the dialog.
        this.yesFunc = yesFunc;
        this.noFunc = noFunc;
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }


    public static void Show(string text, Buttons buttons, MyUtils.DelVoid yesFunc, MyUtils.DelVoid noFunc, int defaultSelectedIndex = 0) {
        instance.Show_Instance(text, buttons, yesFunc, noFunc, defaultSelectedIndex);
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        // activeSelf reports this object's own flag, so it can be true even while a parent is
        // inactive.
        return gameObject.activeSelf;
    }
}

/*
 * A single modal dialog that shows a message with one Ok button, which can be pressed with the
 * cursor or the mouse. Show sets the text and an optional callback; Click_Ok runs the callback and
 * then hides the dialog.
 */
using System;
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;

/*
 * So far this is exclusively used for controls
 * */
public class Window_InfoDialog : MonoBehaviour {

    // Singleton
    private static Window_InfoDialog instance;

    // Private variables
    CursorMenu cursorMenu;
    /// <summary>
    /// This can be null; Click_Ok checks for that.
    /// </summary>
    MyUtils.DelVoid clickFunc;

    // Child objects
    UnityEngine.UI.Text uiText;

    private void Awake() {
        instance = this;

        // Center window, blocks mouse input
        this.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        this.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        // Setup language
        var refreshLanguageFunc = new System.Action(() => {
            this.transform.Find("Ok").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            this.transform.Find("Ok").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ok).ToUpper();
        });
        refreshLanguageFunc();
        Localization.onChangeLanguage += refreshLanguageFunc;

        cursorMenu = new CursorMenu();
        // The single cursor action at index 0; AddMouseButtonToIndex below uses the same index to
        // tie it to the MouseButton child.
        cursorMenu.AddCursorAction(0, -1, -1, -1, -1, SetBackgroundVisibility("Ok", false), SetBackgroundVisibility("Ok", true), Click_Ok);
        
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        cursorMenu.AddMouseButtonToIndex(0, this.transform.Find("Ok").Find("MouseButton"), false);

        // Get UI
        uiText = this.transform.Find("Text").GetComponent<Text>();

        // Start hidden
        Hide_Instance();
    }

    // Gets a function to hide or show the named child's "Background" upon hovering over this cursor action
    private System.Action SetBackgroundVisibility(string transformName, bool visibility) {
        return () => { this.transform.Find(transformName).Find("Background").gameObject.SetActive(visibility); };
    }

    private void Click_Ok() {
        // The callback runs before the dialog hides, so anything it shows opens while this dialog
        // is still active.
        if (this.clickFunc != null) this.clickFunc();
        Hide_Instance();
    }

    private new void Update() {
        cursorMenu.Update();
    }

    /// <summary>
    /// Selecting the first action again each time highlights Ok on every show.
    /// </summary>
    private void Show_Instance(string text, MyUtils.DelVoid clickFunc) {
        this.gameObject.SetActive(true);

        // Translation
        uiText.font = Localization.GetFont();

        // Text
        uiText.text = text;

        // Cursor
        cursorMenu.SelectFirstAction();

        // Custom
        this.clickFunc = clickFunc;
    }

    // STATIC INSTANCE METHODS
    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        this.gameObject.SetActive(false);
    }

    public static void Show(string text, MyUtils.DelVoid clickFunc) {
        instance.Show_Instance(text, clickFunc);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }
    private bool IsVisible() {
        return this.gameObject.activeSelf;
    }
}

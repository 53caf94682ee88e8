/*
 * A singleton message window that shows text and runs a callback when it closes. It closes either
 * when the Menu_Select button is pressed or, in auto mode, when a polled condition returns true.
 * In both cases Update hides the window before calling clickFunc.
 */
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;

/*
 * General message window used for basic information
 * */
public class Window_Message : MonoBehaviour {

    // Private static instance
    private static Window_Message instance;

    /// <summary>
    /// When this is set, the window closes on its own once it returns true, and the button is
    /// hidden.
    /// </summary>
    private MyUtils.DelBool autoClickFunc;
    private MyUtils.DelVoid clickFunc;

    // Child objects
    UnityEngine.UI.Text uiText;
    
    private void Awake() {
        instance = this;

        // Center window, blocks mouse input
        this.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        
        // Text
        uiText = this.transform.Find("Text").GetComponent<Text>();

        // Both fields start null, so Update waits for Menu_Select, and clickFunc must be given by
        // Show.
        autoClickFunc = null;
        clickFunc = null;

        Hide_Instance();
    }

    // Gets a function to hide or show the named child's "Background" upon hovering over this cursor action
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return () => { this.transform.Find(transformName).Find("Background").gameObject.SetActive(visibility); };
    }

    private void OnChangeInput() {
        this.transform.Find("Button").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
    }
    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    /// <summary>
    /// Update runs only while the window is active, so nothing is polled while it is hidden.
    /// </summary>
    private void Update() {

        // Not Auto
        if (autoClickFunc == null) {

            if (InputHandler.GetButtonDown (InputHandler.ButtonAction.Menu_Select) == true) {
                Hide_Instance();
                // clickFunc is called without a null check, so Show needs a non-null one.
                clickFunc ();
            }
        
        // Auto
        } else {
            if (autoClickFunc()) {
                // This is cleared before calling clickFunc, so a Show call from inside the
                // callback can set a new condition that isn't overwritten.
                autoClickFunc = null;
                Hide_Instance();
                clickFunc();
            }
        }
    }

    private void Show_Instance(string text, MyUtils.DelVoid clickFunc, MyUtils.DelBool autoClickFunc) {
        OnChangeInput();

        this.gameObject.SetActive(true);

        this.autoClickFunc = autoClickFunc;
        this.clickFunc = clickFunc;

        // Translation
        uiText.font = Localization.GetFont();

        // Text
        uiText.text = text;

        // Update background size
        float textHeight = LayoutUtility.GetPreferredHeight(this.transform.Find("Text").GetComponent<RectTransform>());
        // The full text is measured first; for example, a preferred height of 100 gives a 340x150
        // background and puts the button at (-33,-277).
        this.transform.Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(340, 50 + textHeight);

        // Buttons
        this.transform.Find("Button").GetComponent<RectTransform>().anchoredPosition = new Vector2(-33, -177 - textHeight);
        // The button is shown only when there is no auto condition.
        this.transform.Find("Button").gameObject.SetActive(autoClickFunc == null);

        // Write the text
        uiText.text = "";
        // The label is emptied after measuring and then handed to Text_Writer together with the
        // full text.
        Text_Writer.ClearWriter(uiText);
        Text_Writer.AddWriter(uiText, text, 0.02f, true);
    }

    // STATIC INSTANCE METHODS
    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        this.gameObject.SetActive(false);
    }

    public static void Show(string text, MyUtils.DelVoid clickFunc, MyUtils.DelBool autoClickFunc = null) {
        instance.Show_Instance(text, clickFunc, autoClickFunc);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }
    private bool IsVisible() {
        return this.gameObject.activeSelf;
    }
}

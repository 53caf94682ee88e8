/*
 * A main menu help panel whose button records an analytics event and then opens a help web page
 * through GameHandler.OpenURL. The panel is shown and hidden through static methods that use the
 * instance set in Awake.
 */
using System;
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;

/*
 * Main menu help window with a link to the guides
 * */
public class Window_MainMenuHelp : MonoBehaviour {

    // Private static instance
    private static Window_MainMenuHelp instance;

    // Callbacks
    private static System.Action closeFunc;
    private static System.Action okFunc;

    private void Awake() {
        instance = this;

        // Handle translation
        var translationHandlerFunc = new System.Action(() => {
            
        });
        // The handler is empty, so this call and the subscription have no effect on the display.
        translationHandlerFunc();
        Localization.onChangeLanguage += translationHandlerFunc;

        // Help guides button
        this.transform.Find("HelpGuidesBtn").GetComponent<CodeMonkey.Utils.Button_UI>().ClickFunc = () => { 
            // Analytics
            Analytics.CustomEvent("mainMenu_helpGuides");
            
            // Open URL
            GameHandler.OpenURL("https://guides.example/help/guides");
        };

        // This calls the static Hide, which works because instance was set at the start of Awake.
        Hide();
    }

    private void OnChangeInput() {
        
    }

    private void Start() {
        OnChangeInput();

        // OnChangeInput is empty, so this subscription changes nothing yet.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void Show_Instance() {
        this.gameObject.SetActive(true);
    }

    private void Hide_Instance() {
        this.gameObject.SetActive(false);
    }

    // STATIC INSTANCE METHODS
    public static void Hide() {
        instance.Hide_Instance();
    }
    public static void Show() {
        instance.Show_Instance();
    }

 
}

/*
 * Pause menu for editor scenes, kept as a singleton that is created on first use. Show builds the
 * prefab once, and Awake records the instance, labels the Return and Quit buttons and hides the
 * window. Show_Instance then makes it active and stores the close callback. Return hides the
 * window and runs the callback, and Quit loads the main menu.
 */
using System;
using UnityEngine;
using CodeMonkey.Utils;

/// <summary>
/// Singleton pause menu of the editor scenes: return to the scene or quit to the main menu.
/// </summary>
public class V_Window_Generic_GameMenu : MonoBehaviour {

    private static V_Window_Generic_GameMenu instance;

    /// <summary>
    /// Replaced on each Show. Return invokes it without a null check, so Show needs a non-null
    /// action.
    /// </summary>
    private Action OnClose;

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pfV_Window_Generic_GameMenu"), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        // Called now and again on each language change, so the labels stay in the current
        // language.
        Action localizeTxt = () => {
            Localization.SetText(transform, "ReturnBtn", Localization.GetString(Localization.Key.Return).ToUpper());
            Localization.SetText(transform, "QuitBtn", Localization.GetString(Localization.Key.Menu_Quit).ToUpper());
        };
        localizeTxt();
        Localization.onChangeLanguage += localizeTxt;

        transform.Find("ReturnBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Hide_Instance();
            OnClose();
        };
        transform.Find("QuitBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Loader.LoadMainMenu();
        };

        Hide_Instance();
    }

    private void Show_Instance(Action OnClose) {
        gameObject.SetActive(true);
        this.OnClose = OnClose;
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(Action OnClose) {
        Init();
        instance.Show_Instance(OnClose);
    }
}

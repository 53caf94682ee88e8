/*
 * Builds and runs a singleton arcade game-over window, created from a prefab named after the class
 * the first time Show, Hide or GetInstance is called. Showing it sets the upper-cased localized
 * title and wires a single button that returns to the main menu. It has no load-last-save option.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

public class V_Window_NinjaTycoon_GameOverArcade : MonoBehaviour {

    /// <summary>
    /// Gives the class name, which Init uses for the prefab path and the reflection lookup of
    /// Setup.
    /// </summary>
    private static readonly string windowTypeName = MethodBase.GetCurrentMethod().DeclaringType.ToString();


    private static V_Window_NinjaTycoon_GameOverArcade instance;

    private Action OnHideInstanceFunc = MyUtils.EmptyAction;



    public static V_Window_NinjaTycoon_GameOverArcade GetInstance() {
        Init();
        return instance;
    }

    private static void Init() {
        if (instance == null) {
            Type type = Type.GetType(windowTypeName);
            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            type.GetMethod("Setup").Invoke(windowTransform.GetComponent(type), null);
        }
    }

    private void Awake() {
        Setup();
    }

    public void Setup() {
        instance = this;

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action OnChangeLanguage = () => { };
        OnChangeLanguage();
        Localization.onChangeLanguage += OnChangeLanguage;

        Hide_Instance();
    }


    private void OnChangeInput() {
    }


    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }









    public void Show_Instance() {
        // Runs and clears any pending hide callback before the window is activated again.
        Hide_Instance();

        gameObject.SetActive(true);


        transform.Find("label").GetComponent<Text>().text = Localization.GetString(Localization.Key.GameOver).ToUpper();
        // Each show replaces the previous click handler rather than adding another one.
        transform.Find("mainMenu").GetComponent<Button_UI>().ClickFunc = () => {
            Loader.LoadMainMenu();
        };
    }

    /// <summary>
    /// Deactivates the window and then runs OnHideInstanceFunc once, resetting it to the empty
    /// action afterwards.
    /// </summary>
    public void Hide_Instance() {
        gameObject.SetActive(false);

        OnHideInstanceFunc();
        OnHideInstanceFunc = MyUtils.EmptyAction;
    }

    public static void Show() {
        Init();
        instance.Show_Instance();
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }

}

/*
 * Builds and runs a singleton game-over window whose prefab is found by class name and
 * instantiated on first use. Show_Instance sets the upper-cased localized title and wires two
 * buttons. One reloads the main menu scene and then continues the last save; the other just
 * returns to the main menu. Hide deactivates the window and runs, then clears, a one-shot hide
 * callback.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

public class V_Window_NinjaTycoon_GameOver : MonoBehaviour {

    private static readonly string windowTypeName = MethodBase.GetCurrentMethod().DeclaringType.ToString();


    private static V_Window_NinjaTycoon_GameOver instance;

    private Action OnHideInstanceFunc = MyUtils.EmptyAction;



    public static V_Window_NinjaTycoon_GameOver GetInstance() {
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
        // Hiding first runs and clears any pending OnHideInstanceFunc before the window is shown
        // again.
        Hide_Instance();

        gameObject.SetActive(true);


        transform.Find("label").GetComponent<Text>().text = Localization.GetString(Localization.Key.GameOver).ToUpper();

        // Assigning ClickFunc replaces any earlier handler, so repeated Show calls do not stack
        // clicks.
        transform.Find("loadLastSave").GetComponent<Button_UI>().ClickFunc = () => {
            // The continue call is not made directly. It is scheduled through FunctionTimer 0.1
            // seconds after the load callback fires.
            Loader.Load("NinjaTycoon_MainMenu", (string level) => {
                // Do Stuff after level finished loading
                FunctionTimer.Create(NinjaTycoon.FileSystem.Continue, .1f);
            });
        };
        transform.Find("mainMenu").GetComponent<Button_UI>().ClickFunc = () => {
            Loader.LoadMainMenu();
        };
    }

    /// <summary>
    /// OnHideInstanceFunc is reset after each call, so it runs at most once per assignment.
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

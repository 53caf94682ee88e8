/*
 * Shows the month end summary window with the month, the year and the ninja and worker wages as
 * costs. It then calls the caller's callback when the player confirms. As in the other windows,
 * static Show and Hide create the single instance from a prefab on first use, and Setup makes it
 * the instance and starts it hidden.
 */
using System;
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;

public class V_Window_NinjaTycoon_MonthEndStats : MonoBehaviour {

    /// <summary>
    /// The constant serves both as the type name for Type.GetType and for the prefab path, so it
    /// must match the class name.
    /// </summary>
    private const string windowTypeName = "V_Window_NinjaTycoon_MonthEndStats";

    private static V_Window_NinjaTycoon_MonthEndStats instance;

    public static V_Window_NinjaTycoon_MonthEndStats GetInstance() {
        Init();
        return instance;
    }

    private static void Init() {
        if (instance == null) {
            Type currentClassType = Type.GetType(windowTypeName);
            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            currentClassType.GetMethod("Setup").Invoke(windowTransform.GetComponent(currentClassType), null);
        }
    }

    private void Awake() {
        Setup();
    }

    public void Setup() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action RefreshLanguage = () => { };
        RefreshLanguage();
        Localization.onChangeLanguage += RefreshLanguage;

        Hide_Instance();
    }

    private void OnChangeInput() {
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    public void Show_Instance(int month, int year, int ninjaWages, int workerWages, Action OnClose) {
        gameObject.SetActive(true);

        // Wages are shown as costs with a leading minus; 250 shows as "-250".
        transform.Find("ninjaWages").GetComponent<UnityEngine.UI.Text>().text = "-"+ninjaWages;
        transform.Find("workerWages").GetComponent<UnityEngine.UI.Text>().text = "-" + workerWages;

        transform.Find("Label").GetComponent<UnityEngine.UI.Text>().text = NinjaTycoon.GetMonthString(month).ToUpper() + " " + year;

        // Hides the window before calling OnClose, so the callback may open another window. The
        // handler is replaced on every Show.
        transform.Find("OkBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Hide_Instance();
            OnClose();
        };
    }

    public void Hide_Instance() {
        gameObject.SetActive(false);
    }



    public static void Show(int month, int year, int ninjaWages, int workerWages, Action OnClose) {
        Init();
        instance.Show_Instance(month, year, ninjaWages, workerWages, OnClose);
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}

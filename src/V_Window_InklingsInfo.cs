/*
 * Shows a lazily created single info window whose text displays the ink count. The count is read
 * from a caller-supplied function when the window is shown and again on every frame while it is
 * active.
 */
using CodeMonkey.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

public class V_Window_InklingsInfo : MonoBehaviour {

    private const string windowTypeName = "V_Window_InklingsInfo";

    private static V_Window_InklingsInfo instance;

    /// <summary>
    /// Supplied by Show and polled by RefreshTextCounters. Show sets it before the window can run a
    /// frame, so Update always finds it assigned after a Show.
    /// </summary>
    private Func<int> GetInkCount;

    private Text inkText;

    public static V_Window_InklingsInfo GetInstance() {
        Init();
        return instance;
    }

    private static void Init() {
        if (instance == null) {
            // The type is found by name, and its public Setup is invoked on the new instance's
            // component; Awake also reaches Setup.
            Type windowTypeUi = Type.GetType(windowTypeName);

            Transform inklingsInfoTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pfV_Window_InklingsInfo"), UICanvas.uiContainer).transform;
            windowTypeUi.GetMethod("Setup").Invoke(inklingsInfoTransform.GetComponent(windowTypeUi), null);
        }
    }


    private void Awake() {
        Setup();
    }

    public void Setup() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);

        {
            Action localizationForceRefreshFunc = () => {
            };
            localizationForceRefreshFunc();
            Localization.onChangeLanguage += localizationForceRefreshFunc;
        }

        inkText = transform.Find("inkText").GetComponent<Text>();

        Hide_Instance();
    }

    private void OnChangeInput() {
    }

    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    public void Show_Instance(Func<int> GetInkCount) {
        gameObject.SetActive(true);
        this.GetInkCount = GetInkCount;
        RefreshTextCounters();
    }

    private void Update() {
        RefreshTextCounters();
    }

    private void RefreshTextCounters() {
        // The empty-string prefix turns the number into text, so a count of 42 displays as 42.
        inkText.text = "" + GetInkCount();
    }

    public void Hide_Instance() {
        gameObject.SetActive(false);
    }


    public static void Show(Func<int> GetInkCount) {
        Init();
        instance.Show_Instance(GetInkCount);
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}

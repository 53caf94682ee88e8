/*
 * Shows a lazily created single headquarters panel. Show receives every value to display along
 * with an upgrade callback, fills the level and rate texts, and shows the upgrade button only when
 * canUpgrade is true, wiring it to that callback. The close button and Hide deactivate the panel,
 * and the texts change only when Show is called again.
 */
using CodeMonkey.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

public class V_Window_Inklings_BuildingHeadquarters : MonoBehaviour {

    private const string windowTypeName = "V_Window_Inklings_BuildingHeadquarters";

    private static V_Window_Inklings_BuildingHeadquarters instance;

    private V_ObjectInfo_InkBuilding inkBuilding;

    public static V_Window_Inklings_BuildingHeadquarters GetInstance() {
        Init();
        return instance;
    }

    private static void Init() {
        if (instance == null) {
            Type windowTypeUi = Type.GetType(windowTypeName);

            Transform inklingsInfoTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pfV_Window_Inklings_BuildingHeadquarters"), UICanvas.uiContainer).transform;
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

        // The close button hides only this panel.
        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Hide_Instance();
        };

        Hide_Instance();
    }

    private void OnChangeInput() {
    }

    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    public void Show_Instance(V_ObjectInfo_InkBuilding inkBuilding, bool canUpgrade, int upgradeCost, Func<bool> TryUpgrade,
        int level, int maxGarrison, float inkRate, float spawnRate, float sendRate) {
        gameObject.SetActive(true);
        this.inkBuilding = inkBuilding;

        // The cost is written into the label even when canUpgrade hides the button; a cost of 50
        // reads UPGRADE - 50.
        transform.Find("UpgradeBtn").Find("Text").GetComponent<Text>().text = "UPGRADE - " + upgradeCost;
        transform.Find("UpgradeBtn").gameObject.SetActive(canUpgrade);


        // ClickFunc is replaced on every Show, so the button calls the most recent TryUpgrade; its
        // bool result is not read here.
        transform.Find("UpgradeBtn").GetComponent<Button_UI>().ClickFunc = () => {
            TryUpgrade();
        };

        // Values are shown exactly as passed in; this panel computes none of them.
        transform.Find("Level").GetComponent<Text>().text = "LEVEL: " + level;
        transform.Find("MaxGarrison").GetComponent<Text>().text = "MAX GARRISON: " + maxGarrison;
        transform.Find("InkRate").GetComponent<Text>().text = "INK RATE: " + inkRate;
        transform.Find("SpawnRate").GetComponent<Text>().text = "SPAWN RATE: " + spawnRate;
        transform.Find("SendRate").GetComponent<Text>().text = "SEND RATE: " + sendRate;
    }

    public void Hide_Instance() {
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Creates the panel if needed, then fills it from the given values.
    /// </summary>
    public static void Show(V_ObjectInfo_InkBuilding inkBuilding, bool canUpgrade, int upgradeCost, Func<bool> TryUpgrade,
        int level, int maxGarrison, float inkRate, float spawnRate, float sendRate) {
        Init();
        instance.Show_Instance(inkBuilding, canUpgrade, upgradeCost, TryUpgrade,
            level, maxGarrison, inkRate, spawnRate, sendRate);
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}

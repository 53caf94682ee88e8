/*
 * Provides a lazily created single build window with two tool buttons. Choosing a tool records the
 * building type, enters the waiting state and opens the mouse-control window. A left click there
 * tries to place that building at the clicked world position; a right click cancels back to idle.
 * RefreshActiveTool highlights the button of the tool that is waiting for a position.
 */
using CodeMonkey.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

public class V_Window_InklingsBuild : MonoBehaviour {

    /// <summary>
    /// Type name that Init resolves by reflection to find the component and its Setup method.
    /// </summary>
    private const string windowTypeName = "V_Window_InklingsBuild";

    private static V_Window_InklingsBuild instance;

    private enum State {
        Idle,
        WaitingForConstuctPosition,
    }

    /// <summary>
    /// Either idle or waiting for a click to place buildingType; only SetBuildingType and
    /// CancelBuildingType change it.
    /// </summary>
    private State state;
    private Inklings.BuildingType buildingType;

    public static V_Window_InklingsBuild GetInstance() {
        Init();
        return instance;
    }

    /// <summary>
    /// Instantiates the prefab and invokes Setup by reflection on the component of that type. Awake
    /// also calls Setup, so Setup is reachable from both paths.
    /// </summary>
    private static void Init() {
        if (instance == null) {
            Type windowTypeUi = Type.GetType(windowTypeName);

            Transform inklingsInfoTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pfV_Window_InklingsBuild"), UICanvas.uiContainer).transform;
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

        state = State.Idle;

        // Each button only selects its building type; placement happens later through the
        // mouse-control callbacks.
        transform.Find("OutpostBtn").GetComponent<Button_UI>().ClickFunc = () => {
            SetBuildingType(Inklings.BuildingType.Outpost);
        };
        transform.Find("InkTransporterBtn").GetComponent<Button_UI>().ClickFunc = () => {
            SetBuildingType(Inklings.BuildingType.InkTransporter);
        };

        Hide_Instance();
    }

    private void OnChangeInput() {
    }

    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    /// <summary>
    /// Reopening redraws the highlight from the stored state, so a tool selected before hiding
    /// still shows as active.
    /// </summary>
    public void Show_Instance() {
        gameObject.SetActive(true);
        RefreshActiveTool();
    }

    private void CancelBuilding() {
        V_TestWindow_MouseControls.Hide();
    }

    private void SetBuildingType(Inklings.BuildingType buildingType) {
        Window_DebugMessages.AddMessage("Click to build: " + buildingType);
        this.buildingType = buildingType;
        // Left clicks never change state, so the tool stays selected across placements until a
        // right click calls CancelBuildingType.
        state = State.WaitingForConstuctPosition;

        // This triggers the mouse control window to function
        V_TestWindow_MouseControls.Show(
            delegate { return MyUtils.GetWorldPositionFromUI(); },
            delegate (Vector3 pos) {
                // Left click
                pos.z = 0;
                
                // Building needs an area owned by the Blue paint color that also allows this
                // building type; each refusal posts its own debug message.
                InkMapAreas.Single area = InkMapAreas.GetSingleAt(pos);
                if (area.IsOwner(Inklings.PaintColor.Blue)) {
                    // Owned by player
                    if (area.CanBuild(buildingType)) {
                        switch (buildingType) {
                            case Inklings.BuildingType.Outpost:
                            V_GameHandlerLogic_Inklings.SpawnBuilding_Outpost(pos);
                            break;
                            case Inklings.BuildingType.InkTransporter:
                            V_GameHandlerLogic_Inklings.SpawnBuilding_InkTransporter(pos);
                            break;
                        }
                        Window_DebugMessages.AddMessage("Building: " + buildingType);
                    } else {
                        Window_DebugMessages.AddMessage("Cannot build here!");
                    }
                } else {
                    Window_DebugMessages.AddMessage("Area not owned!");
                }
            },
            delegate (Vector3 pos) {
                // Right click
                CancelBuildingType(pos);
            }
        );
        RefreshActiveTool();
    }

    /// <summary>
    /// Cancelling returns to Idle, closes the mouse controls and clears the highlight.
    /// </summary>
    private void CancelBuildingType(Vector3 pos) {
        state = State.Idle;
        CancelBuilding();
        RefreshActiveTool();
    }

    /// <summary>
    /// Clears both highlights first, then while waiting turns on only the one matching
    /// buildingType, so at most one button is highlighted.
    /// </summary>
    private void RefreshActiveTool() {
        transform.Find("OutpostBtn").Find("WhiteBehind").gameObject.SetActive(false);
        transform.Find("InkTransporterBtn").Find("WhiteBehind").gameObject.SetActive(false);
        switch (state) {
            default:
            case State.Idle:
                break;
            case State.WaitingForConstuctPosition:
                switch (buildingType) {
                    case Inklings.BuildingType.Outpost: transform.Find("OutpostBtn").Find("WhiteBehind").gameObject.SetActive(true); break;
                    case Inklings.BuildingType.InkTransporter: transform.Find("InkTransporterBtn").Find("WhiteBehind").gameObject.SetActive(true); break;
                }
                break;
        }
    }

    public void Hide_Instance() {
        gameObject.SetActive(false);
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

/*
 * Build bar, kept as a singleton that is created on first use. Show opens it and subscribes
 * Refresh to research unlocks and new buildings, then builds the buttons. Refresh lists only the
 * unlocked types, in the fixed order of buildingTypeArr, each with its name and cost. TryBuild
 * scans the valid build quadrants in order and takes the first spot where CanBuild passes. It then
 * spends the cost and spawns a construction area centred on the building's quadrant footprint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

/// <summary>
/// The build bar: one button a building type that is researched. A click spends the cost and places a construction area on the
/// first free spot of the valid build area; the builders' hut workers build it.
/// </summary>
public class V_Window_NinjaTycoon_Build : MonoBehaviour {

    /// <summary>
    /// Sets the order of the buttons. A building type missing from this array never gets a button,
    /// even once it is unlocked.
    /// </summary>
    private static readonly BuildingType[] buildingTypeArr = {
        BuildingType.WoodGenerator, BuildingType.GoldMine, BuildingType.HouseWorker, BuildingType.HouseNinja,
        BuildingType.TrainingField, BuildingType.SpecialTrainingField, BuildingType.HarvestStone, BuildingType.HarvestIron,
        BuildingType.Library, BuildingType.Blacksmith, BuildingType.Inspire, BuildingType.Hospital, BuildingType.Tower,
    };

    private static V_Window_NinjaTycoon_Build instance;

    private Transform container;
    private Transform copy;
    private List<Transform> buttonList = new List<Transform>();

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_Build)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        container = transform.Find("container");
        copy = container.Find("copy");
        copy.gameObject.SetActive(false);
        Hide_Instance();
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        // Removing the handler before adding it means repeated Shows leave exactly one handler on
        // each event.
        Research.OnResearchUnlocked -= Refresh;
        Research.OnResearchUnlocked += Refresh;
        V_ObjectInfo_NinjaTycoon_Building.OnNewBuilding -= Refresh;
        V_ObjectInfo_NinjaTycoon_Building.OnNewBuilding += Refresh;
        Refresh(null, EventArgs.Empty);
    }

    private void Refresh(object sender, EventArgs e) {
        // The static events can outlive this window. Unity's overloaded == reports a destroyed
        // object as null, so the handler then returns before touching destroyed transforms.
        if (this == null) return;
        foreach (Transform button in buttonList) {
            Destroy(button.gameObject);
        }
        buttonList.Clear();
        foreach (BuildingType buildingType in buildingTypeArr) {
            if (!Research.IsUnlocked(buildingType)) continue;
            Transform button = MyUtils.CloneTransform(copy, container, "" + buildingType, new Vector2(0, -30 * buttonList.Count));
            button.Find("name").GetComponent<Text>().text = GetBuildingTypeString(buildingType);
            button.Find("cost").GetComponent<Text>().text = GetBuildingCost(buildingType).ToString();
            button.GetComponent<Button_UI>().ClickFunc = () => TryBuild(buildingType);
            buttonList.Add(button);
        }
    }

    private void TryBuild(BuildingType buildingType) {
        MyUtils.PosXY_Int size = GetBuildingQuadrantSize(buildingType);
        // If no quadrant passes CanBuild, the loop ends and the method returns with nothing spent
        // and no warning.
        foreach (MyUtils.PosXY_Int posXY in BuildQuadrantSystem.GetValidList()) {
            Vector3 lowerLeft = BuildQuadrantSystem.GetSingle(posXY).GetCenterPosition();
            if (!BuildQuadrantSystem.CanBuild(lowerLeft, buildingType)) continue;
            // Affordability is tested only once a spot is found. Failing it ends the whole attempt
            // instead of trying other spots.
            if (!TrySpendResource(GetBuildingCost(buildingType))) {
                Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.CannotAfford), 2f);
                return;
            }
            // Moves from the centre of the lower-left quadrant to the centre of the footprint.
            // With a 2x2 building and a quadrantSize of 10, the offset is (1,1)*10/2 = (5,5).
            Vector3 position = lowerLeft + new Vector3(size.x - 1, size.y - 1) * BuildQuadrantSystem.quadrantSize / 2f;
            V_GameHandlerLogic_NinjaTycoon.SpawnConstructionArea(buildingType, position);
            Refresh(null, EventArgs.Empty);
            return;
        }
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        Init();
        instance.Show_Instance();
    }
}

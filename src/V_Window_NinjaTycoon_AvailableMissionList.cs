using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

/// <summary>
/// The offered missions, one row each; a click opens the mission setup. Rows are rebuilt when
/// an offer is added or taken away.
/// </summary>
public class V_Window_NinjaTycoon_AvailableMissionList : MonoBehaviour {

    private static V_Window_NinjaTycoon_AvailableMissionList instance;

    private Transform container;
    private Transform copy;
    private List<Transform> rowList = new List<Transform>();

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_AvailableMissionList)), UICanvas.uiContainer);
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
        // Shown by the level setup and by the game logic, so a second Show must not subscribe twice.
        MissionInfo.OnAvailableMissionInfoAdd -= Refresh;
        MissionInfo.OnAvailableMissionInfoRemove -= Refresh;
        MissionInfo.OnAvailableMissionInfoAdd += Refresh;
        MissionInfo.OnAvailableMissionInfoRemove += Refresh;
        Refresh(null, EventArgs.Empty);
    }

    private void Refresh(object sender, EventArgs e) {
        if (this == null) return;
        foreach (Transform row in rowList) {
            Destroy(row.gameObject);
        }
        rowList.Clear();

        List<MissionInfo> missionInfoList = MissionInfo.availableMissionInfoList;
        for (int i = 0; i < missionInfoList.Count; i++) {
            MissionInfo missionInfo = missionInfoList[i];
            Transform row = MyUtils.CloneTransform(copy, container, "mission_" + i, new Vector2(0, -30 * i));
            row.Find("type").GetComponent<Text>().text = missionInfo.GetTypeString();
            row.Find("difficulty").GetComponent<Text>().text = missionInfo.GetDifficultyString();
            row.Find("reward").GetComponent<Text>().text = missionInfo.reward.ToString();
            row.GetComponent<Button_UI>().ClickFunc = () => V_Window_NinjaTycoon_MissionSetup.Show(missionInfo);
            rowList.Add(row);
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

/*
 * Banner announcing success or failure, kept as a singleton that is created on first use. Each
 * Show adds a trailing "!" to the localized result and colours it with the success colour or the
 * death colour. It plays the reward sound or the click sound, then starts a two-second
 * FunctionTimer that calls Hide_Instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

/// <summary>
/// A short banner over the result window announcing success or failure; it hides itself after two
/// seconds.
/// </summary>
public class V_Window_NinjaTycoon_MissionResultsAnim : MonoBehaviour {

    private static V_Window_NinjaTycoon_MissionResultsAnim instance;

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_MissionResultsAnim)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Hide_Instance();
    }

    private void Show_Instance(Mission mission, MissionInfo missionInfo, MissionInfo.Outcome outcome, Mission.FinishMissionResults finishMissionResults) {
        gameObject.SetActive(true);
        bool success = finishMissionResults.outcomeResult.IsSuccess();
        Text text = transform.Find("text").GetComponent<Text>();
        text.text = Localization.GetString(success ? Localization.Key.Success : Localization.Key.Failure).ToUpper() + "!";
        // Every result that is not a success uses the death colour, whatever the actual outcome
        // was.
        text.color = success ? MissionInfo.Outcome.successColor : MissionInfo.Outcome.deathColor;
        Sound_Manager.PlaySound(success ? Sound_Manager.Sound.Reward : Sound_Manager.Sound.UI_Click);
        // The timer is named after this class and hides the banner two seconds after each Show.
        FunctionTimer.Create(Hide_Instance, 2f, nameof(V_Window_NinjaTycoon_MissionResultsAnim), true, true);
    }

    private void Hide_Instance() {
        // The timer can fire after the window has been destroyed. Unity's == reports that object
        // as null, so the callback then returns.
        if (this == null) return;
        gameObject.SetActive(false);
    }

    public static void Show(Mission mission, MissionInfo missionInfo, MissionInfo.Outcome outcome, Mission.FinishMissionResults finishMissionResults) {
        Init();
        instance.Show_Instance(mission, missionInfo, outcome, finishMissionResults);
    }
}

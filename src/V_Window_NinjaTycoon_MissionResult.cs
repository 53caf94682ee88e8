/*
 * Mission result window, kept as a singleton that is created on first use. Show stores the mission
 * and opens the window with a sound. It writes the mission type, a success or failure label, the
 * reward on success only, and one line for each ninja with any bonus, injury or death. It then
 * raises OnShowInstance. Close hides the window and calls FinishMission on the stored mission,
 * clearing the field first. GetInstance lets outside code reach the created instance and listen
 * for OnShowInstance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

/// <summary>
/// The result of a finished mission: success or failure, the reward and what happened to each
/// ninja. Closing it hands out the results through Mission.FinishMission.
/// </summary>
public class V_Window_NinjaTycoon_MissionResult : MonoBehaviour {

    private static V_Window_NinjaTycoon_MissionResult instance;

    public event EventHandler OnShowInstance;
    /// <summary>
    /// Built in Awake around adding and removing handlers on OnShowInstance, so code holding this
    /// object can subscribe and unsubscribe through it.
    /// </summary>
    public MyUtils.EventHandlerClass.SubUnsubHandler OnShowInstance_SubUnsub;

    /// <summary>
    /// Set by each Show and cleared by Close, so it is non-null only while a result waits to be
    /// handed out.
    /// </summary>
    private Mission mission;

    public static V_Window_NinjaTycoon_MissionResult GetInstance() {
        Init();
        return instance;
    }

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_MissionResult)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        OnShowInstance_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(h => OnShowInstance += h, h => OnShowInstance -= h);
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Localization.SetText(transform, "closeBtn", Localization.GetString(Localization.Key.Ok).ToUpper());
        transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Close;
        Hide_Instance();
    }

    private void Show_Instance(Mission mission, MissionInfo missionInfo, MissionInfo.Outcome outcome, Mission.FinishMissionResults finishMissionResults) {
        this.mission = mission;
        gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound_Manager.Sound.UI_OpenWindow);

        bool success = finishMissionResults.outcomeResult.IsSuccess();
        transform.Find("type").GetComponent<Text>().text = missionInfo.GetTypeString();
        transform.Find("result").GetComponent<Text>().text = Localization.GetString(success ? Localization.Key.Success : Localization.Key.Failure).ToUpper();
        // A failure leaves the reward field empty instead of showing a value.
        transform.Find("reward").GetComponent<Text>().text = success ? missionInfo.reward.ToString() : string.Empty;

        string ninjaText = string.Empty;
        foreach (Ninja ninja in mission.GetNinjaList()) {
            ninjaText += ninja.name;
            // A ninja with no entry in the results gets only its name on its line.
            if (finishMissionResults.TryGetNinjaResult(ninja, out Mission.FinishMissionResults.NinjaResult ninjaResult)) {
                // The three type tests are separate checks, and a result matching none adds
                // nothing after the name. For example, a bonus of 2 adds ": +2 " followed by the
                // skill type.
                if (ninjaResult is Mission.FinishMissionResults.NinjaResult.Bonus bonus) ninjaText += ": +" + bonus.bonusSkillAmount + " " + bonus.skillType;
                if (ninjaResult is Mission.FinishMissionResults.NinjaResult.Injured) ninjaText += ": " + Localization.GetString(Localization.Key.Injured);
                if (ninjaResult is Mission.FinishMissionResults.NinjaResult.Death) ninjaText += ": " + Localization.GetString(Localization.Key.Dead);
            }
            ninjaText += "\n";
        }
        transform.Find("ninjas").GetComponent<Text>().text = ninjaText;

        // Raised after all the text is filled in, so listeners see the finished window.
        OnShowInstance?.Invoke(this, EventArgs.Empty);
    }

    private void Close() {
        Hide_Instance();
        // The mission is handed out once; a second close of the same result does nothing.
        Mission finishedMission = mission;
        mission = null;
        finishedMission?.FinishMission();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(Mission mission, MissionInfo missionInfo, MissionInfo.Outcome outcome, Mission.FinishMissionResults finishMissionResults) {
        Init();
        instance.Show_Instance(mission, missionInfo, outcome, finishMissionResults);
    }
}

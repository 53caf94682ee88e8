/*
 * Goal panel, kept as a singleton that is created on first use. Show opens it, hooks Refresh to
 * GoalSystem.OnChangedActiveGoal and fills it at once. Refresh writes the active goal's title and
 * reward into the two text fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static NinjaTycoon;

/// <summary>
/// Shows the active goal and its reward; it follows each goal change.
/// </summary>
public class V_Window_NinjaTycoon_GoalSystem : MonoBehaviour {

    private static V_Window_NinjaTycoon_GoalSystem instance;

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_GoalSystem)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Hide_Instance();
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        GoalSystem.OnChangedActiveGoal += (object sender, EventArgs e) => Refresh();
        Refresh();
    }

    private void Refresh() {
        // The event can outlive this window. Unity's == returns null for a destroyed object, so
        // the handler then returns without touching its transforms.
        if (this == null) return;
        transform.Find("title").GetComponent<Text>().text = GoalSystem.GetActiveGoalTitle();
        transform.Find("reward").GetComponent<Text>().text = GoalSystem.GetActiveGoalReward().ToString();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        Init();
        instance.Show_Instance();
    }
}

/*
 * Reinforcements meter, kept as a singleton that is created on first use. Show opens it, hooks
 * Refresh to Reinforcements.OnLevelChanged and draws the meter at once. The send button opens a
 * popup of the idle ninjas, and the chosen one goes to SendNinjaToReinforcements. IsVisible
 * reports whether the window exists and is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

/// <summary>
/// The reinforcements meter; the send button picks an idle ninja to send to the outpost, which
/// lowers the meter.
/// </summary>
public class V_Window_NinjaTycoon_Reinforcements : MonoBehaviour {

    private static V_Window_NinjaTycoon_Reinforcements instance;

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_Reinforcements)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        transform.Find("sendBtn").GetComponent<Button_UI>().ClickFunc = () => {
            V_Window_NinjaTycoon_PopupNinjaList.Show(Ninja.GetNinjaListIdle(), () => { }, SendNinjaToReinforcements);
        };
        Hide_Instance();
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        Reinforcements.OnLevelChanged += (object sender, EventArgs e) => Refresh();
        Refresh();
    }

    private void Refresh() {
        if (this == null) return;
        // The inner bar is scaled on x by the normalized level, so a level of 0.25 fills a quarter
        // of the bar.
        transform.Find("bar/barIn").localScale = new Vector3(Reinforcements.GetLevelNormalized(), 1, 1);
        transform.Find("level").GetComponent<Text>().text = Reinforcements.GetLevelString();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        Init();
        instance.Show_Instance();
    }

    public static bool IsVisible() {
        // Returns false before the first Show, because no instance has been created yet.
        return instance != null && instance.gameObject.activeSelf;
    }
}

/*
 * The research window is created on first use: Show calls Init, which instantiates the prefab
 * under the UI canvas, and that object's Awake registers itself as the static instance, subscribes
 * to unlocks and time ticks, and hides itself. Refresh destroys every row and clones the hidden
 * template once for each research that passes its filters, while RefreshState rewrites only the
 * progress line. A row click goes through TryBeginResearch, which charges the cost and stores a
 * Research.Activity in the static slot. The activity's completion callback empties that slot and
 * unlocks the research.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

/// <summary>
/// The library's research list: one row a research whose requirements are met. A click pays the
/// gold cost and starts the research, which advances each tick while the library works and
/// unlocks when done. One research runs at a time.
/// </summary>
public class V_Window_NinjaTycoon_Research : MonoBehaviour {

    private static V_Window_NinjaTycoon_Research instance;
    /// <summary>
    /// Static, so the running research is shared by every library and survives hiding the window;
    /// while it is set, TryBeginResearch refuses every row.
    /// </summary>
    private static Research.Activity activeActivity;

    private Transform container;
    private Transform copy;
    private Text stateText;
    private List<Transform> rowList = new List<Transform>();
    private V_ObjectInfo_NinjaTycoon_Building library;

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_Research)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        // A newly created window starts with no running research and drops any slot left by an
        // earlier instance.
        activeActivity = null;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        container = transform.Find("container");
        copy = container.Find("copy");
        copy.gameObject.SetActive(false);
        stateText = transform.Find("state").GetComponent<Text>();
        transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide_Instance;
        // These handlers stay subscribed after the window is destroyed, so each one first checks
        // Unity's overloaded `this != null`; it also does no work while the window is hidden.
        Research.OnResearchUnlocked += (object sender, EventArgs e) => { if (this != null && gameObject.activeSelf) Refresh(); };
        TimeTickSystem.OnTimeTick += (object sender, TimeTickSystem.OnTimeTickEventArgs e) => { if (this != null && gameObject.activeSelf) RefreshState(); };
        Hide_Instance();
    }

    private void Show_Instance(V_ObjectInfo_NinjaTycoon_Building library) {
        this.library = library;
        gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound_Manager.Sound.UI_OpenWindow);
        Refresh();
    }

    private void Refresh() {
        foreach (Transform row in rowList) {
            Destroy(row.gameObject);
        }
        rowList.Clear();
        foreach (Research.Type type in Enum.GetValues(typeof(Research.Type))) {
            if (Research.IsUnlocked(type) || !Research.CanUnlock(type)) continue;
            if (Research.IsArcadeUnlock(type) && !MapLevel.IsArcade()) continue;
            if (activeActivity != null && activeActivity.GetResearchType() == type) continue;
            // Rows stack 30 units apart by their index among the shown rows, so the third shown
            // row sits at y = -60.
            Transform row = MyUtils.CloneTransform(copy, container, "" + type, new Vector2(0, -30 * rowList.Count));
            row.Find("name").GetComponent<Text>().text = Research.TypeInfo.GetNameString(type);
            row.Find("cost").GetComponent<Text>().text = Research.GetUnlockCost(type).ToString();
            row.GetComponent<Button_UI>().ClickFunc = () => TryBeginResearch(type);
            rowList.Add(row);
        }
        RefreshState();
    }

    private void RefreshState() {
        stateText.text = activeActivity == null ? "" : Research.TypeInfo.GetNameString(activeActivity.GetResearchType()) + " " + MyUtils.GetPercentString(activeActivity.GetProgress(), true);
    }

    private void TryBeginResearch(Research.Type type) {
        // Returns without a warning, so rows can still be clicked while a research runs but
        // nothing happens.
        if (activeActivity != null) return;
        if (!TrySpendResource(Research.GetUnlockCost(type))) {
            Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.CannotAfford), 2f);
            return;
        }
        // IsFunctioning is bound to this library here, so the activity keeps asking the library
        // that started it even if the window is later shown for another.
        V_ObjectInfo_NinjaTycoon_Building library = this.library;
        activeActivity = new Research.Activity(type, Research.TypeInfo.GetTypeInfo(type).progressTickMax, 1f, library.IsFunctioning, (Research.Type researchType) => {
            // The slot is emptied before UnlockResearch runs, so by the time anything reacts to
            // the unlock a new research can already start.
            activeActivity = null;
            Research.UnlockResearch(researchType);
        });
        Refresh();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(V_ObjectInfo_NinjaTycoon_Building library) {
        Init();
        instance.Show_Instance(library);
    }
}

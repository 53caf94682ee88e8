using System;
using UnityEngine;
using UnityEngine.UI;
using static NinjaTycoon;

/// <summary>
/// HUD with the resources, ninja and worker counts against their caps, and the date. Iron and
/// diamond stay hidden until the village first gets them.
/// </summary>
public class V_Window_NinjaTycoon_Info : MonoBehaviour {

    private static V_Window_NinjaTycoon_Info instance;

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_Info)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        transform.Find("iron").gameObject.SetActive(false);
        transform.Find("diamond").gameObject.SetActive(false);
        Hide_Instance();
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        OnResourceAdded += Refresh;
        OnResourceRemoved += Refresh;
        OnPopCapCalculated += Refresh;
        // Spending fires before the ninja or worker exists, so the counts refresh again once they do.
        Ninja.OnRecruitNinja += Refresh;
        Worker.OnHiredWorker += Refresh;
        TimeTickSystem.OnTimeTick += (object sender, TimeTickSystem.OnTimeTickEventArgs e) => Refresh(sender, e);
        if (GetResource_Iron() > 0) SetResourceIronVisible();
        if (GetResource_Diamond() > 0) SetResourceDiamondVisible();
        Refresh(null, EventArgs.Empty);
    }

    private void Refresh(object sender, EventArgs e) {
        if (this == null) return;
        SetText("gold", "" + GetResource_Gold());
        SetText("wood", "" + GetResource_Wood());
        SetText("stone", "" + GetResource_Stone());
        SetText("iron", "" + GetResource_Iron());
        SetText("diamond", "" + GetResource_Diamond());
        SetText("ninjas", GetAmountNinja() + "/" + GetAmountMaxNinja());
        SetText("workers", GetAmountWorker() + "/" + GetAmountMaxWorker());
        SetText("date", GetMonthStringShort(GetMonth()) + " " + GetYear());
    }

    private void SetText(string name, string text) {
        transform.Find(name).GetComponent<Text>().text = text;
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        Init();
        instance.Show_Instance();
    }

    public static void SetResourceIronVisible() {
        Init();
        instance.transform.Find("iron").gameObject.SetActive(true);
    }

    public static void SetResourceDiamondVisible() {
        Init();
        instance.transform.Find("diamond").gameObject.SetActive(true);
    }
}

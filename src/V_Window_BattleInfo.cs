/*
 * Shows a singleton battle-info panel with live and death counts for two sides and Begin and End
 * Battle buttons. Show stores four count getters and two battle callbacks. Update then re-reads
 * every getter each frame into cached Text fields, so the getters must stay callable while the
 * panel is active. Begin hides itself and calls BeginBattle. End Battle starts hidden, is revealed
 * by ShowEndBattleBtn, and then hides itself and calls EndBattle. Init creates the instance on
 * demand, and Setup both records it and deactivates it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using Sound;

public class V_Window_BattleInfo : MonoBehaviour {

    private static V_Window_BattleInfo instance;

    private Func<int> GetGoodLiveCount;
    private Func<int> GetEvilLiveCount;
    private Func<int> GetGoodDeathCount;
    private Func<int> GetEvilDeathCount;
    private Action BeginBattle;
    private Action EndBattle;
    private Action localizeTxt;

    private Text goodLiveText;
    private Text goodDeathText;
    private Text evilLiveText;
    private Text evilDeathText;

    private static void Init() {
        if (instance == null) {
            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pfV_Window_BattleInfo"), UICanvas.uiContainer).transform;
            V_Window_BattleInfo battleInfo = windowTransform.GetComponent<V_Window_BattleInfo>();
            // Unlike the reflective lookup in the other windows, the component is fetched by type
            // and Setup is called directly.
            battleInfo.Setup();
        }
    }
    public static V_Window_BattleInfo GetInstance() { Init(); return instance; }
    void Awake() {
        Setup();
    }
    void OnDestroy() {
        Localization.onChangeLanguage -= localizeTxt;
    }
    public void Setup() {
        instance = this;
        gameObject.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        gameObject.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        // The old lambda is removed before a new one is assigned, so repeated Setup calls leave
        // one language handler subscribed.
        Localization.onChangeLanguage -= localizeTxt;
        localizeTxt = () => {
            // ToUpper uses the current culture, so the casing of the localized label follows it.
            Localization.SetText(transform, "BeginBtn", Localization.GetString(Localization.Key.Begin).ToUpper());
            Localization.SetText(transform, "EndBattleBtn", Localization.GetString(Localization.Key.EndBattle).ToUpper());
        };
        localizeTxt();
        Localization.onChangeLanguage += localizeTxt;
        // Places End Battle at (0, 50) relative to its anchors each time Setup runs.
        transform.Find("EndBattleBtn").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 50);
        transform.Find("EndBattleBtn").GetComponent<Button_UI>().ClickFunc = () => {
            transform.Find("EndBattleBtn").gameObject.SetActive(false);
            EndBattle();
        };
        transform.Find("EndBattleBtn").gameObject.SetActive(false);
        // Once clicked, BeginBtn stays inactive, because no method in this class reactivates it.
        transform.Find("BeginBtn").GetComponent<Button_UI>().ClickFunc = () => {
            transform.Find("BeginBtn").gameObject.SetActive(false);
            BeginBattle();
        };

        goodLiveText = transform.Find("GoodText").GetComponent<Text>();
        evilLiveText = transform.Find("EvilText").GetComponent<Text>();
        goodDeathText = transform.Find("DeadCounters").Find("GoodDeathCountText").GetComponent<Text>();
        evilDeathText = transform.Find("DeadCounters").Find("EvilDeathCountText").GetComponent<Text>();
        // Texts stay blank until Show_Instance supplies getters and refreshes them.
        goodLiveText.text = string.Empty;
        evilLiveText.text = string.Empty;
        goodDeathText.text = string.Empty;
        evilDeathText.text = string.Empty;

        Hide_Instance();
    }
    void OnChangeInput() {

    }
    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }
    public void Show_Instance(
            Func<int> GetGoodLiveCount,
            Func<int> GetEvilLiveCount,
            Func<int> GetGoodDeathCount,
            Func<int> GetEvilDeathCount,
            Action BeginBattle,
            Action EndBattle) {
        gameObject.SetActive(true);
        this.GetGoodLiveCount = GetGoodLiveCount;
        this.GetEvilLiveCount = GetEvilLiveCount;
        this.GetGoodDeathCount = GetGoodDeathCount;
        this.GetEvilDeathCount = GetEvilDeathCount;
        this.BeginBattle = BeginBattle;
        this.EndBattle = EndBattle;
        // Refreshes immediately, so the counts appear without waiting for the next Update.
        RefreshTextCounters();
    }
    void Update() {
        RefreshTextCounters();
    }
    void RefreshTextCounters() {
        // Concatenating with an int converts it through ToString, so a count of 12 shows as "12".
        goodLiveText.text = string.Empty + GetGoodLiveCount();
        evilLiveText.text = string.Empty + GetEvilLiveCount();
        goodDeathText.text = string.Empty + GetGoodDeathCount();
        evilDeathText.text = string.Empty + GetEvilDeathCount();
    }
    /// <summary>
    /// Calls no Init, so instance must already exist; the button is only revealed, and its click
    /// handler was set in Setup.
    /// </summary>
    public static void ShowEndBattleBtn() { instance.ShowEndBattleBtn_Instance(); }
    void ShowEndBattleBtn_Instance() {
        transform.Find("EndBattleBtn").gameObject.SetActive(true);
    }
    public void Hide_Instance() {
        gameObject.SetActive(false);
    }
    public static void Show(
            Func<int> GetGoodLiveCount,
            Func<int> GetEvilLiveCount,
            Func<int> GetGoodDeathCount,
            Func<int> GetEvilDeathCount,
            Action BeginBattle,
            Action EndBattle) {
        Init();
        instance.Show_Instance(GetGoodLiveCount, GetEvilLiveCount, GetGoodDeathCount, GetEvilDeathCount, BeginBattle, EndBattle);
    }
    public static void Hide() { Init(); instance.Hide_Instance(); }
    /// <summary>
    /// No visibility flag is kept here; the panel stays active at z 10000, so Update keeps calling
    /// the getters.
    /// </summary>
    public static void HideKeepAlive() {
        instance.transform.localPosition = new Vector3(0, 0, 10000);
    }
    public static void ShowKeepAlive() {
        instance.transform.localPosition = Vector3.zero;
        instance.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        instance.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    }
}

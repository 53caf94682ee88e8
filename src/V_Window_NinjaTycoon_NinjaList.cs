/*
 * Lists the ninjas in a lazily created singleton window, with tab buttons that filter them by
 * state. Show_Instance rebuilds the list through RefreshAllNinjas and subscribes to static recruit
 * and state-change events, each of which triggers a full rebuild. Each row is a clone of the
 * hidden "copy" template, showing name, level, four skill bars and a progress bar fed by the
 * ninja's injury, mission and training progress events. Row subscriptions are chained through
 * ClearEventCallbacks, which every rebuild and Hide_Instance run and then reset. OnListSizeChanged
 * reports the new background height and row count whenever rows are cleared or added.
 */
using CodeMonkey.Utils;
using static NinjaTycoon;
using Rewired;
using Sound;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class V_Window_NinjaTycoon_NinjaList : MonoBehaviour
{
    /// <summary>
    /// Holds the declaring type's name, which Init resolves with Type.GetType and also uses to
    /// build the prefab path "V_Window/pf" plus that name.
    /// </summary>
    private static readonly string windowTypeName = ((System.Reflection.MethodBase.GetCurrentMethod().DeclaringType)).ToString();
    private static V_Window_NinjaTycoon_NinjaList instance;
    /// <summary>
    /// Wraps subscribing and unsubscribing OnListSizeChanged in one object; created by InitSubUnsub
    /// at the start of Setup.
    /// </summary>
    public MyUtils.EventHandlerClass.SubUnsubHandler OnListSizeChanged_SubUnsub;
    /// <summary>
    /// transformSize is the new backgroundBorder height; listCount is the row count before the row
    /// being added, e.g. 2 while the third row is built.
    /// </summary>
    public class OnListSizeChangedEventArgs : EventArgs { public float transformSize; public int listCount; }
    public event EventHandler OnListSizeChanged;

    /// <summary>
    /// copy is the inactive row template inside container; rows are cloned from it, and the rebuild
    /// keeps it when destroying the rows.
    /// </summary>
    private Transform copy, container;
    private RectTransform backgroundBorder, backgroundSprite;
    /// <summary>
    /// Row transforms in display order; Count sets the next row's y offset and the background
    /// height.
    /// </summary>
    private List<Transform> transformList;
    /// <summary>
    /// Chain of unsubscriptions for the current rows; reset to MyUtils.EmptyAction after each run
    /// so it can always be invoked.
    /// </summary>
    Action ClearEventCallbacks;
    /// <summary>
    /// RefreshAllNinjas walks the tabs in this declaration order, so the buttons appear in this
    /// order, skipping the ones that are not shown.
    /// </summary>
    private enum Sub { Idle, All, Mission, Training, Injured }
    private Sub sub;

    public static V_Window_NinjaTycoon_NinjaList GetInstance()
    {
        Init();
        return instance;
    }

    private static void Init()
    {
        if (instance == null)
        {
            Type windowType = Type.GetType(windowTypeName);
            Transform t = UnityEngine.Object.Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            windowType.GetMethod("Setup").Invoke(t.GetComponent(windowType), null);
        }
    }

    private void InitSubUnsub()
    {
        OnListSizeChanged_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(h => OnListSizeChanged += h, h => OnListSizeChanged -= h);
    }

    private void Awake()
    {
        Setup();
    }

    public void Setup()
    {
        InitSubUnsub();

        instance = this;
        this.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        this.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Action refreshText = delegate
        {
        };
        refreshText();
        Localization.onChangeLanguage += refreshText;
        container = this.transform.Find("container");
        copy = container.Find("copy");
        copy.gameObject.SetActive(false);
        this.backgroundBorder = this.transform.Find("backgroundBorder").GetComponent<RectTransform>();
        this.backgroundSprite = this.transform.Find("backgroundSprite").GetComponent<RectTransform>();
        this.transformList = new List<Transform>();

        // Starts as an empty action so RefreshAllNinjas and Hide_Instance can invoke it before any
        // row exists.
        ClearEventCallbacks = MyUtils.EmptyAction;

        // The Idle tab is selected until a tab button is clicked.
        sub = Sub.Idle;

        Hide_Instance(); 
    }

    private void OnChangeInput()
    {
    }

    private void Start()
    {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    public void Show_Instance()
    {
        this.gameObject.SetActive(true);
        // When UICanvas.GetScreenRatio() is below 1 + 2/5 = 1.4, the window is scaled to 90
        // percent.
        if (UICanvas.GetScreenRatio() < (1 + (2f) / 5)) { transform.localScale = new Vector3(.9f, .9f, 1f); }
        RefreshAllNinjas();

        // These static subscriptions are added on every Show and removed in Hide.
        Ninja.OnAnyNinjaChangeState += OnAnyNinjaChangeState;
        Ninja.OnRecruitNinja += OnRecruitNinja;
    }

    private void AddNinja(Ninja ninja)
    {
        // Row n sits at y = -20 * n, so the third row (Count 2) goes to -40.
        Transform ninjaTransform = MyUtils.CloneTransform(copy, container, "ninja", new Vector2(0, -20 * transformList.Count));
        // With 2 rows already listed, the border grows to 62 + 40 * 3 = 182 and the sprite to 52 +
        // 40 * 3 = 172; the first row keeps the empty-list height of 102.
        this.backgroundBorder.sizeDelta = new Vector2(this.backgroundBorder.sizeDelta.x, (62 + 40 * (transformList.Count + 1)));
        this.backgroundSprite.sizeDelta = new Vector2(this.backgroundSprite.sizeDelta.x, (52 + 40 * (transformList.Count + 1)));
        if (OnListSizeChanged != null){ OnListSizeChanged(this, new OnListSizeChangedEventArgs() { transformSize = this.backgroundBorder.sizeDelta.y, listCount = transformList.Count }); }

        ninjaTransform.gameObject.SetActive(true);

        ninjaTransform.GetComponent<Button_UI>().ClickFunc = delegate 
        {
            V_Window_NinjaTycoon_Ninja.Show(ninja);
        };

        // The bars start at x 130 and step by their width plus a 3-unit gap: 130, 189, 248 and 307
        // for width 56.
        float screenFix = 56f;
        Ninja.Skill.UIBarFull barSTE = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Stealth, ninjaTransform, new Vector2(130f + (screenFix+3f) * 0, 0), new Vector2(screenFix, 16));
        Ninja.Skill.UIBarFull barATK = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Attack, ninjaTransform, new Vector2(130f + (screenFix+3f) * 1, 0), new Vector2(screenFix, 16));
        Ninja.Skill.UIBarFull barSUP = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Support, ninjaTransform, new Vector2(130f + (screenFix+3f) * 2, 0), new Vector2(screenFix, 16));
        Ninja.Skill.UIBarFull barAGI = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Agility, ninjaTransform, new Vector2(130f + (screenFix+3f) * 3, 0), new Vector2(screenFix, 16));

        // Shared by the skill, equip and state handlers below, and called once right away to fill
        // the row.
        Action refreshTextFields = delegate
        {
            ninjaTransform.Find("Ninja").GetComponent<Text>().text = "" + ninja.name;
            ninjaTransform.Find("Level").GetComponent<Text>().text = "" + ninja.GetLevelNumber100();
            barSTE.SetSize(ninja.skillStealth);
            barATK.SetSize(ninja.skillAttack);
            barSUP.SetSize(ninja.skillSupport);
            barAGI.SetSize(ninja.skillAgility);
            ninjaTransform.Find("State").GetComponent<Text>().text = "" + ninja.GetStateString();
        };
        refreshTextFields();

        // Create receives ClearEventCallbacks by ref, so it can extend the chain that
        // RefreshAllNinjas and Hide_Instance run.
        MyUtils.EventHandlerClass.Create(ninja.OnSkillTrainingIncrease_SubUnsub, refreshTextFields, ref ClearEventCallbacks);
        MyUtils.EventHandlerClass.Create(ninja.OnEquipChange_SubUnsub, refreshTextFields, ref ClearEventCallbacks);

        //stateprogress bar
        UI_Bar barStateProgress = new UI_Bar(ninjaTransform, new Vector2(375, 0), new Vector2(80, 12), MyUtils.GetColorFromString("3C3C3CFF"), MyUtils.GetColorFromString("BABABAFF"));
        // The State text is moved to x 450 and made the last sibling, so it renders above the
        // progress bar created just before it.
        ninjaTransform.Find("State").GetComponent<RectTransform>().anchoredPosition = new Vector2(450, 0);
        ninjaTransform.Find("State").SetAsLastSibling();

        // Injury progress paints the bar red and sizes it by e.progress.
        MyUtils.EventHandlerGenericClass<Ninja.OnProgressEventArgs>.Create(ninja.OnInjuryProgress_SubUnsub, delegate (Ninja.OnProgressEventArgs e)
        {
            barStateProgress.SetColor(Color.red);
            barStateProgress.SetSize(e.progress);
        }, ref ClearEventCallbacks);
        MyUtils.EventHandlerGenericClass<Ninja.OnProgressEventArgs>.Create(ninja.OnMissionProgress_SubUnsub, delegate (Ninja.OnProgressEventArgs e)
        {
            barStateProgress.SetColor(MyUtils.GetColorFromString("818181FF"));
            barStateProgress.SetSize(e.progress);
            // Once progress reaches 1, the colour set above is replaced after the size update.
            if (e.progress >= 1f) { barStateProgress.SetColor(MyUtils.GetColorFromString("1DE116FF")); }
        }, ref ClearEventCallbacks);
        MyUtils.EventHandlerGenericClass<Ninja.OnProgressEventArgs>.Create(ninja.OnSkillTrainingProgress_SubUnsub, delegate (Ninja.OnProgressEventArgs e)
        {
            // Takes the colour of the skill in training; with no active skill the bar keeps its
            // previous colour.
            Ninja.Skill activeSkill = ninja.GetActiveTrainingSkill();
            if (activeSkill != null) { barStateProgress.SetColor(activeSkill.GetColor()); }
            barStateProgress.SetSize(e.progress);
        }, ref ClearEventCallbacks);

        MyUtils.EventHandlerClass.Create(ninja.OnStateChange_SubUnsub, delegate
        {
            refreshTextFields();
            // A state change empties the progress bar until the next progress event; a dead
            // ninja's state text turns red.
            barStateProgress.SetSize(0);
            if (ninja.IsDead()) { ninjaTransform.Find("State").GetComponent<Text>().color = Color.red; }
        }, ref ClearEventCallbacks);

        transformList.Add(ninjaTransform);
    }

    private void RefreshAllNinjas()
    {
        // Runs the previous rows' unsubscriptions and discards them before their transforms are
        // destroyed.
        ClearEventCallbacks();
        ClearEventCallbacks = MyUtils.EmptyAction;

        MyUtils.DestroyChildren(container, "copy");

        transformList.Clear();
        // With no rows the backgrounds still reserve one row: 62 + 40 = 102 and 52 + 40 = 92.
        this.backgroundBorder.sizeDelta = new Vector2(this.backgroundBorder.sizeDelta.x, (62 + 40 * (transformList.Count + 1)));
        this.backgroundSprite.sizeDelta = new Vector2(this.backgroundSprite.sizeDelta.x, (52 + 40 * (transformList.Count + 1)));
        if (OnListSizeChanged != null) { OnListSizeChanged(this, new OnListSizeChangedEventArgs() { transformSize = this.backgroundBorder.sizeDelta.y, listCount = transformList.Count }); }

        Transform subContainer = transform.Find("subContainer");
        Transform subCopy = subContainer.Find("copy");
        subCopy.gameObject.SetActive(false);
        MyUtils.DestroyChildren(subContainer, "copy", "background");
        int i = 0;
        // All and Idle get a button even when empty; the other tabs appear only while they hold at
        // least one ninja.
        Sub[] alwaysShownSubs = new Sub[] { Sub.All, Sub.Idle };
        foreach (Sub tmpSub in Enum.GetValues(typeof(Sub)))
        {
            List<Ninja> tmpNinjaList = GetSubNinjaList(tmpSub);
            if (tmpNinjaList.Count > 0 || Array.IndexOf(alwaysShownSubs, tmpSub) != -1)
            {
                // i counts only the shown buttons, so they pack from x 50 in 105-unit steps (50,
                // 155, 260) with no gaps for hidden tabs.
                Transform subBtn = MyUtils.CloneTransform(subCopy, subContainer, "subBtn", new Vector2(50 + 105 * i, 0));
                subBtn.gameObject.SetActive(true);
                string tmpString;
                switch (tmpSub)
                {
                    // An unknown tab falls through to the All label.
                    default:
                    case Sub.All: tmpString = Localization.GetString(Localization.Key.All); break;
                    case Sub.Idle: tmpString = Localization.GetString(Localization.Key.Idle); break;
                    case Sub.Injured: tmpString = Localization.GetString(Localization.Key.Injured); break;
                    case Sub.Mission: tmpString = Localization.GetString(Localization.Key.Mission); break;
                    case Sub.Training: tmpString = Localization.GetString(Localization.Key.Training); break;
                }
                subBtn.Find("text").GetComponent<Text>().text = tmpString.ToUpper() + " (" + tmpNinjaList.Count + ")";
                subBtn.Find("selected").gameObject.SetActive(sub == tmpSub);
                // The click handler captures this per-iteration copy of the tab.
                Sub tmpSub2 = tmpSub;
                subBtn.GetComponent<Button_UI>().ClickFunc = delegate { this.SetSub(tmpSub2); };
                i++;
            }
        }
        // Rows are built only for the selected tab, in the order GetSubNinjaList returns them.
        foreach (Ninja ninja in GetSubNinjaList(sub))
        {
            AddNinja(ninja);
        }
    }

    public int GetListCount()
    {
        // Returns 0 until Setup has created the list.
        if (transformList == null) { return 0; }
        return transformList.Count;
    }

    private void SetSub(Sub sub)
    {
        this.sub = sub;
        this.RefreshAllNinjas();
    }

    /// <summary>
    /// Maps a tab to its states, then groups ninjas by state in stateList order: for All, every
    /// Idle ninja precedes every Raid_Tower ninja, and so on. Within a state, order follows
    /// Ninja.instanceList. An unknown tab is treated as Idle.
    /// </summary>
    private List<Ninja> GetSubNinjaList(Sub sub)
    {
        List<Ninja.State> stateList = new List<Ninja.State>();
        switch (sub)
        {
            default:
            case Sub.Idle: stateList.AddRange(new Ninja.State[] { Ninja.State.Idle }); break;
            case Sub.Training: stateList.AddRange(new Ninja.State[] { Ninja.State.Training }); break;
            case Sub.Mission: stateList.AddRange(new Ninja.State[] { Ninja.State.Mission }); break;
            case Sub.Injured: stateList.AddRange(new Ninja.State[] { Ninja.State.Injured }); break;
            case Sub.All: stateList.AddRange(new Ninja.State[] { Ninja.State.Idle, Ninja.State.Raid_Tower, Ninja.State.Raid_Hide, Ninja.State.Inspiring, Ninja.State.Mission, Ninja.State.Training, Ninja.State.Injured, Ninja.State.Captured }); break;
        }
        List<Ninja> ninjaList = new List<Ninja>();
        foreach (Ninja.State state in stateList)
        {
            foreach (Ninja ninja in Ninja.instanceList)
            {
                if (ninja.GetState() == state) { ninjaList.Add(ninja); }
            }
        }
        return ninjaList;
    }

    /// <summary>
    /// A recruit triggers a full rebuild, so tab counts and rows include the new ninja.
    /// </summary>
    private void OnRecruitNinja(object sender, EventArgs e)
    {
        RefreshAllNinjas();
    }

    /// <summary>
    /// Any ninja's state change rebuilds everything, since it can move the ninja between tabs and
    /// change their counts.
    /// </summary>
    private void OnAnyNinjaChangeState(object sender, EventArgs e)
    {
        RefreshAllNinjas();
    }

    public void Hide_Instance()
    {
        this.gameObject.SetActive(false);
        // Hiding runs the row unsubscriptions and drops the static subscriptions that
        // Show_Instance added.
        this.ClearEventCallbacks();
        this.ClearEventCallbacks = MyUtils.EmptyAction;
        Ninja.OnAnyNinjaChangeState -= OnAnyNinjaChangeState;
        Ninja.OnRecruitNinja -= OnRecruitNinja;
    }

    public static void Show()
    {
        Init();
        instance.Show_Instance();
    }

    public static void Hide()
    {
        Init();
        instance.Hide_Instance();
    }
}

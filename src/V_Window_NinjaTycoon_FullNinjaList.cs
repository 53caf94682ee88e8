/*
 * Builds and runs a singleton list window that shows every ninja as one row, grouped by state.
 * Each row shows the name, four skill bars, a state label and a progress bar, and each row updates
 * itself through per-ninja event subscriptions. Show_Instance rebuilds the list and listens for
 * any ninja changing state, which triggers a full rebuild. Hide_Instance stops listening. Each
 * rebuild first runs the collected unsubscribe chain, then destroys the old rows, then creates new
 * ones and resizes the scroll content.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

public class V_Window_NinjaTycoon_FullNinjaList : MonoBehaviour {

    /// <summary>
    /// Evaluated in the static initializer, so it yields this class's own name. Init uses it both
    /// to build the prefab path under V_Window and to look up the Type for reflection.
    /// </summary>
    private static readonly string windowTypeName = MethodBase.GetCurrentMethod().DeclaringType.ToString();


    private static V_Window_NinjaTycoon_FullNinjaList instance;

    private Transform copy;
    private Transform container;
    private List<Transform> transformList;

    /// <summary>
    /// Chain of callbacks built up as each row registers its ninja event handlers, with ref passing
    /// letting Create extend it. RefreshAllNinjas invokes it and then resets it to the empty action
    /// before any rows are rebuilt.
    /// </summary>
    private Action ClearEventCallbacks;



    public static V_Window_NinjaTycoon_FullNinjaList GetInstance() {
        Init();
        return instance;
    }

    /// <summary>
    /// Runs only while no instance exists. It instantiates the prefab under the UI container and
    /// then calls Setup by reflection on the component of this type.
    /// </summary>
    private static void Init() {
        if (instance == null) {
            Type type = Type.GetType(windowTypeName);
            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            type.GetMethod("Setup").Invoke(windowTransform.GetComponent(type), null);
        }
    }

    private void Awake() {
        Setup();
    }

    /// <summary>
    /// Stores this component as the singleton and zeroes its anchored position and size offsets. It
    /// hides the "copy" row template, which is used only for cloning, and ends hidden.
    /// </summary>
    public void Setup() {
        instance = this;

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action OnChangeLanguage = () => { };
        OnChangeLanguage();
        Localization.onChangeLanguage += OnChangeLanguage;

        // event

        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => { Hide_Instance(); };


        // Rows are parented to the inner "container". Its parent "container" acts as the scroll
        // viewport whose size RefreshAllNinjas reads.
        container = transform.Find("container").Find("container");
        copy = container.Find("copy");
        copy.gameObject.SetActive(false);

        transformList = new List<Transform>();

        ClearEventCallbacks = MyUtils.EmptyAction;

        Hide_Instance();
    }

    private void OnChangeInput() {
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }







    /// <summary>
    /// The window is activated before the rebuild. The change-state subscription stays in place
    /// until Hide_Instance removes it.
    /// </summary>
    public void Show_Instance() {
        gameObject.SetActive(true);

        RefreshAllNinjas();

        Ninja.OnAnyNinjaChangeState += OnAnyNinjaChangeState;
    }

    private void AddNinja(Ninja ninja) {
        // Rows are stacked 22 units apart using the count of rows already added, so the third row
        // (count 2) lands at y = -44.
        Transform ninjaTransform = MyUtils.CloneTransform(copy, container, "ninja", new Vector2(0, -22 * transformList.Count), false);
        ninjaTransform.gameObject.SetActive(true);

        ninjaTransform.GetComponent<Button_UI>().ClickFunc = () => { V_Window_NinjaTycoon_Ninja.Show(ninja); };


        // The four bars are created once per row. The closure below only resizes them from the
        // ninja's current skill values.
        Ninja.Skill.UIBarFull barSTE = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Stealth, ninjaTransform, new Vector2(110, 0), new Vector2(60, 16));
        Ninja.Skill.UIBarFull barATK = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Attack, ninjaTransform, new Vector2(185, 0), new Vector2(60, 16));
        Ninja.Skill.UIBarFull barSUP = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Support, ninjaTransform, new Vector2(255, 0), new Vector2(60, 16));
        Ninja.Skill.UIBarFull barAGI = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Agility, ninjaTransform, new Vector2(335, 0), new Vector2(60, 16));

        // Shared by the initial fill, by the skill-training and equipment events, and by the
        // state-change handler.
        Action refreshTextFields = () => {
            ninjaTransform.Find("Ninja").GetComponent<Text>().text = "" + ninja.name;
            barSTE.SetSize(ninja.skillStealth);
            barATK.SetSize(ninja.skillAttack);
            barSUP.SetSize(ninja.skillSupport);
            barAGI.SetSize(ninja.skillAgility);
            ninjaTransform.Find("State").GetComponent<Text>().text = "" + ninja.GetStateString();
        };
        refreshTextFields();
        // Each Create call adds to ClearEventCallbacks, so the next rebuild can detach these
        // handlers.
        MyUtils.EventHandlerClass.Create(ninja.OnSkillTrainingIncrease_SubUnsub, refreshTextFields, ref ClearEventCallbacks);
        MyUtils.EventHandlerClass.Create(ninja.OnEquipChange_SubUnsub, refreshTextFields, ref ClearEventCallbacks);

        UI_Bar barStateProgress = new UI_Bar(ninjaTransform, new Vector2(415, 0), new Vector2(80, 12), MyUtils.GetColorFromString("3C3C3CFF"), MyUtils.GetColorFromString("BABABAFF"));
        // The state label is moved after the newly created bar so it draws on top of it.
        ninjaTransform.Find("State").SetAsLastSibling();

        MyUtils.EventHandlerGenericClass<Ninja.OnProgressEventArgs>.Create(ninja.OnInjuryProgress_SubUnsub, (e) => {
            barStateProgress.SetColor(Color.red);
            barStateProgress.SetSize(e.progress);
        }, ref ClearEventCallbacks);
        MyUtils.EventHandlerGenericClass<Ninja.OnProgressEventArgs>.Create(ninja.OnMissionProgress_SubUnsub, (e) => {
            barStateProgress.SetColor(MyUtils.GetColorFromString("818181FF"));
            barStateProgress.SetSize(e.progress);
            // A finished mission (progress 1 or more) switches the bar from grey to green.
            if (e.progress >= 1) {
                barStateProgress.SetColor(MyUtils.GetColorFromString("1DE116FF"));
            }
        }, ref ClearEventCallbacks);
        MyUtils.EventHandlerGenericClass<Ninja.OnProgressEventArgs>.Create(ninja.OnSkillTrainingProgress_SubUnsub, (e) => {
            Ninja.Skill skillTraining = ninja.GetActiveTrainingSkill();
            // If no skill is actively training, the bar keeps whatever colour it had before and
            // only its size changes.
            if (skillTraining != null) {
                barStateProgress.SetColor(skillTraining.GetColor());
            }
            barStateProgress.SetSize(e.progress);
        }, ref ClearEventCallbacks);
        MyUtils.EventHandlerClass.Create(ninja.OnStateChange_SubUnsub, () => {
            refreshTextFields();
            // Any state change empties the progress bar. A dead ninja's state label also turns
            // red, and nothing here resets that colour.
            barStateProgress.SetSize(0);

            if (ninja.IsDead()) {
                ninjaTransform.Find("State").GetComponent<Text>().color = Color.red;
            }
        }, ref ClearEventCallbacks);

        transformList.Add(ninjaTransform);
    }

    private void RefreshAllNinjas() {
        // Old handlers must be released before their rows are destroyed, or events would keep
        // updating destroyed rows.
        ClearEventCallbacks();
        ClearEventCallbacks = MyUtils.EmptyAction;

        // Everything in the container except the "copy" template is removed.
        MyUtils.DestroyChildren(container, new string[] { "copy" });
        transformList.Clear();


            // Rows are grouped in this order, and within each group they keep Ninja.instanceList
            // order. A ninja whose state is not listed gets no row.
            List<Ninja.State> listState = new List<Ninja.State>() {
                Ninja.State.Idle,
                Ninja.State.Raid_Tower,
                Ninja.State.Raid_Hide,
                Ninja.State.Inspiring,
                Ninja.State.Mission,
                Ninja.State.Training,
                Ninja.State.Injured,
                Ninja.State.Captured,
                Ninja.State.Region,
                Ninja.State.Fired,
                Ninja.State.Dead,
            };
        foreach (var state in listState) {
            foreach (Ninja ninja in Ninja.instanceList) {
                if (ninja.GetState() != state) continue;
                AddNinja(ninja);
            }
        }

        RectTransform containerRectTransform = container.GetComponent<RectTransform>();
        RectTransform scrollAreaRectTransform = transform.Find("container").GetComponent<RectTransform>();
        int entryCount = transformList.Count;
        // Content height uses 22 per entry, matching the row spacing.
        float entryHigh = 22;
        // Content height is 22 times the row count, for example 10 rows give 220.
        containerRectTransform.sizeDelta = new Vector3(scrollAreaRectTransform.sizeDelta.x, entryHigh * entryCount);
        // If the current scroll offset would leave empty space below the last row, the offset is
        // pulled back so the bottom lines up. For example, with content 220, viewport 150 and
        // offset 100, 220 - 100 = 120 is less than 150, so the offset becomes 70.
        if (entryHigh * entryCount - containerRectTransform.anchoredPosition.y < scrollAreaRectTransform.sizeDelta.y) {
            containerRectTransform.anchoredPosition = new Vector2(containerRectTransform.anchoredPosition.x, entryHigh * entryCount - scrollAreaRectTransform.sizeDelta.y);
        }
        // When all rows fit, for example 5 rows giving 110 against a viewport of 150, the previous
        // step would give -40. This resets the offset to 0 instead.
        if (containerRectTransform.sizeDelta.y <= scrollAreaRectTransform.sizeDelta.y) {
            containerRectTransform.anchoredPosition = new Vector2(containerRectTransform.anchoredPosition.x, 0);
        }
    }

    private void OnRecruitNinja(object sender, EventArgs e) {
        RefreshAllNinjas();
    }

    private void OnAnyNinjaChangeState(object sender, EventArgs e) {
        RefreshAllNinjas();
    }

    /// <summary>
    /// Detaches only the global change-state listener. The per-row handlers stay attached until the
    /// next rebuild runs ClearEventCallbacks.
    /// </summary>
    public void Hide_Instance() {
        gameObject.SetActive(false);

        Ninja.OnAnyNinjaChangeState -= OnAnyNinjaChangeState;
    }

    public static void Show() {
        Init();
        instance.Show_Instance();
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }

}

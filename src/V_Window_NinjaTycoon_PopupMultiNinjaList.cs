/*
 * Shows a single-instance popup where the player must pick exactly selectAmount ninjas from a
 * list. Show_Instance rebuilds one row per ninja by cloning a hidden "copy" template. Each row's
 * click toggles that ninja in a local selection list, which reaches SelectNinjaList only when OK
 * is pressed with enough picks. Rows stay live by subscribing to the ninja's skill, equip,
 * progress and state events through MyUtils helpers that take ClearEventCallbacks by ref.
 * Show_Instance and Hide_Instance run and reset that action before rows are rebuilt or the window
 * closes.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using System;
using UnityEngine.UI;

public class V_Window_NinjaTycoon_PopupMultiNinjaList : MonoBehaviour {

    /// <summary>
    /// GetCurrentMethod here is the static initializer, so DeclaringType names this class. The
    /// resulting string drives both the prefab path and the Type.GetType lookup in Init.
    /// </summary>
    private static readonly string windowTypeName = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.ToString();
    


    public static V_Window_NinjaTycoon_PopupMultiNinjaList GetInstance() {
        Init();
        return instance;
    }



    /// <summary>
    /// Same lazy creation as the other windows: instantiate the prefab under UICanvas.uiContainer,
    /// then call Setup by reflection so instance is set even if Awake has not run.
    /// </summary>
    private static void Init() {
        if (instance == null) {
            Type type = Type.GetType(windowTypeName);

            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            type.GetMethod("Setup").Invoke(windowTransform.GetComponent(type), null);
        }
    }



    private static V_Window_NinjaTycoon_PopupMultiNinjaList instance;
    /// <summary>
    /// Row transforms built by the current Show_Instance. Used to clear every row's selected marker
    /// and to count rows for the content height.
    /// </summary>
    private List<Transform> transformList;
    /// <summary>
    /// Passed by ref to each event helper in Show_Instance. It is run and then reset to
    /// MyUtils.EmptyAction before rows are rebuilt and whenever the window hides.
    /// </summary>
    private Action ClearEventCallbacks;
    


    private void Awake() {
        Setup();
    }

    public void Setup() {
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action refreshUI = () => {
        };
        refreshUI();
        Localization.onChangeLanguage += refreshUI;

        transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide_Instance;

        // The template row is hidden so only its clones appear; Show_Instance keeps it when
        // destroying the other children.
        transform.Find("container").Find("container").Find("copy").gameObject.SetActive(false);
        transformList = new List<Transform>();
        ClearEventCallbacks = MyUtils.EmptyAction;

        Hide_Instance();
    }



    private void OnChangeInput() {
    }



    void Start() {
        InputHandler.onChangeInput += OnChangeInput;

        OnChangeInput();
    }

    public void Show_Instance(List<NinjaTycoon.Ninja> ninjaList, Action<List<NinjaTycoon.Ninja>> SelectNinjaList, int selectAmount) {
        gameObject.SetActive(true);

        transform.Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ninjas).ToUpper();

        // Runs before the old rows are destroyed so the helpers made for them are released first.
        // It is then reset so the new rows start from an empty action.
        ClearEventCallbacks();
        ClearEventCallbacks = MyUtils.EmptyAction;
        Transform container = transform.Find("container").Find("container");

        Transform copy = container.Find("copy");
        MyUtils.DestroyChildren(container, new string[] { "copy" });
        transformList.Clear();
        
        // Maps each ninja to its row so selected markers can be turned back on. selectedNinjaList
        // is local, so every Show starts with nothing picked.
        Dictionary<NinjaTycoon.Ninja, Transform> ninjaTransformDic = new Dictionary<NinjaTycoon.Ninja, Transform>();
        List<NinjaTycoon.Ninja> selectedNinjaList = new List<NinjaTycoon.Ninja>();
        Action deselectAllTransforms = () => {
            foreach (Transform transform in transformList) {
                transform.Find("selected").gameObject.SetActive(false);
            }
        };
        Action selectNinjaTransforms = () => {
            foreach (NinjaTycoon.Ninja ninja in selectedNinjaList) {
                ninjaTransformDic[ninja].Find("selected").gameObject.SetActive(true);
            }
        };
        // Shows picks out of selectAmount, e.g. "2/3" at half alpha, then fully opaque once the
        // required count is reached.
        Action refreshSelectedCountLabel = () => {
            transform.Find("selectedCount").GetComponent<Text>().text = selectedNinjaList.Count + "/" + selectAmount;
            transform.Find("selectedCount").GetComponent<Text>().color = selectedNinjaList.Count >= selectAmount ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0.5f);
        };
        refreshSelectedCountLabel();

        // Redraws the markers from scratch: all rows off, then the rows of the currently selected
        // ninjas on, then the count label.
        Action refreshSelectedNinjaList = () => {
            deselectAllTransforms();
            selectNinjaTransforms();
            refreshSelectedCountLabel();
        };

        for (int i = 0; i < ninjaList.Count; i++) {
            NinjaTycoon.Ninja ninja = ninjaList[i];

            // Rows are stacked 22 units apart, so row 0 sits at y = 0 and row 3 at y = -66,
            // matching the 22 per row used for the content height below.
            Transform ninjaTransform = MyUtils.CloneTransform(copy, container, "ninja", new Vector2(0, (-22) * i), false);
            ninjaTransformDic[ninja] = ninjaTransform;
            ninjaTransform.gameObject.SetActive(true);
            // Clicking a selected ninja removes it. An unselected one is added only while fewer
            // than selectAmount are picked; otherwise a warning shows for 2 seconds. With
            // selectAmount 0, every click on an unselected row warns.
            ninjaTransform.GetComponent<Button_UI>().ClickFunc = () => {
                if (selectedNinjaList.Contains(ninja)) {
                    selectedNinjaList.Remove(ninja);
                    refreshSelectedNinjaList();
                } else if (selectedNinjaList.Count < selectAmount) {
                    selectedNinjaList.Add(ninja);
                    refreshSelectedNinjaList();
                } else {
                    Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.MaximumNumberOfNinjasSelected), 2f);
                }
            };

            // Four skill bars, each 60 by 16, sit at x = 140, 205, 270 and 335; refreshTextFields
            // fills them from the ninja's skill values.
            NinjaTycoon.Ninja.Skill.UIBarFull barSTE = NinjaTycoon.Ninja.Skill.BuildUIBarFull(NinjaTycoon.Ninja.Skill.Type.Stealth, ninjaTransform, new Vector2(140, 0), new Vector2(60, 16));
            NinjaTycoon.Ninja.Skill.UIBarFull barATK = NinjaTycoon.Ninja.Skill.BuildUIBarFull(NinjaTycoon.Ninja.Skill.Type.Attack, ninjaTransform, new Vector2(205, 0), new Vector2(60, 16));
            NinjaTycoon.Ninja.Skill.UIBarFull barSUP = NinjaTycoon.Ninja.Skill.BuildUIBarFull(NinjaTycoon.Ninja.Skill.Type.Support, ninjaTransform, new Vector2(270, 0), new Vector2(60, 16));
            NinjaTycoon.Ninja.Skill.UIBarFull barAGI = NinjaTycoon.Ninja.Skill.BuildUIBarFull(NinjaTycoon.Ninja.Skill.Type.Agility, ninjaTransform, new Vector2(335, 0), new Vector2(60, 16));

            Action refreshTextFields = () => {
                ninjaTransform.Find("level").GetComponent<Text>().text = string.Empty + ninja.GetLevelNumber100();
                ninjaTransform.Find("ninja").GetComponent<Text>().text = string.Empty + ninja.name;

                barSTE.SetSize(ninja.skillStealth);
                barATK.SetSize(ninja.skillAttack);
                barSUP.SetSize(ninja.skillSupport);
                barAGI.SetSize(ninja.skillAgility);

                ninjaTransform.Find("state").GetComponent<Text>().text = string.Empty + ninja.GetStateString();
            };
            refreshTextFields();
            // Training gains and equip changes both redraw the row's level, name, bars and state
            // text.
            MyUtils.EventHandlerClass.Create(ninja.OnSkillTrainingIncrease_SubUnsub, refreshTextFields, ref ClearEventCallbacks);
            MyUtils.EventHandlerClass.Create(ninja.OnEquipChange_SubUnsub, refreshTextFields, ref ClearEventCallbacks);
            UI_Bar barStateProgress = new UI_Bar(ninjaTransform, new Vector2(415, 0), new Vector2(80, 12), MyUtils.GetColorFromString("3C3C3CFF"), MyUtils.GetColorFromString("BABABAFF"));
            // Moving the state text to last sibling makes it draw over the progress bar created
            // just before it.
            ninjaTransform.Find("state").SetAsLastSibling();

            // Whichever event reports recolours the shared progress bar. Injury turns it red, and
            // a mission turns it grey, then green once progress reaches 1. Training uses the
            // active skill's colour, or keeps the previous colour when no skill is active.
            MyUtils.EventHandlerGenericClass<NinjaTycoon.Ninja.OnProgressEventArgs>.Create(ninja.OnInjuryProgress_SubUnsub, (NinjaTycoon.Ninja.OnProgressEventArgs e) => {
                barStateProgress.SetColor(Color.red);
                barStateProgress.SetSize(e.progress);
            }, ref ClearEventCallbacks);
            MyUtils.EventHandlerGenericClass<NinjaTycoon.Ninja.OnProgressEventArgs>.Create(ninja.OnMissionProgress_SubUnsub, (NinjaTycoon.Ninja.OnProgressEventArgs e) => {
                barStateProgress.SetColor(MyUtils.GetColorFromString("818181FF"));
                barStateProgress.SetSize(e.progress);
                if (e.progress >= 1) {
                    barStateProgress.SetColor(MyUtils.GetColorFromString("1DE116FF"));
                }
            }, ref ClearEventCallbacks);
            MyUtils.EventHandlerGenericClass<NinjaTycoon.Ninja.OnProgressEventArgs>.Create(ninja.OnSkillTrainingProgress_SubUnsub, (NinjaTycoon.Ninja.OnProgressEventArgs e) => {
                NinjaTycoon.Ninja.Skill skill = ninja.GetActiveTrainingSkill();
                if (skill != null) {
                    barStateProgress.SetColor(skill.GetColor());
                }

                barStateProgress.SetSize(e.progress);
            }, ref ClearEventCallbacks);
            // On a state change the texts refresh and the bar empties; a dead ninja's state text
            // turns red.
            MyUtils.EventHandlerClass.Create(ninja.OnStateChange_SubUnsub, () => {
                refreshTextFields();
                barStateProgress.SetSize(0);

                if (ninja.IsDead()) {
                    ninjaTransform.Find("state").GetComponent<Text>().color = Color.red;
                }
            }, ref ClearEventCallbacks);

            transformList.Add(ninjaTransform);
        }

        RectTransform containerTransform = container.GetComponent<RectTransform>();
        RectTransform actualContainerTransform = transform.Find("container").GetComponent<RectTransform>();

        int numNinjas = transformList.Count;
        float sizeWidth = 22f;
        // Content height is 22 per row, so 10 rows give 220. The width copies the outer
        // container's width.
        containerTransform.sizeDelta = new Vector3(actualContainerTransform.sizeDelta.x, sizeWidth * numNinjas);


        // If the kept scroll offset would leave empty space below the last row, it is pulled back
        // so the rows end at the bottom. For example, height 220, offset 100 and outer height 150
        // give 120 < 150, so the offset becomes 70. When all rows fit, the next check resets the
        // offset to 0.
        if (sizeWidth * numNinjas - containerTransform.anchoredPosition.y < actualContainerTransform.sizeDelta.y) {
            containerTransform.anchoredPosition = new Vector2(containerTransform.anchoredPosition.x, sizeWidth * numNinjas - actualContainerTransform.sizeDelta.y);
        }

        if (containerTransform.sizeDelta.y <= actualContainerTransform.sizeDelta.y) {
            containerTransform.anchoredPosition = new Vector2(containerTransform.anchoredPosition.x, 0);
        }

        transform.Find("okBtn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ok).ToUpper();
        // OK accepts only once selectAmount ninjas are picked; with selectAmount 0 it accepts an
        // empty list. The window hides, and its subscriptions are released, before SelectNinjaList
        // receives the selection list.
        transform.Find("okBtn").GetComponent<Button_UI>().ClickFunc = () => {
            if (selectedNinjaList.Count < selectAmount) {
                Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.MustSelectNumberNinjas, new string[] { "" + selectAmount }), 2f);
            } else {
                Hide_Instance();
                SelectNinjaList(selectedNinjaList);
            }
        };
    }

    /// <summary>
    /// Hiding also runs and resets ClearEventCallbacks, so rows of a closed window stop reacting to
    /// ninja events.
    /// </summary>
    public void Hide_Instance() {
        gameObject.SetActive(false);

        ClearEventCallbacks();
        ClearEventCallbacks = MyUtils.EmptyAction;
    }

    public static void Show(List<NinjaTycoon.Ninja> ninjaList, Action<List<NinjaTycoon.Ninja>> SelectNinjaList, int selectAmount) {
        Init();
        instance.Show_Instance(ninjaList, SelectNinjaList, selectAmount);
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}

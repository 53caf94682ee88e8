/*
 * Shows a single-instance popup where one click picks a ninja. The window hides and SelectNinja
 * receives that ninja, while Cancel hides it and calls OnCancel if one was given. Show_Instance
 * first clears the previous rows and the ClearEventCallbacks action. AddNinja then clones the
 * hidden template for each ninja, fills its name, four skill bars and state, and subscribes the
 * row to the ninja's events through MyUtils helpers that take ClearEventCallbacks by ref.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using System;
using UnityEngine.UI;

public class V_Window_NinjaTycoon_PopupNinjaList : MonoBehaviour {

    private static readonly string windowTypeName = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.ToString();
    
    

    public static V_Window_NinjaTycoon_PopupNinjaList GetInstance() {
        Init();
        return instance;
    }

    

    /// <summary>
    /// Creates the window on first use from the prefab named after this type, then calls Setup by
    /// reflection so instance is set before Init returns.
    /// </summary>
    private static void Init() {
        if (instance == null) {
            Type type = Type.GetType(windowTypeName);

            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            type.GetMethod("Setup").Invoke(windowTransform.GetComponent(type), null);
        }
    }



    private static V_Window_NinjaTycoon_PopupNinjaList instance;
    /// <summary>
    /// Hidden template row and the container holding it, found once in Setup and reused by every
    /// AddNinja call.
    /// </summary>
    private Transform copy;
    private Transform container;
    /// <summary>
    /// Rows added since the last Show_Instance; its Count gives the next row's vertical position.
    /// </summary>
    private List<Transform> transformList;
    /// <summary>
    /// Run and reset only in Show_Instance, so rows keep their subscriptions after a pick or cancel
    /// until the next show.
    /// </summary>
    private Action ClearEventCallbacks;
    


    private void Awake() {
        Setup();
    }
    
    /// <summary>
    /// Caches the container and template, hides the template so only clones appear, and ends hidden
    /// until Show is called.
    /// </summary>
    public void Setup() {
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action refreshUI = () => {
        };
        refreshUI();
        Localization.onChangeLanguage += refreshUI;
        
        container = transform.Find("container");
        copy = container.Find("copy");
        copy.gameObject.SetActive(false);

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

    public void Show_Instance(List<NinjaTycoon.Ninja> ninjaList, Action OnCancel, Action<NinjaTycoon.Ninja> SelectNinja) {
        gameObject.SetActive(true);

        transform.Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ninjas).ToUpper();

        transform.Find("CancelBtn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Cancel).ToUpper();
        // Hides first, then calls OnCancel only if the caller passed one, so a null OnCancel is
        // allowed.
        transform.Find("CancelBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Hide_Instance();
            if (OnCancel != null) {
                OnCancel();
            }
        };

        // Clearing transformList matters for layout: AddNinja places each row at -22 times the
        // current count. Without the reset, new rows would start below the destroyed ones. An
        // empty ninjaList leaves the window with no rows.
        MyUtils.DestroyChildren(container, new string[] { "copy" });
        ClearEventCallbacks();
        ClearEventCallbacks = MyUtils.EmptyAction;
        transformList.Clear();

        foreach (NinjaTycoon.Ninja ninja in ninjaList) {
            AddNinja(ninja, SelectNinja);
        }
    }

    private void AddNinja(NinjaTycoon.Ninja ninja, Action<NinjaTycoon.Ninja> SelectNinja) {
        // For example, with three rows already added the new row lands at y = -66.
        Transform ninjaTransform = MyUtils.CloneTransform(copy, container, "ninja", new Vector2(0, (-22) * transformList.Count), false);
        ninjaTransform.gameObject.SetActive(true);
        // A click hides the window and hands this row's captured ninja to SelectNinja.
        ninjaTransform.GetComponent<Button_UI>().ClickFunc = () => {
            Hide_Instance();
            SelectNinja(ninja);
        };

        // These skill bars sit at x = 110, 185, 255 and 335, each 60 by 16, and refreshTextFields
        // sets their sizes.
        NinjaTycoon.Ninja.Skill.UIBarFull barSTE = NinjaTycoon.Ninja.Skill.BuildUIBarFull(NinjaTycoon.Ninja.Skill.Type.Stealth, ninjaTransform, new Vector2(110, 0), new Vector2(60, 16));
        NinjaTycoon.Ninja.Skill.UIBarFull barATK = NinjaTycoon.Ninja.Skill.BuildUIBarFull(NinjaTycoon.Ninja.Skill.Type.Attack, ninjaTransform, new Vector2(185, 0), new Vector2(60, 16));
        NinjaTycoon.Ninja.Skill.UIBarFull barSUP = NinjaTycoon.Ninja.Skill.BuildUIBarFull(NinjaTycoon.Ninja.Skill.Type.Support, ninjaTransform, new Vector2(255, 0), new Vector2(60, 16));
        NinjaTycoon.Ninja.Skill.UIBarFull barAGI = NinjaTycoon.Ninja.Skill.BuildUIBarFull(NinjaTycoon.Ninja.Skill.Type.Agility, ninjaTransform, new Vector2(335, 0), new Vector2(60, 16));

        Action refreshTextFields = () => {
            ninjaTransform.Find("Ninja").GetComponent<Text>().text = string.Empty + ninja.name;

            barSTE.SetSize(ninja.skillStealth);
            barATK.SetSize(ninja.skillAttack);
            barSUP.SetSize(ninja.skillSupport);
            barAGI.SetSize(ninja.skillAgility);

            ninjaTransform.Find("State").GetComponent<Text>().text = string.Empty + ninja.GetStateString();
        };
        refreshTextFields();
        MyUtils.EventHandlerClass.Create(ninja.OnSkillTrainingIncrease_SubUnsub, refreshTextFields, ref ClearEventCallbacks);
        MyUtils.EventHandlerClass.Create(ninja.OnEquipChange_SubUnsub, refreshTextFields, ref ClearEventCallbacks);
        UI_Bar barStateProgress = new UI_Bar(ninjaTransform, new Vector2(415, 0), new Vector2(80, 12), MyUtils.GetColorFromString("3C3C3CFF"), MyUtils.GetColorFromString("BABABAFF"));
        // The state text is moved last so it draws over the progress bar created just before it.
        ninjaTransform.Find("State").SetAsLastSibling();

        // Colours follow the same rules as the multi-select list: red for injury, grey then green
        // at full mission progress, and the active skill's colour while training.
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
        // A state change refreshes the texts and empties the bar; a dead ninja's state text turns
        // red.
        MyUtils.EventHandlerClass.Create(ninja.OnStateChange_SubUnsub, () => {
            refreshTextFields();
            barStateProgress.SetSize(0);

            if (ninja.IsDead()) {
                ninjaTransform.Find("State").GetComponent<Text>().color = Color.red;
            }
        }, ref ClearEventCallbacks);

        transformList.Add(ninjaTransform);
    }

    /// <summary>
    /// Only deactivates the window; subscriptions are released at the next Show_Instance.
    /// </summary>
    public void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(List<NinjaTycoon.Ninja> ninjaList, Action OnCancel, Action<NinjaTycoon.Ninja> SelectNinja) {
        Init();
        instance.Show_Instance(ninjaList, OnCancel, SelectNinja);
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}

/*
 * Runs a Unity editor scene for building a unit: its info, actions, variables, conditions and code
 * blocks, plus new, load, save, save-as and workshop upload. Awake wires the buttons and calls
 * SelectUnitInfo, which builds the left bar. Clicking a bar entry stores a redraw closure in
 * showDialogFunc and runs it, filling the dialog with controls built from ParamInfo lists. Each
 * control writes through its SetVal callback and then calls ShowDialog to redraw. ShowBlocker is
 * paired with HideBlocker in picker callbacks. A half-second poll compares the unit's Save string
 * with the last saved one to flag unsaved changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

/// <summary>
/// Every lookup goes through transform.Find on named children such as NewBtn, BarContainer,
/// DialogContainer and PublishWindow, so the component has to sit on the object that directly
/// parents them.
/// </summary>
public class V_UnitInfoScene : MonoBehaviour {

    /// <summary>
    /// Character set for unit, action, condition and code block names, passed to Misc_InputText
    /// together with a 30 character limit; it is the variable-name set below plus a space.
    /// </summary>
    private const string validCharactersName = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_ ";
    /// <summary>
    /// Variable names use this set, which has no space, so they cannot contain spaces while the
    /// other kinds of names can.
    /// </summary>
    private const string validCharactersVariableName = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_";

    public Transform skeletonTrans;

    /// <summary>
    /// Full-screen object turned on by ShowBlocker while a picker, input or question window is
    /// open, and turned off by HideBlocker from that window's confirm or cancel callback.
    /// </summary>
    private GameObject blocker;

    /// <summary>
    /// Unit being edited; SelectUnitInfo replaces it, and the pickers, add and remove flows, save
    /// paths and the unsaved-change poll read it.
    /// </summary>
    private UnitInfo unitInfo;
    /// <summary>
    /// Save string captured at the last save, save-as, load or new, and in Awake; the poll started
    /// in Start compares the current Save string against it. NewBtnAction sets it to null.
    /// </summary>
    private string testUnsavedChanges;

    /// <summary>
    /// Closure that rebuilds whichever dialog is currently shown; each ShowDialog_* overload
    /// replaces it, and value editors call ShowDialog to rerun it after changing a value, so the
    /// dialog reflects the new value.
    /// </summary>
    private Action showDialogFunc;

    /// <summary>
    /// Kept so OnDestroy can remove this same delegate from the static
    /// Localization.onChangeLanguage event.
    /// </summary>
    private Action changeLanguageHandler;

    /// <summary>
    /// One selectable tab in a tabbed dialog: the text on its toggle and the parameters drawn under
    /// it when that tab is selected.
    /// </summary>
    private struct SubParamInfo {
        public string toggleName;
        public List<ParamInfo> paramInfoList;
    }

    /// <summary>
    /// Wires the scene once: localized texts, button handlers, the last edited unit, the bobbing
    /// arrow and the blocker, then hides the editing panels until New or Load is used.
    /// </summary>
    private void Awake() {
        // Both dirty checks run before anything in the scene reads the UnitAnim or UnitAnimType
        // lists, which the anim pickers do later.
        V_AnimationSystem.UnitAnim.CheckDirty();
        V_AnimationSystem.UnitAnimType.CheckDirty();

        // Sets the Text child of a named child button and, when Localization reports a special
        // font for the language, swaps that font in too.
        Action<string, string> SetText = delegate (string buttonName, string text) {
            transform.Find(buttonName).Find("Text").GetComponent<Text>().text = text;
            if (Localization.IsFontSpecial()) {
                transform.Find(buttonName).Find("Text").GetComponent<Text>().font = Localization.GetFont();
            }
        };
        // Same as SetText one level deeper, for buttons nested inside another child such as
        // PublishWindow.
        Action<string, string, string> SetTextParent = delegate (string parentName, string buttonName, string text) {
            transform.Find(parentName).Find(buttonName).Find("Text").GetComponent<Text>().text = text;
            if (Localization.IsFontSpecial()) {
                transform.Find(parentName).Find(buttonName).Find("Text").GetComponent<Text>().font = Localization.GetFont();
            }
        };
        // Variant for a Text that has already been found; its transform parameter shadows the
        // component's own transform.
        Action<Transform, string> SetTextTransform = delegate (Transform transform, string text) {
            transform.GetComponent<Text>().text = text;
            if (Localization.IsFontSpecial()) {
                transform.GetComponent<Text>().font = Localization.GetFont();
            }
        };

        // Reapplies the localized tooltips, button texts, publish window texts and bar section
        // labels; it runs once right away and again on each language change.
        Action handleChangeLanguage = delegate () {
            Tooltip_UI.AddTip(transform.Find("NewBtn"), Localization.GetString(Localization.Key.New));
            Tooltip_UI.AddTip(transform.Find("LoadBtn"), Localization.GetString(Localization.Key.Load));
            Tooltip_UI.AddTip(transform.Find("SaveBtn"), Localization.GetString(Localization.Key.Save));
            Tooltip_UI.AddTip(transform.Find("SaveAsBtn"), Localization.GetString(Localization.Key.SaveAs));
            Tooltip_UI.AddTip(transform.Find("MenuBtn"), Localization.GetString(Localization.Key.Menu));

            SetText("LoadGameScene", Localization.GetString(Localization.Key.Sandbox).ToUpper());
            SetText("HelpBtn", Localization.GetString(Localization.Key.Help).ToUpper());
            SetText("BuildAnimTypeBtn", Localization.GetString(Localization.Key.BuildAnimType).ToUpper());
            SetText("BuildAnimBtn", Localization.GetString(Localization.Key.BuildAnim).ToUpper());
            SetText("PublishBtn", Localization.GetString(Localization.Key.Upload).ToUpper());

            SetTextParent("PublishWindow", "PublishBtn", Localization.GetString(Localization.Key.Upload).ToUpper());
            SetTextParent("PublishWindow", "CancelBtn", Localization.GetString(Localization.Key.Cancel).ToUpper());
            // Generic text only; SetupPublishWindow replaces it with a version that includes the
            // unit's readable name each time the window opens.
            SetTextTransform(transform.Find("PublishWindow").Find("Text"), Localization.GetString(Localization.Key.AreYouSureYouWantToUploadWorkshop) + "\n" + Localization.GetString(Localization.Key.YouCannotModifyWorkshop));
            SetTextTransform(transform.Find("PublishWindow").Find("Label"), Localization.GetString(Localization.Key.UploadWorkshop).ToUpper());
            SetTextTransform(transform.Find("PublishWindow").Find("Label_Thumbnail"), Localization.GetString(Localization.Key.Thumbnail).ToUpper() + "\n" + Application.dataPath + "/Workshop/");

            Localization.SetText(transform.Find("BarContainer"), "Label_Info", Localization.GetString(Localization.Key.Info).ToUpper());
            Localization.SetText(transform.Find("BarContainer"), "Label_Actions", Localization.GetString(Localization.Key.Actions).ToUpper());
            Localization.SetText(transform.Find("BarContainer"), "Label_Variables", Localization.GetString(Localization.Key.Variables).ToUpper());
            Localization.SetText(transform.Find("BarContainer"), "Label_Conditions", Localization.GetString(Localization.Key.Conditions).ToUpper());
            Localization.SetText(transform.Find("BarContainer"), "Label_CodeBlocks", Localization.GetString(Localization.Key.CodeBlocks).ToUpper());

            // Bar entries such as the attack action take their labels from Localization, so the
            // whole bar is rebuilt. On the first call from Awake the field is still null, so this
            // is skipped there.
            if (unitInfo != null) {
                SelectUnitInfo();
            }
        };

        // Run immediately so the texts are set before the first frame, then subscribed so later
        // language changes rerun it.
        handleChangeLanguage();
        changeLanguageHandler = handleChangeLanguage;
        Localization.onChangeLanguage += changeLanguageHandler;

        Cursor.visible = true;

        transform.Find("NewBtn").GetComponent<Button_UI>().ClickFunc = NewBtn;
        transform.Find("SaveBtn").GetComponent<Button_UI>().ClickFunc = SaveBtn;
        transform.Find("SaveAsBtn").GetComponent<Button_UI>().ClickFunc = SaveAsBtn;
        transform.Find("LoadBtn").GetComponent<Button_UI>().ClickFunc = LoadBtn;
        transform.Find("HelpBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            Analytics.CustomEvent("unitInfo_Help");
            GameHandler.OpenURL("https://guides.example/myworkshopfiles/?appid=YOUR_APP_ID&section=guides");
        };

        transform.Find("PublishBtn").GetComponent<Button_UI>().ClickFunc = PublishBtn;
        // The publish window starts hidden; SetupPublishWindow opens it and its own Publish and
        // Cancel buttons close it.
        transform.Find("PublishWindow").gameObject.SetActive(false);

        // Leaving for the sandbox scene asks for confirmation while the unsaved marker is showing.
        // No only hides the blocker; Yes loads the scene without hiding it, since the scene is
        // being replaced.
        transform.Find("LoadGameScene").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (HasUnsavedChanges()) {
                // Has unsaved changes
                ShowBlocker();
                Window_QuestionDialog.Show(Localization.GetString(Localization.Key.ThereAreUnsavedChanges) + "\n" + Localization.GetString(Localization.Key.ContinueAnywayQuestion), Window_QuestionDialog.Buttons.YesNo, delegate () {
                    V_GameHandler.Load(V_GameHandler.SceneType.Test_Battle);
                }, HideBlocker);
            } else {
                // No unsaved changes
                V_GameHandler.Load(V_GameHandler.SceneType.Test_Battle);
            }
        };

        // Same confirmation flow before switching to the animation skeleton scene.
        transform.Find("BuildAnimBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (HasUnsavedChanges()) {
                // Has unsaved changes
                ShowBlocker();
                Window_QuestionDialog.Show(Localization.GetString(Localization.Key.ThereAreUnsavedChanges) + "\n" + Localization.GetString(Localization.Key.ContinueAnywayQuestion) + "?", Window_QuestionDialog.Buttons.YesNo, delegate () {
                    Loader.Load("V_AnimationSkeleton");
                }, HideBlocker);
            } else {
                // No unsaved changes
                Loader.Load("V_AnimationSkeleton");
            }
        };

        // Same confirmation flow before switching to the anim type scene.
        transform.Find("BuildAnimTypeBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (HasUnsavedChanges()) {
                // Has unsaved changes
                ShowBlocker();
                Window_QuestionDialog.Show(Localization.GetString(Localization.Key.ThereAreUnsavedChanges) + "\n" + Localization.GetString(Localization.Key.ContinueAnywayQuestion) + "?", Window_QuestionDialog.Buttons.YesNo, delegate () {
                    Loader.Load("V_UnitAnimTypeScene");
                }, HideBlocker);
            } else {
                // No unsaved changes
                Loader.Load("V_UnitAnimTypeScene");
            }
        };

        // This button and the Start button handled in Update open the same game menu, with the
        // blocker behind it until the menu closes.
        transform.Find("MenuBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            ShowBlocker();
            V_Window_Generic_GameMenu.Show(HideBlocker);
        };


        // Found before HideBlocker runs at the end of Awake, which dereferences it.
        blocker = transform.Find("Blocker").gameObject;

        // Starts from the last edited unit, and its current Save string becomes the clean baseline
        // so the unsaved marker starts off.
        unitInfo = UnitInfo.GetLastUnitInfo();
        SetLastSaveString(unitInfo.Save());
        // The bar and dialog are built for this unit even though
        // SetDefaultInterfaceVisibility(false) below hides them until New or Load.
        SelectUnitInfo(unitInfo);

        RectTransform arrowNewLoad = transform.Find("ArrowNewLoad").GetComponent<RectTransform>();
        Vector2 anchorPos = arrowNewLoad.anchoredPosition;
        // Every second, one tween moves the arrow's x from 200 to 150 over 0.5 s, and a second,
        // delayed by 0.5 s, moves it back to 200. anchorPos is one captured copy shared by both
        // tweens, so y stays at its original value.
        FunctionPeriodic.Create(() => {
            LeanTween.value(gameObject, 200f, 150f, .5f).setOnUpdate((float _f) => {
                anchorPos.x = _f;
                arrowNewLoad.anchoredPosition = anchorPos;
            });
            LeanTween.value(gameObject, 150f, 200f, .5f).setOnUpdate((float _f) => {
                anchorPos.x = _f;
                arrowNewLoad.anchoredPosition = anchorPos;
            }).setDelay(.5f);
        }, null, 1f, "UnitInfoScene");

        // Leaves the blocker off, with Save, Save As, Publish, the bar and the dialog hidden and
        // the arrow shown.
        HideBlocker();
        SetDefaultInterfaceVisibility(false);
    }

    /// <summary>
    /// Unsubscribes from the static event so a later language change does not run the handler of a
    /// destroyed scene.
    /// </summary>
    private void OnDestroy() {
        if (changeLanguageHandler != null) {
            Localization.onChangeLanguage -= changeLanguageHandler;
        }
    }

    /// <summary>
    /// Polls every half second; any difference between the current Save string and the baseline
    /// turns the unsaved marker on. The poll only ever turns it on: undoing an edit does not clear
    /// it, and only SetLastSaveString does.
    /// </summary>
    void Start() {
        FunctionPeriodic.Create(() => {
            string saveString = unitInfo.Save();
            if (saveString != testUnsavedChanges) {
                SetUnsavedChanges(true);
            }
        }, .5f);
    }

    /// <summary>
    /// Records a new baseline and clears the marker. It is called after save, save-as, load and
    /// new, and once in Awake.
    /// </summary>
    private void SetLastSaveString(string str) {
        testUnsavedChanges = str;
        SetUnsavedChanges(false);
    }

    /// <summary>
    /// The marker object's active state is the only record of unsaved changes; HasUnsavedChanges
    /// reads it back.
    /// </summary>
    private void SetUnsavedChanges(bool visible) {
        transform.Find("UnsavedChanges").gameObject.SetActive(visible);
    }

    /// <summary>
    /// True from the first poll that saw a difference until the next SetLastSaveString.
    /// </summary>
    private bool HasUnsavedChanges() {
        return transform.Find("UnsavedChanges").gameObject.activeSelf;
    }

    /// <summary>
    /// Opens the game menu on the Start button unless the options window or a question dialog is
    /// already showing, so the menu is not stacked over those.
    /// </summary>
    private void Update() {
        if (!Window_Options.IsVisible()) {
            if (!Window_QuestionDialog.IsVisible_Static()) {
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton)) {
                    ShowBlocker();
                    V_Window_Generic_GameMenu.Show(HideBlocker);
                }
            }
        }
    }

    /// <summary>
    /// Only the Save button; Save As is left as it is, so units that cannot be saved in place can
    /// still be copied under a new name.
    /// </summary>
    private void SetSaveButtonVisibility(bool vis) {
        transform.Find("SaveBtn").gameObject.SetActive(vis);
    }

    /// <summary>
    /// Toggles the editing interface as a group, and shows the arrow exactly when that interface is
    /// hidden.
    /// </summary>
    private void SetDefaultInterfaceVisibility(bool vis) {
        transform.Find("SaveBtn").gameObject.SetActive(vis);
        transform.Find("SaveAsBtn").gameObject.SetActive(vis);
        transform.Find("PublishBtn").gameObject.SetActive(vis);
        transform.Find("BarContainer").gameObject.SetActive(vis);
        transform.Find("DialogContainer").gameObject.SetActive(vis);

        transform.Find("ArrowNewLoad").gameObject.SetActive(!vis);
    }

    /// <summary>
    /// Rebuilds for the current unit; used after adds, removals and language changes.
    /// </summary>
    private void SelectUnitInfo() {
        SelectUnitInfo(unitInfo);
    }

    /// <summary>
    /// Clears and rebuilds the whole bar for the given unit. It stacks five sections (info,
    /// actions, variables, conditions, code blocks) whose positions depend on how many entries the
    /// sections above them hold, then adds the plus buttons and opens the unit info dialog. Entries
    /// are CopyBtn clones 32 units apart, and removable entries also get a CopyMinusBtn clone.
    /// </summary>
    private void SelectUnitInfo(UnitInfo unitInfo) {
        // The parameter shadows the field; the closures below capture the parameter, which equals
        // the field from this line on.
        this.unitInfo = unitInfo;

        Transform barContainer = transform.Find("BarContainer");
        Transform barButtonTemplateTransform = barContainer.Find("CopyBtn");

        RectTransform labelInfoRT = barContainer.Find("Label_Info").GetComponent<RectTransform>();
        RectTransform labelActionsRT = barContainer.Find("Label_Actions").GetComponent<RectTransform>();
        RectTransform labelVariablesRT = barContainer.Find("Label_Variables").GetComponent<RectTransform>();
        RectTransform labelConditionsRT = barContainer.Find("Label_Conditions").GetComponent<RectTransform>();
        RectTransform labelCodeBlocksRT = barContainer.Find("Label_CodeBlocks").GetComponent<RectTransform>();

        RectTransform infoListParentRT = barContainer.Find("InfoContainer").GetComponent<RectTransform>();
        RectTransform actionListParentRT = barContainer.Find("ActionsContainer").GetComponent<RectTransform>();
        RectTransform variablesListParentRT = barContainer.Find("VariablesContainer").GetComponent<RectTransform>();
        RectTransform conditionsListParentRT = barContainer.Find("ConditionsContainer").GetComponent<RectTransform>();
        RectTransform codeBlocksListParentRT = barContainer.Find("CodeBlocksContainer").GetComponent<RectTransform>();

        // Old entries are destroyed first so that a rebuild does not leave earlier clones under
        // the new ones.
        MyUtils.DestroyChildren(infoListParentRT);
        MyUtils.DestroyChildren(actionListParentRT);
        MyUtils.DestroyChildren(variablesListParentRT);
        MyUtils.DestroyChildren(conditionsListParentRT);
        MyUtils.DestroyChildren(codeBlocksListParentRT);

        Transform minusBtnTemplate = barContainer.Find("CopyMinusBtn");

        // The info section holds a single entry at its container's origin, which opens the unit
        // info dialog.
        Transform infoEntry = MyUtils.CloneTransform(barButtonTemplateTransform, infoListParentRT, "unitInfo", new Vector2(0, 0));
        infoEntry.Find("Label").GetComponent<Text>().text = " - " + unitInfo.GetNameReadable();
        infoEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            ShowDialog_UnitInfo(unitInfo);
        };

        // Default action
        int actionIndex = 0;
        // The default attack action always takes index 0 and gets no minus button, so it cannot be
        // removed from the bar.
        UnitAction_Attack attackAction = unitInfo.GetDefaultActionAttack();
        Transform actionAttackEntry = MyUtils.CloneTransform(barButtonTemplateTransform, actionListParentRT, "Action_" + actionIndex, new Vector2(0, -32 * actionIndex));
        actionAttackEntry.Find("Label").GetComponent<Text>().text = " - " + Localization.GetString(Localization.Key.Controls_Attack);
        actionAttackEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            ShowDialog_UnitAction(attackAction);
        };
        actionIndex++;

        List<UnitAction> extraActionList = unitInfo.GetExtraActions();
        // Extra actions follow at y = -32 * actionIndex, so the first extra sits at -32, right
        // under the attack entry.
        for (int i = 0; i < extraActionList.Count; i++) {
            UnitAction unitAction = extraActionList[i];
            Transform actionEntry = MyUtils.CloneTransform(barButtonTemplateTransform, actionListParentRT, "Action_" + actionIndex, new Vector2(0, -32 * actionIndex));
            actionEntry.Find("Label").GetComponent<Text>().text = " - " + unitAction.nameReadable;
            actionEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                ShowDialog_UnitAction(unitAction);
            };
            // The minus button sits at the entry's anchored position plus (212, -5); for an entry
            // at (0, -32) that is (212, -37).
            var minusEntry = MyUtils.CloneTransform(minusBtnTemplate, actionListParentRT, "minusBtn", actionEntry.GetComponent<RectTransform>().anchoredPosition + new Vector2(212, -5f));
            minusEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                TryRemoveAction(unitAction);
            };

            actionIndex++;
        }

        //--------------------------
        // Variables
        // Un-important, show the main dialog with the default variables
        ShowDialog_DefaultVariables(0);
        // Default variables

        int variableIndex = 0;

        // Default variables are one entry that opens the tabbed dialog at tab 0; they get no minus
        // button. The ShowDialog_DefaultVariables(0) call just above is replaced as showDialogFunc
        // by the unit info dialog opened at the end of this method.
        Transform variableDefaultEntry = MyUtils.CloneTransform(barButtonTemplateTransform, variablesListParentRT, "DefaultVariables", new Vector2(0, -32 * variableIndex));
        variableDefaultEntry.Find("Label").GetComponent<Text>().text = " - " + Localization.GetString(Localization.Key.DefaultVariables);
        variableDefaultEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            ShowDialog_DefaultVariables(0);
        };
        variableIndex++;

        // Extra variables
        VariableObjectContainer extraUnitVariableContainer = unitInfo.GetExtraUnitVariableContainer();
        // Extra variables follow the default entry, and each gets a minus button.
        for (int i = 0; i < extraUnitVariableContainer.variableList.Count; i++) {
            VariableObject varObject = extraUnitVariableContainer.variableList[i];
            Transform variableEntry = MyUtils.CloneTransform(barButtonTemplateTransform, variablesListParentRT, "_" + variableIndex, new Vector2(0, -32 * variableIndex));
            variableEntry.Find("Label").GetComponent<Text>().text = " - " + varObject.name;
            variableEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                ShowDialog_VariableObject(varObject);
            };
            var minusEntry = MyUtils.CloneTransform(minusBtnTemplate, variablesListParentRT, "minusBtn", variableEntry.GetComponent<RectTransform>().anchoredPosition + new Vector2(212, -5f));
            minusEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                TryRemoveVariable(varObject);
            };
            variableIndex++;
        }
        //--------------------------
        // Conditions
        int conditionIndex = 0;
        // Conditions start at index 0 in their own container, and each gets a minus button.
        for (int i = 0; i < unitInfo.conditionList.Count; i++) {
            UnitActionCondition unitActionCondition = unitInfo.conditionList[i];
            Transform conditionEntry = MyUtils.CloneTransform(barButtonTemplateTransform, conditionsListParentRT, "_" + conditionIndex, new Vector2(0, -32 * conditionIndex));
            conditionEntry.Find("Label").GetComponent<Text>().text = " - " + unitActionCondition.ToString();
            conditionEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                ShowDialog_Condition(unitActionCondition);
            };
            var minusEntry = MyUtils.CloneTransform(minusBtnTemplate, conditionsListParentRT, "minusBtn", conditionEntry.GetComponent<RectTransform>().anchoredPosition + new Vector2(212, -5f));
            minusEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                TryRemoveCondition(unitActionCondition);
            };

            conditionIndex++;
        }
        //--------------------------
        // Code Blocks
        int codeBlockIndex = 0;
        // Code blocks also start at index 0, and each gets a minus button.
        for (int i = 0; i < unitInfo.codeBlockList.Count; i++) {
            UnitActionCodeBlock codeBlock = unitInfo.codeBlockList[i];
            Transform codeBlockEntry = MyUtils.CloneTransform(barButtonTemplateTransform, codeBlocksListParentRT, "_" + codeBlockIndex, new Vector2(0, -32 * codeBlockIndex));
            codeBlockEntry.Find("Label").GetComponent<Text>().text = " - " + codeBlock.ToString();
            codeBlockEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                ShowDialog_CodeBlock(codeBlock);
            };
            var minusEntry = MyUtils.CloneTransform(minusBtnTemplate, codeBlocksListParentRT, "minusBtn", codeBlockEntry.GetComponent<RectTransform>().anchoredPosition + new Vector2(212, -5f));
            minusEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                TryRemoveCodeBlock(codeBlock);
            };

            codeBlockIndex++;
        }
        //--------------------------
        // Title
        actionListParentRT.anchoredPosition = infoListParentRT.anchoredPosition + new Vector2(0, -64);
        // Each container sits below the one above it by its count plus one row, plus a gap that
        // grows by 10 per section, and the extra row leaves room for the next label. Example:
        // attack plus two extras gives actionIndex 3, so variables start 32*4+10 = 138 below the
        // actions container. Actions always start 64 below info.
        variablesListParentRT.anchoredPosition = actionListParentRT.anchoredPosition + new Vector2(0, -32 * (actionIndex + 1) - 10);
        conditionsListParentRT.anchoredPosition = variablesListParentRT.anchoredPosition + new Vector2(0, -32 * (variableIndex + 1) - 20);
        codeBlocksListParentRT.anchoredPosition = conditionsListParentRT.anchoredPosition + new Vector2(0, -32 * (conditionIndex + 1) - 30);

        // Each label goes one row above its list: actions at -32 from info, the others at the
        // previous list plus its count of rows and the same gap. With actionIndex 3 the variables
        // label is 32*3+10 = 106 below actions, 32 above its list.
        labelActionsRT.anchoredPosition = infoListParentRT.anchoredPosition + new Vector2(0, -32);
        labelVariablesRT.anchoredPosition = actionListParentRT.anchoredPosition + new Vector2(0, -32 * actionIndex - 10);
        labelConditionsRT.anchoredPosition = variablesListParentRT.anchoredPosition + new Vector2(0, -32 * variableIndex - 20);
        labelCodeBlocksRT.anchoredPosition = conditionsListParentRT.anchoredPosition + new Vector2(0, -32 * conditionIndex - 30);

        //--------------------------
        // New Buttons
        // Header + Callbacks
        Transform newButtonsContainer = barContainer.Find("NewButtonsContainer");
        // Plus buttons live in their own container, cleared here so rebuilds do not duplicate
        // them; each sits at its section label's position plus (209, -0.5).
        MyUtils.DestroyChildren(newButtonsContainer);

        Transform copyPlusBtn = barContainer.Find("CopyPlusBtn");
        Transform newActionEntry = MyUtils.CloneTransform(copyPlusBtn, newButtonsContainer, "newActionBtn", labelActionsRT.anchoredPosition + new Vector2(209, -0.5f));
        newActionEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = NewAction;
        Transform newVariableEntry = MyUtils.CloneTransform(copyPlusBtn, newButtonsContainer, "newVariableBtn", labelVariablesRT.anchoredPosition + new Vector2(209, -0.5f));
        newVariableEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = NewVariable;
        Transform newConditionEntry = MyUtils.CloneTransform(copyPlusBtn, newButtonsContainer, "newConditionBtn", labelConditionsRT.anchoredPosition + new Vector2(209, -0.5f));
        newConditionEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = NewCondition;
        Transform newCodeBlockEntry = MyUtils.CloneTransform(copyPlusBtn, newButtonsContainer, "newCodeBlockBtn", labelCodeBlocksRT.anchoredPosition + new Vector2(209, -0.5f));
        // Last bar element; the call that follows opens the unit info dialog, and its closure
        // becomes showDialogFunc.
        newCodeBlockEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = NewCodeBlock;
        //--------------------------
        // Show default dialog
        ShowDialog_UnitInfo(unitInfo);
        //--------------------------
    }



    // Focus Actions
    private void TryRemoveAction(UnitAction unitAction) {
        // Asks for confirmation using the action's name. Yes removes it from the unit and rebuilds
        // the bar, which also resets the dialog to unit info; No only hides the blocker.
        ShowBlocker();
        Window_QuestionDialog.Show(Localization.GetString(Localization.Key.RemoveAction, new string[] { unitAction.nameReadable }), Window_QuestionDialog.Buttons.YesNo, delegate () {
            HideBlocker();
            unitInfo.RemoveAction(unitAction);
            SelectUnitInfo();
        }, delegate () {
            HideBlocker();
        });
    }
    // Focus Variables
    private void TryRemoveVariable(VariableObject varObject) {
        // Same confirmation flow for an extra variable, named by its name field.
        ShowBlocker();
        Window_QuestionDialog.Show(Localization.GetString(Localization.Key.RemoveVariable, new string[] { varObject.name }), Window_QuestionDialog.Buttons.YesNo, delegate () {
            HideBlocker();
            unitInfo.RemoveVariable(varObject);
            SelectUnitInfo();
        }, delegate () {
            HideBlocker();
        });
    }
    // Focus Conditions
    private void TryRemoveCondition(UnitActionCondition condition) {
        // Same confirmation flow for a condition.
        ShowBlocker();
        Window_QuestionDialog.Show(Localization.GetString(Localization.Key.RemoveCondition, new string[] { condition.nameReadable }), Window_QuestionDialog.Buttons.YesNo, delegate () {
            HideBlocker();
            unitInfo.RemoveCondition(condition);
            SelectUnitInfo();
        }, delegate () {
            HideBlocker();
        });
    }
    // Focus CodeBlock
    private void TryRemoveCodeBlock(UnitActionCodeBlock codeBlock) {
        // Same confirmation flow for a code block.
        ShowBlocker();
        Window_QuestionDialog.Show(Localization.GetString(Localization.Key.RemoveCodeBlock, new string[] { codeBlock.nameReadable }), Window_QuestionDialog.Buttons.YesNo, delegate () {
            HideBlocker();
            unitInfo.RemoveCodeBlock(codeBlock);
            SelectUnitInfo();
        }, delegate () {
            HideBlocker();
        });
    }

    /// <summary>
    /// Two-step flow: pick an action type from the user-selectable list, then type a name of up to
    /// 30 characters from validCharactersName. A duplicate name shows an info dialog and ends the
    /// flow without asking again; cancelling either step hides the blocker.
    /// </summary>
    private void NewAction() {
        ShowBlocker();

        // Pick type
        List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
        foreach (UnitAction.Type unitActionType in UnitAction.GetUserTypeList()) {
            optionList.Add(new Misc_PickOption.Option(unitActionType, UnitAction.GetTypeString(unitActionType)));
        }
        Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
            // Options store the enum as object, so it is cast back to the action type here.
            UnitAction.Type unitActionType = (UnitAction.Type)op.value;

            // Type action name
            Misc_InputText.Show(Localization.GetString(Localization.Key.ActionName), delegate (string actionName) {
                // Only a unique name creates the action. It gets the typed name and is added to
                // the unit before the bar is rebuilt.
                if (unitInfo.IsNameUnique_Action(actionName)) {
                    HideBlocker();
                    // Unique
                    UnitAction unitAction = UnitAction.CreateAction(unitActionType);
                    unitAction.nameReadable = actionName;
                    unitInfo.AddAction(unitAction);
                    SelectUnitInfo();
                } else {
                    // Not Unique
                    Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameAlreadyExists), delegate () {
                        HideBlocker();
                    });
                }
            }, validCharactersName, 30, delegate () {
                HideBlocker();
            }, Localization.GetString(Localization.Key.NewActionName));
        }, Localization.GetString(Localization.Key.ActionType), delegate () {
            HideBlocker();
        });
    }

    /// <summary>
    /// Same flow for variables, but the type list is every value of VariableObject.Type and names
    /// come from the set without spaces.
    /// </summary>
    private void NewVariable() {
        ShowBlocker();
        // Fetched before the dialogs open; the name callback adds the new variable to this same
        // container.
        VariableObjectContainer extraUnitVariableContainer = unitInfo.GetExtraUnitVariableContainer();
        // Pick type
        List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
        foreach (VariableObject.Type variableType in Enum.GetValues(typeof(VariableObject.Type))) {
            optionList.Add(new Misc_PickOption.Option(variableType, variableType.ToString()));
        }
        Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
            VariableObject.Type variableType = (VariableObject.Type)op.value;

            // Type variable name
            Misc_InputText.Show(Localization.GetString(Localization.Key.VariableName), delegate (string variableName) {
                if (unitInfo.IsNameUnique_Variable(variableName)) {
                    HideBlocker();
                    // Unique
                    extraUnitVariableContainer.AddVariable(new VariableObject(variableName, variableType));
                    SelectUnitInfo();
                } else {
                    // Not Unique
                    Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameAlreadyExists), delegate () {
                        HideBlocker();
                    });
                }
            }, validCharactersVariableName, 30, delegate () {
                HideBlocker();
            }, Localization.GetString(Localization.Key.NewVariableName));
        }, Localization.GetString(Localization.Key.VariableType), delegate () {
            HideBlocker();
        });
    }

    /// <summary>
    /// Same flow for conditions, except that the name prompt's title is the chosen type's string.
    /// </summary>
    private void NewCondition() {
        ShowBlocker();

        // Pick type
        List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
        foreach (UnitActionCondition.Type conditionType in UnitActionCondition.GetUserTypeList()) {
            optionList.Add(new Misc_PickOption.Option(conditionType, UnitActionCondition.GetTypeString(conditionType)));
        }
        Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
            UnitActionCondition.Type conditionType = (UnitActionCondition.Type)op.value;

            // Type condition name
            Misc_InputText.Show(UnitActionCondition.GetTypeString(conditionType), delegate (string conditionName) {
                if (unitInfo.IsNameUnique_Condition(conditionName)) {
                    HideBlocker();
                    // Unique
                    UnitActionCondition unitCondition = UnitActionCondition.CreateCondition(conditionType);
                    unitCondition.nameReadable = conditionName;
                    unitInfo.AddCondition(unitCondition);
                    SelectUnitInfo();
                } else {
                    // Not Unique
                    Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameAlreadyExists), delegate () {
                        HideBlocker();
                    });
                }
            }, validCharactersName, 30, delegate () {
                HideBlocker();
            }, Localization.GetString(Localization.Key.NewConditionName));
        }, Localization.GetString(Localization.Key.ConditionType), delegate () {
            HideBlocker();
        });
    }

    /// <summary>
    /// Code blocks have no type, so only a name is asked for before an empty UnitActionCodeBlock is
    /// added.
    /// </summary>
    private void NewCodeBlock() {
        ShowBlocker();

        // Type code block name
        Misc_InputText.Show(Localization.GetString(Localization.Key.CodeBlockName), delegate (string codeBlockName) {
            if (unitInfo.IsNameUnique_CodeBlock(codeBlockName)) {
                HideBlocker();
                // Unique
                var codeBlock = new UnitActionCodeBlock();
                codeBlock.nameReadable = codeBlockName;
                unitInfo.AddCodeBlock(codeBlock);
                SelectUnitInfo();
            } else {
                // Not Unique
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameAlreadyExists), delegate () {
                    HideBlocker();
                });
            }
        }, validCharactersName, 30, delegate () {
            HideBlocker();
        }, Localization.GetString(Localization.Key.NewCodeBlockName));
    }

    /// <summary>
    /// Stores a closure that rebuilds the tab list from the default variable container on each run,
    /// so the tabs reflect the current variables. Choosing a tab calls this again with that index,
    /// replacing the closure so later redraws keep that tab selected.
    /// </summary>
    private void ShowDialog_DefaultVariables(int selectedIndex) {
        showDialogFunc = delegate () {
            List<SubParamInfo> subParamInfoList = new List<SubParamInfo>();
            VariableObjectContainer container = unitInfo.GetDefaulfVariableContainer();
            foreach (VariableObject varObject in container.variableList) {
                subParamInfoList.Add(new SubParamInfo {
                    toggleName = varObject.name,
                    paramInfoList = varObject.GetParamInfoList()
                });
            }
            ShowDialog_DefaultVariables(Localization.GetString(Localization.Key.DefaultVariables), subParamInfoList, selectedIndex, delegate (int index) {
                ShowDialog_DefaultVariables(index);
            });
        };
        ShowDialog();
    }

    /// <summary>
    /// Same tab pattern for a code block: one tab per single action, labelled by its type string.
    /// selectedIndex stays in the closure, so value edits redraw with the same tab open.
    /// </summary>
    private void ShowDialog_CodeBlock(UnitActionCodeBlock codeBlock, int selectedIndex = 0) {
        showDialogFunc = delegate () {
            List<SubParamInfo> subParamInfoList = new List<SubParamInfo>();
            foreach (UnitActionCodeBlockSingle actionSingle in codeBlock.actionSingleList) {
                subParamInfoList.Add(new SubParamInfo {
                    toggleName = actionSingle.GetTypeString(),
                    paramInfoList = actionSingle.GetParamInfoList()
                });
            }
            ShowDialog_CodeBlock(codeBlock.ToString(), subParamInfoList, codeBlock, selectedIndex);
        };
        ShowDialog();
    }

    /// <summary>
    /// The closure keeps the condition and rereads its label and parameter list on each run, so
    /// edited values appear after ShowDialog.
    /// </summary>
    private void ShowDialog_Condition(UnitActionCondition condition) {
        showDialogFunc = delegate () {
            ShowDialog(condition.ToString() + " (" + condition.GetTypeString() + ")", condition.GetParamInfoList());
        };
        ShowDialog();
    }

    /// <summary>
    /// Same pattern for an extra variable, titled by its name.
    /// </summary>
    private void ShowDialog_VariableObject(VariableObject varObject) {
        showDialogFunc = delegate () {
            ShowDialog(varObject.name, varObject.GetParamInfoList());
        };
        ShowDialog();
    }

    /// <summary>
    /// Same pattern for the unit itself; SelectUnitInfo ends by calling this.
    /// </summary>
    private void ShowDialog_UnitInfo(UnitInfo unitInfo) {
        showDialogFunc = delegate () {
            ShowDialog(unitInfo.nameReadable, unitInfo.GetParamInfoList());
        };
        ShowDialog();
    }

    /// <summary>
    /// Same pattern for an action, titled with its name and type string.
    /// </summary>
    private void ShowDialog_UnitAction(UnitAction unitAction) {
        showDialogFunc = delegate () {
            ShowDialog(unitAction.nameReadable + " (" + unitAction.GetTypeString() + ")", unitAction.GetParamInfoList());
        };
        ShowDialog();
    }

    /// <summary>
    /// Reruns the stored closure. SelectUnitInfo sets one in Awake, before any control that calls
    /// this exists.
    /// </summary>
    private void ShowDialog() {
        showDialogFunc();
    }

    /// <summary>
    /// Flat dialog: clears both dialog containers, then builds one control per parameter. A
    /// ConditionList parameter fills several rows, so each row it returns beyond the first pushes
    /// later parameters down. Example: if parameter 0 returns three rows, parameterIndex becomes 2
    /// and parameter 1 lands at -32*(1+2) = -96.
    /// </summary>
    private void ShowDialog(string showDialog_label, List<ParamInfo> showDialog_paramInfoList) {
        Transform dialogContainer = transform.Find("DialogContainer");
        Transform parameterTemplateTransform = dialogContainer.Find("CopyParameter");
        Transform parameterVarValTemplateTransform = dialogContainer.Find("CopyParameterVarVal");
        Transform parameterVarTemplateTransform = dialogContainer.Find("CopyParameterVar");
        Transform parameterXYTemplateTransform = dialogContainer.Find("CopyParameterXY");

        RectTransform infoLabelRT = dialogContainer.Find("Label_Info").GetComponent<RectTransform>();
        infoLabelRT.Find("Label").GetComponent<Text>().text = showDialog_label;

        RectTransform parametersListParentRT = dialogContainer.Find("ParametersContainer").GetComponent<RectTransform>();
        MyUtils.DestroyChildren(parametersListParentRT);
        RectTransform subParametersListParentRT = dialogContainer.Find("SubParametersContainer").GetComponent<RectTransform>();
        // The sub-parameter container is cleared as well, which removes tab contents left over
        // from a tabbed dialog.
        MyUtils.DestroyChildren(subParametersListParentRT);
        //--------------------------
        // Parameters
        int parameterIndex = 0;

        for (int i = 0; i < showDialog_paramInfoList.Count; i++) {
            ParamInfo paramInfo = showDialog_paramInfoList[i];
            // Params of params
            Transform[] listOfTransform = BuildParamInfo(
                parameterTemplateTransform,
                parameterXYTemplateTransform,
                parameterVarTemplateTransform,
                parametersListParentRT,
                new Vector2(0, -32 * (i + parameterIndex)),
                paramInfo,
                null
            );
            parameterIndex += listOfTransform.Length - 1;
        }
        //--------------------------
    }

    /// <summary>
    /// Tabbed code block editor. Each single action gets a toggle, a remove button at (174, -5),
    /// and up and down arrows at x -12; the selected tab's parameters are drawn in the
    /// sub-parameter container. Those controls get this block as ignoreCodeBlock, so their code
    /// block pickers leave it out.
    /// </summary>
    private void ShowDialog_CodeBlock(string showDialog_label, List<SubParamInfo> subParamInfoList, UnitActionCodeBlock codeBlock, int subParamInfoListSelectedIndex) {
        Transform dialogContainer = transform.Find("DialogContainer");
        Transform parameterTemplateTransform = dialogContainer.Find("CopyParameter");
        Transform parameterVarValTemplateTransform = dialogContainer.Find("CopyParameterVarVal");
        Transform parameterVarTemplateTransform = dialogContainer.Find("CopyParameterVar");
        Transform parameterXYTemplateTransform = dialogContainer.Find("CopyParameterXY");
        Transform toggleTemplateTransform = dialogContainer.Find("CopyToggle");
        Transform plusTemplateTransform = dialogContainer.Find("CopyPlusBtn");
        Transform minusTemplateTransform = dialogContainer.Find("CopyMinusBtn");
        Transform upTemplateTransform = dialogContainer.Find("CopyUpBtn");
        Transform downTemplateTransform = dialogContainer.Find("CopyDownBtn");

        RectTransform infoLabelRT = dialogContainer.Find("Label_Info").GetComponent<RectTransform>();
        infoLabelRT.Find("Label").GetComponent<Text>().text = showDialog_label;

        RectTransform parametersListParentRT = dialogContainer.Find("ParametersContainer").GetComponent<RectTransform>();
        MyUtils.DestroyChildren(parametersListParentRT);
        RectTransform subParametersListParentRT = dialogContainer.Find("SubParametersContainer").GetComponent<RectTransform>();
        MyUtils.DestroyChildren(subParametersListParentRT);
        //--------------------------
        // Sub Parameters
        for (int i = 0; i < subParamInfoList.Count; i++) {
            List<ParamInfo> paramInfoList = subParamInfoList[i].paramInfoList;
            // Copy of i for the closures: a for-loop variable is shared by all iterations, so
            // capturing i directly would give every button the final loop count.
            int tmpI = i;
            BuildToggleBtn(
                toggleTemplateTransform,
                parametersListParentRT,
                new Vector2(0, -32 * i),
                subParamInfoList[i].toggleName,
                delegate () {
                    // Selecting a tab goes through the two-argument ShowDialog_CodeBlock, so
                    // showDialogFunc remembers the new index.
                    ShowDialog_CodeBlock(codeBlock, tmpI);
                }
            );
            var minusEntry = MyUtils.CloneTransform(minusTemplateTransform, parametersListParentRT, "minusBtn", new Vector2(0, -32 * i) + new Vector2(174, -5f));
            minusEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                ShowBlocker();
                Window_QuestionDialog.Show(Localization.GetString(Localization.Key.RemoveCodeAction, new string[] { subParamInfoList[tmpI].toggleName }), Window_QuestionDialog.Buttons.YesNo, delegate () {
                    HideBlocker();
                    // Removal rebuilds the whole bar through SelectUnitInfo, which also returns
                    // the dialog to unit info instead of this code block.
                    codeBlock.RemoveActionSingleIndex(tmpI);
                    SelectUnitInfo();
                }, delegate () {
                    HideBlocker();
                });
            };
            var moveUpEntry = MyUtils.CloneTransform(upTemplateTransform, parametersListParentRT, "moveUpBtn", new Vector2(0, -32 * i) + new Vector2(-12, 0f));
            moveUpEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                // Moves only redraw. The selected index stays the same number, so afterwards the
                // open tab is whichever action now sits at that index.
                codeBlock.MoveUpActionSingleIndex(tmpI);
                ShowDialog();
            };
            Tooltip_UI.AddTip(moveUpEntry.Find("Btn"), Localization.GetString(Localization.Key.MoveCodeActionUp));
            var moveDownEntry = MyUtils.CloneTransform(downTemplateTransform, parametersListParentRT, "moveDownBtn", new Vector2(0, -32 * i) + new Vector2(-12, -14.5f));
            moveDownEntry.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                codeBlock.MoveDownActionSingleIndex(tmpI);
                ShowDialog();
            };
            Tooltip_UI.AddTip(moveDownEntry.Find("Btn"), Localization.GetString(Localization.Key.MoveCodeActionDown));
            //--------------------------
            // Params of selected sub parameters
            if (i == subParamInfoListSelectedIndex) {
                int paramIndex = 0;
                for (int j = 0; j < paramInfoList.Count; j++) {
                    ParamInfo paramInfo = paramInfoList[j];
                    // Params of params
                    Transform[] listOfTransform = BuildParamInfo(
                        parameterVarValTemplateTransform,
                        parameterXYTemplateTransform,
                        parameterVarTemplateTransform,
                        subParametersListParentRT,
                        new Vector2(0, -32 * (j + paramIndex)),
                        paramInfo,
                        codeBlock
                    );
                    // Same row accounting as the flat dialog, so a multi-row parameter pushes
                    // later ones down.
                    paramIndex += listOfTransform.Length - 1;
                }
            }
            //--------------------------
        }
        // The add toggle sits two rows below the last action; with three actions (rows 0 to -64)
        // it lands at -32*5 = -160.
        BuildToggleBtn(
            toggleTemplateTransform,
            parametersListParentRT,
            new Vector2(0, -32 * (subParamInfoList.Count + 2)),
            Localization.GetString(Localization.Key.AddCodeAction),
            delegate () {
                List<UnitActionCodeBlockSingle.Type> actionSingleTypeList = UnitActionCodeBlockSingle.GetUserTypeList();
                List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
                foreach (UnitActionCodeBlockSingle.Type actionSingleType in actionSingleTypeList) {
                    optionList.Add(new Misc_PickOption.Option(actionSingleType, UnitActionCodeBlockSingle.GetTypeString(actionSingleType)));
                }
                ShowBlocker();
                Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
                    UnitActionCodeBlockSingle.Type actionSingleType = (UnitActionCodeBlockSingle.Type)op.value;
                    // The new action is appended, then the dialog reopens at tab 0.
                    codeBlock.AddActionSingle(UnitActionCodeBlockSingle.CreateCodeBlockSingle(actionSingleType));
                    HideBlocker();
                    ShowDialog_CodeBlock(codeBlock, 0);
                }, Localization.GetString(Localization.Key.CodeActionType), delegate () {
                    HideBlocker();
                });
            }
        );
    }

    /// <summary>
    /// Tabbed dialog for default variables. It works like the code block one but without remove or
    /// move buttons, passes tab selection to SelectIndex, and passes no code block to exclude.
    /// </summary>
    private void ShowDialog_DefaultVariables(string showDialog_label, List<SubParamInfo> subParamInfoList, int subParamInfoListSelectedIndex, Action<int> SelectIndex) {
        Transform dialogContainer = transform.Find("DialogContainer");
        Transform parameterTemplateTransform = dialogContainer.Find("CopyParameter");
        Transform parameterVarValTemplateTransform = dialogContainer.Find("CopyParameterVarVal");
        Transform parameterVarTemplateTransform = dialogContainer.Find("CopyParameterVar");
        Transform parameterXYTemplateTransform = dialogContainer.Find("CopyParameterXY");
        Transform toggleTemplateTransform = dialogContainer.Find("CopyToggle");
        Transform plusTemplateTransform = dialogContainer.Find("CopyPlusBtn");

        RectTransform infoLabelRT = dialogContainer.Find("Label_Info").GetComponent<RectTransform>();
        infoLabelRT.Find("Label").GetComponent<Text>().text = showDialog_label;

        RectTransform parametersListParentRT = dialogContainer.Find("ParametersContainer").GetComponent<RectTransform>();
        MyUtils.DestroyChildren(parametersListParentRT);
        RectTransform subParametersListParentRT = dialogContainer.Find("SubParametersContainer").GetComponent<RectTransform>();
        MyUtils.DestroyChildren(subParametersListParentRT);
        //--------------------------
        // Sub Parameters
        for (int i = 0; i < subParamInfoList.Count; i++) {
            List<ParamInfo> paramInfoList = subParamInfoList[i].paramInfoList;
            int tmpI = i;
            BuildToggleBtn(
                toggleTemplateTransform,
                parametersListParentRT,
                new Vector2(0, -32 * i),
                subParamInfoList[i].toggleName,
                delegate () {
                    SelectIndex(tmpI);
                }
            );
            //--------------------------
            // Params of selected sub parameters
            if (i == subParamInfoListSelectedIndex) {
                int paramIndex = 0;
                for (int j = 0; j < paramInfoList.Count; j++) {
                    ParamInfo paramInfo = paramInfoList[j];
                    // Params of params
                    Transform[] listOfTransform = BuildParamInfo(
                        parameterVarValTemplateTransform,
                        parameterXYTemplateTransform,
                        parameterVarTemplateTransform,
                        subParametersListParentRT,
                        new Vector2(0, -32 * (j + paramIndex)),
                        paramInfo,
                        null
                    );
                    paramIndex += listOfTransform.Length - 1;
                }
            }
            //--------------------------
        }
    }

    /// <summary>
    /// Picks a control builder by ParamInfo.type and returns the rows it created: several for
    /// ConditionList and one for every other type. Types with no case fall through default into the
    /// Int case. VarVal recurses for its value part and overlays a variable selector on it.
    /// </summary>
    private Transform[] BuildParamInfo(Transform copyParameter, Transform copyParameterXY, Transform copyParameterVar, Transform parametersContainer, Vector2 anchoredPosition, ParamInfo paramInfo, UnitActionCodeBlock ignoreCodeBlock) {
        switch (paramInfo.type) {
            default:
            case ParamInfo.Type.Int:
                // Each case casts to the subclass and unboxes GetVal to the expected type; if type
                // does not match the runtime class or value, the cast throws InvalidCastException.
                ParamInfo_Int paramInfo_Int = (ParamInfo_Int)paramInfo;
                return new Transform[] { BuildParameterBtn_Int(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, (int)paramInfo.GetVal(), paramInfo.SetVal) };
            case ParamInfo.Type.Float:
                ParamInfo_Float paramInfo_Float = (ParamInfo_Float)paramInfo;
                return new Transform[] { BuildParameterBtn_Float(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, (float)paramInfo.GetVal(), paramInfo.SetVal) };
            case ParamInfo.Type.Position:
                ParamInfo_Position paramInfo_Pos = (ParamInfo_Position)paramInfo;
                return new Transform[] { BuildParameterBtn_Position(copyParameterXY, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, (Vector3)paramInfo.GetVal(), paramInfo.SetVal) };
            case ParamInfo.Type.String:
                ParamInfo_String paramInfo_String = (ParamInfo_String)paramInfo;
                return new Transform[] { BuildParameterBtn_String(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, (string)paramInfo.GetVal(), paramInfo.SetVal, paramInfo_String.validDictionary, paramInfo_String.maxChars) };
            case ParamInfo.Type.UnitAnimType:
                ParamInfo_UnitAnimType paramInfo_UnitAnimType = (ParamInfo_UnitAnimType)paramInfo;
                return new Transform[] { BuildParameterBtn_UnitAnimType(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, (V_AnimationSystem.UnitAnimType)paramInfo.GetVal(), paramInfo.SetVal) };
            case ParamInfo.Type.UnitAnim:
                ParamInfo_UnitAnim paramInfo_UnitAnim = (ParamInfo_UnitAnim)paramInfo;
                return new Transform[] { BuildParameterBtn_UnitAnim(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, (V_AnimationSystem.UnitAnim)paramInfo.GetVal(), paramInfo.SetVal) };
            case ParamInfo.Type.Enum:
                ParamInfo_Enum paramInfo_Enum = (ParamInfo_Enum)paramInfo;
                return new Transform[] { BuildParameterBtn_Enum(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, paramInfo.GetVal(), paramInfo.SetVal, paramInfo_Enum.enumType, paramInfo_Enum.validEnumTypes, paramInfo_Enum.GetEnumString) };
            case ParamInfo.Type.PickOption:
                ParamInfo_PickOption paramInfo_PickOption = (ParamInfo_PickOption)paramInfo;
                return new Transform[] { BuildParameterBtn_PickOption(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, paramInfo.GetVal(), paramInfo.SetVal, paramInfo_PickOption.optionList) };
            case ParamInfo.Type.VariableName:
                ParamInfo_VariableName paramInfo_VariableName = (ParamInfo_VariableName)paramInfo;
                return new Transform[] { BuildParameterBtn_VariableName(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, paramInfo.GetVal(), paramInfo.SetVal, paramInfo_VariableName.validVariableTypeArr) };
            case ParamInfo.Type.VariableObject:
                ParamInfo_VariableObject paramInfo_VariableObject = (ParamInfo_VariableObject)paramInfo;
                return new Transform[] { BuildParameterBtn_VariableObject(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, paramInfo.GetVal(), paramInfo.SetVal) };
            case ParamInfo.Type.CodeBlock:
                ParamInfo_CodeBlock paramInfo_CodeBlock = (ParamInfo_CodeBlock)paramInfo;
                return new Transform[] { BuildParameterBtn_CodeBlock(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, paramInfo.GetVal(), paramInfo.SetVal, ignoreCodeBlock) };
            case ParamInfo.Type.Condition:
                ParamInfo_Condition paramInfo_Condition = (ParamInfo_Condition)paramInfo;
                return new Transform[] { BuildParameterBtn_Condition(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, paramInfo.GetVal(), paramInfo.SetVal) };
            case ParamInfo.Type.ConditionList:
                ParamInfo_ConditionList paramInfo_ConditionList = (ParamInfo_ConditionList)paramInfo;
                return BuildParameterBtn_ConditionList(copyParameter, parametersContainer, anchoredPosition, paramInfo.canChange, paramInfo.name, paramInfo.GetVal(), paramInfo.SetVal).ToArray();
            case ParamInfo.Type.VarVal:
                ParamInfo_VarVal paramInfo_VarVal = (ParamInfo_VarVal)paramInfo;

                // Builds the value control first; [0] takes its single row.
                Transform resultTransform = BuildParamInfo(
                    copyParameter,
                    copyParameterXY,
                    copyParameterVar,
                    parametersContainer,
                    anchoredPosition,
                    paramInfo_VarVal.paramInfoVal,
                    ignoreCodeBlock
                )[0];
                // When a variable is bound, the value button's text shows the variable instead.
                // For a Position, the X button is widened to 150 by 26 and Y is hidden, so one
                // text covers both axes.
                if (paramInfo_VarVal.paramInfoVar.GetVal() != null) {
                    if (paramInfo_VarVal.paramInfoVal.type == ParamInfo.Type.Position) {
                        resultTransform.Find("BtnX").GetComponent<RectTransform>().sizeDelta = new Vector2(150, 26f);
                        resultTransform.Find("BtnY").gameObject.SetActive(false);
                        resultTransform.Find("BtnX").Find("Text").GetComponent<Text>().text = paramInfo_VarVal.paramInfoVar.GetVal().ToString();
                    } else {
                        resultTransform.Find("Btn").Find("Text").GetComponent<Text>().text = paramInfo_VarVal.paramInfoVar.GetVal().ToString();
                    }
                }

                // The variable selector is cloned at the same anchored position as the value
                // control, over it. Its picker offers NULL, so a binding can be cleared.
                Transform varSelectTransform = MyUtils.CloneTransform(copyParameterVar, parametersContainer, "paramVar" + paramInfo.name, anchoredPosition);
                varSelectTransform.Find("BtnVar").GetComponent<Button_UI>().ClickFunc = delegate () {
                    ClickFunc_VariableName(paramInfo_VarVal.paramInfoVal.name + " Variable", paramInfo_VarVal.paramInfoVar.SetVal, ((ParamInfo_VariableName)paramInfo_VarVal.paramInfoVar).validVariableTypeArr, true);
                };
                return new Transform[] { resultTransform };
        }

    }

    /// <summary>
    /// Shows the value and, when canChange is set, opens a numeric input. Confirming writes through
    /// SetNewValueFunc and redraws the current dialog. With canChange false the row still shows its
    /// value but ignores clicks.
    /// </summary>
    private Transform BuildParameterBtn_Int(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, int currentValue, Action<object> SetNewValueFunc) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = "" + currentValue;
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            Misc_InputText.Show(currentValue, delegate (int _i) {
                HideBlocker();
                SetNewValueFunc(_i);
                ShowDialog();
            }, label, delegate () {
                HideBlocker();
            });
        };
        return paramTrans;
    }

    /// <summary>
    /// Float counterpart of the Int editor, with the same canChange and redraw behaviour.
    /// </summary>
    private Transform BuildParameterBtn_Float(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, float currentValue, Action<object> SetNewValueFunc) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = "" + currentValue;
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            Misc_InputText.Show(currentValue, delegate (float _f) {
                HideBlocker();
                SetNewValueFunc(_f);
                ShowDialog();
            }, label, delegate () {
                HideBlocker();
            });
        };
        return paramTrans;
    }

    /// <summary>
    /// X and Y get separate buttons. Both closures share the captured currentValue: editing x sets
    /// it on that copy and passes the whole vector, so the other components keep their values. The
    /// redraw then builds fresh closures from the stored value.
    /// </summary>
    private Transform BuildParameterBtn_Position(Transform copyParameterXY, Transform parent, Vector2 anchoredPosition, bool canChange, string label, Vector3 currentValue, Action<object> SetNewValueFunc) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameterXY, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("BtnX").Find("Text").GetComponent<Text>().text = "x: " + currentValue.x;
        paramTrans.Find("BtnX").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            Misc_InputText.Show(currentValue.x, delegate (float _f) {
                HideBlocker();
                currentValue.x = _f;
                SetNewValueFunc(currentValue);
                ShowDialog();
            }, label + " X", delegate () {
                HideBlocker();
            });
        };
        paramTrans.Find("BtnY").Find("Text").GetComponent<Text>().text = "y: " + currentValue.y;
        paramTrans.Find("BtnY").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            Misc_InputText.Show(currentValue.y, delegate (float _f) {
                HideBlocker();
                currentValue.y = _f;
                SetNewValueFunc(currentValue);
                ShowDialog();
            }, label + " Y", delegate () {
                HideBlocker();
            });
        };
        return paramTrans;
    }

    /// <summary>
    /// Text input limited by the parameter's own character set and maximum length, not the scene's
    /// name sets.
    /// </summary>
    private Transform BuildParameterBtn_String(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, string currentValue, Action<object> SetNewValueFunc, string validDictionary, int maxChars) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = "" + currentValue;
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            Misc_InputText.Show(currentValue, delegate (string _str) {
                HideBlocker();
                SetNewValueFunc(_str);
                ShowDialog();
            }, validDictionary, maxChars, delegate () {
                HideBlocker();
            }, label);
        };
        return paramTrans;
    }

    /// <summary>
    /// Picks from the list returned by GetUnitAnimTypeList. A null value displays as NULL, but the
    /// list offers no null option, so it cannot be set back to null here.
    /// </summary>
    private Transform BuildParameterBtn_UnitAnimType(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, V_AnimationSystem.UnitAnimType currentValue, Action<object> SetNewValueFunc) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = currentValue == null ? "NULL" : currentValue.GetName();
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            List<V_AnimationSystem.UnitAnimType> unitAnimTypeList = V_AnimationSystem.UnitAnimType.GetUnitAnimTypeList();
            List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
            foreach (V_AnimationSystem.UnitAnimType unitAnimType in unitAnimTypeList) {
                optionList.Add(new Misc_PickOption.Option(unitAnimType, unitAnimType.GetName()));
            }
            Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
                V_AnimationSystem.UnitAnimType newVal = (V_AnimationSystem.UnitAnimType)op.value;
                SetNewValueFunc(newVal);
                HideBlocker();
                ShowDialog();
            }, label, delegate () {
                HideBlocker();
            });
        };
        return paramTrans;
    }

    /// <summary>
    /// Same picker over the UnitAnim list.
    /// </summary>
    private Transform BuildParameterBtn_UnitAnim(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, V_AnimationSystem.UnitAnim currentValue, Action<object> SetNewValueFunc) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = currentValue == null ? "NULL" : currentValue.GetName();
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            List<V_AnimationSystem.UnitAnim> unitAnimList = V_AnimationSystem.UnitAnim.GetUnitAnimList();
            List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
            foreach (V_AnimationSystem.UnitAnim unitAnim in unitAnimList) {
                optionList.Add(new Misc_PickOption.Option(unitAnim, unitAnim.GetName()));
            }
            Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
                V_AnimationSystem.UnitAnim newVal = (V_AnimationSystem.UnitAnim)op.value;
                SetNewValueFunc(newVal);
                HideBlocker();
                ShowDialog();
            }, label, delegate () {
                HideBlocker();
            });
        };
        return paramTrans;
    }

    /// <summary>
    /// Picks an enum value. When GetEnumString is given, the shown text comes from it using the
    /// current value's integer; otherwise it is the value's ToString.
    /// </summary>
    private Transform BuildParameterBtn_Enum(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, object currentValue, Action<object> SetNewValueFunc, Type enumType, int[] validEnumTypes, System.Func<int, string> GetEnumString) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        // Converts the current value to the enum type and unboxes it as int, so GetEnumString
        // receives its integer.
        int currentValueInt = (int)Convert.ChangeType(currentValue, enumType);
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = GetEnumString == null ? currentValue.ToString() : GetEnumString(currentValueInt);
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
            // Without validEnumTypes every value is listed, and labels are looked up by position
            // in GetValues order, counting from 0.
            if (validEnumTypes == null) {
                int enumIndex = 0;
                foreach (Enum s in Enum.GetValues(enumType)) {
                    optionList.Add(new Misc_PickOption.Option(s, GetEnumString == null ? s.ToString() : GetEnumString(enumIndex)));
                    enumIndex++;
                }
            } else {
                // With validEnumTypes, each value is converted to its underlying integer and
                // listed only if that integer is in the array, and the label is looked up by that
                // integer. Example: {0, 2} lists just the values whose integers are 0 and 2.
                foreach (Enum s in Enum.GetValues(enumType)) {
                    int sInt = (int)Convert.ChangeType(s, s.GetTypeCode());
                    int index = Array.IndexOf(validEnumTypes, sInt);
                    if (index != -1) {
                        optionList.Add(new Misc_PickOption.Option(s, GetEnumString == null ? s.ToString() : GetEnumString(sInt)));
                    }
                }
            }
            Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
                // The chosen option's value is the boxed enum itself.
                SetNewValueFunc(op.value);
                HideBlocker();
                ShowDialog();
            }, label, delegate () {
                HideBlocker();
            });
        };
        return paramTrans;
    }

    /// <summary>
    /// Picks from the fixed option list carried by the parameter; the shown text is
    /// currentValue.ToString().
    /// </summary>
    private Transform BuildParameterBtn_PickOption(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, object currentValue, Action<object> SetNewValueFunc, List<Misc_PickOption.Option> optionList) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = currentValue.ToString();
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
                SetNewValueFunc(op.value);
                HideBlocker();
                ShowDialog();
            }, label, delegate () {
                HideBlocker();
            });
        };
        return paramTrans;
    }

    /// <summary>
    /// Offers only the unit's extra variables, with no NULL option; the stored value is the
    /// VariableObject itself.
    /// </summary>
    private Transform BuildParameterBtn_VariableObject(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, object currentValue, Action<object> SetNewValueFunc) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = (currentValue == null ? "NULL" : currentValue.ToString());
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();


            List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
            VariableObjectContainer extraUnitVariableContainer = unitInfo.GetExtraUnitVariableContainer();
            foreach (VariableObject variableObject in extraUnitVariableContainer.variableList) {
                VariableObject _variableObject = variableObject;
                optionList.Add(new Misc_PickOption.Option(_variableObject, _variableObject.name));
            }
            Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
                SetNewValueFunc(op.value);
                HideBlocker();
                ShowDialog();
            }, label, delegate () {
                HideBlocker();
            });
        };
        return paramTrans;
    }

    /// <summary>
    /// Stores a variable by name through the picker that VarVal controls also use, but here without
    /// a NULL option.
    /// </summary>
    private Transform BuildParameterBtn_VariableName(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, object currentValue, Action<object> SetNewValueFunc, VariableObject.Type[] variableObjectTypeArr) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = (currentValue == null ? "NULL" : currentValue.ToString());
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ClickFunc_VariableName(label, SetNewValueFunc, variableObjectTypeArr, false);
        };
        return paramTrans;
    }

    /// <summary>
    /// Lists the variables from the unit's total list whose type is in variableObjectTypeArr, with
    /// NULL first when includeNull is set. The setter receives the variable's name string, or null
    /// for NULL, not the object.
    /// </summary>
    private void ClickFunc_VariableName(string label, Action<object> SetNewValueFunc, VariableObject.Type[] variableObjectTypeArr, bool includeNull) {
        ShowBlocker();
        List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
        if (includeNull) {
            optionList.Add(new Misc_PickOption.Option(null, "NULL"));
        }
        List<VariableObject> totalVariableList = unitInfo.GetTotalVariableList();
        foreach (VariableObject varObject in totalVariableList) {
            if (Array.IndexOf(variableObjectTypeArr, varObject.type) == -1) {
                continue;
            }
            VariableObject _varObject = varObject;
            optionList.Add(new Misc_PickOption.Option(_varObject, _varObject.name));
        }
        Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
            if (op.value == null) {
                SetNewValueFunc(null);
            } else {
                VariableObject varObject = (VariableObject)op.value;
                SetNewValueFunc(varObject.name);
            }
            HideBlocker();
            ShowDialog();
        }, label, delegate () {
            HideBlocker();
        });
    }

    /// <summary>
    /// Offers NULL plus the unit's code blocks, leaving out ignoreCodeBlock. That is the block
    /// being edited in the code block dialog; the other dialogs pass null.
    /// </summary>
    private Transform BuildParameterBtn_CodeBlock(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, object currentValue, Action<object> SetNewValueFunc, UnitActionCodeBlock ignoreCodeBlock) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = (currentValue == null ? "NULL" : currentValue.ToString());
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
            optionList.Add(new Misc_PickOption.Option(null, "NULL"));
            foreach (UnitActionCodeBlock codeBlock in unitInfo.codeBlockList) {
                // Prevent self-referencing and creating a loop
                if (codeBlock == ignoreCodeBlock) {
                    continue;
                }
                UnitActionCodeBlock _codeBlock = codeBlock;
                optionList.Add(new Misc_PickOption.Option(_codeBlock, _codeBlock.nameReadable));
            }
            Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
                SetNewValueFunc(op.value);
                HideBlocker();
                ShowDialog();
            }, label, delegate () {
                HideBlocker();
            });
        };
        return paramTrans;
    }

    /// <summary>
    /// Offers the unit's conditions with no NULL option; the stored value is the condition object.
    /// </summary>
    private Transform BuildParameterBtn_Condition(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, object currentValue, Action<object> SetNewValueFunc) {
        Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition);
        paramTrans.Find("Label").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = (currentValue == null ? "NULL" : currentValue.ToString());
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
            foreach (UnitActionCondition condition in unitInfo.conditionList) {
                UnitActionCondition _condition = condition;
                optionList.Add(new Misc_PickOption.Option(_condition, _condition.ToString()));
            }
            Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
                SetNewValueFunc(op.value);
                HideBlocker();
                ShowDialog();
            }, label, delegate () {
                HideBlocker();
            });
        };
        return paramTrans;
    }

    /// <summary>
    /// Edits the list held in currentValue in place rather than through SetNewValueFunc, building
    /// one row per condition and then an add row. Example: two conditions give rows at 0 and -32
    /// and the add row at -64, three transforms in all, so the caller shifts later parameters by
    /// two rows.
    /// </summary>
    private List<Transform> BuildParameterBtn_ConditionList(Transform copyParameter, Transform parent, Vector2 anchoredPosition, bool canChange, string label, object currentValue, Action<object> SetNewValueFunc) {
        List<Transform> listOfTransforms = new List<Transform>();

        // The cast assumes the value is a List<UnitActionCondition>. That list is mutated
        // directly, so changes affect whatever holds it.
        List<UnitActionCondition> conditionList = (List<UnitActionCondition>)currentValue;
        for (int i = 0; i < conditionList.Count; i++) {
            // Per-row copy of the index for the picker callback, since the for-loop variable is
            // shared across iterations.
            int tmpI = i;
            UnitActionCondition condition = conditionList[i];
            Transform paramTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition + new Vector2(0, -32 * i));
            // Only the first row keeps the label; later rows destroy theirs so the label shows
            // once.
            if (i == 0) {
                paramTrans.Find("Label").GetComponent<Text>().text = label;
            } else {
                Destroy(paramTrans.Find("Label").gameObject);
            }
            paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = condition.ToString();
            paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
                if (!canChange) {
                    return;
                }
                ShowBlocker();
                List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
                optionList.Add(new Misc_PickOption.Option(null, "NULL"));
                // Condition groups whose list is this same instance, compared by reference, are
                // left out, so a group cannot be picked into itself.
                foreach (UnitActionCondition _condition in unitInfo.conditionList) {
                    // Ignore conditions that make a loop
                    if (_condition.type == UnitActionCondition.Type.ConditionGroup) {
                        UnitActionCondition_ConditionGroup conditionGroup = (UnitActionCondition_ConditionGroup)_condition;
                        List<UnitActionCondition> groupConditionList = (List<UnitActionCondition>)conditionGroup.params_conditionList.defaultValue;
                        if (groupConditionList == conditionList) {
                            continue;
                        }
                    }
                    UnitActionCondition this_condition = _condition;
                    optionList.Add(new Misc_PickOption.Option(this_condition, this_condition.ToString()));
                }
                Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
                    // Choosing NULL deletes this row's entry; any other choice replaces the entry
                    // at the same index.
                    if (op.value == null) {
                        conditionList.RemoveAt(tmpI);
                    } else {
                        UnitActionCondition newCondition = (UnitActionCondition)op.value;
                        conditionList[tmpI] = newCondition;
                    }
                    HideBlocker();
                    ShowDialog();
                }, label, delegate () {
                    HideBlocker();
                });
            };
            listOfTransforms.Add(paramTrans);
        }

        // The add row goes right after the last condition, at -32 * Count.
        Transform paramBtnTrans = MyUtils.CloneTransform(copyParameter, parent, "param" + label, anchoredPosition + new Vector2(0, -32 * conditionList.Count));
        // The add row carries the label only when the list is empty; otherwise the first condition
        // row already shows it.
        if (conditionList.Count != 0) {
            Destroy(paramBtnTrans.Find("Label").gameObject);
        } else {
            paramBtnTrans.Find("Label").GetComponent<Text>().text = label;
        }
        paramBtnTrans.Find("Btn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.AddCondition).ToUpper();
        paramBtnTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            if (!canChange) {
                return;
            }
            ShowBlocker();
            List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
            // Same self-group exclusion. There is no NULL option here, so the pick is appended as
            // a condition.
            foreach (UnitActionCondition condition in unitInfo.conditionList) {
                if (condition.type == UnitActionCondition.Type.ConditionGroup) {
                    UnitActionCondition_ConditionGroup conditionGroup = (UnitActionCondition_ConditionGroup)condition;
                    List<UnitActionCondition> groupConditionList = (List<UnitActionCondition>)conditionGroup.params_conditionList.defaultValue;
                    if (groupConditionList == conditionList) {
                        continue;
                    }
                }
                UnitActionCondition _condition = condition;
                optionList.Add(new Misc_PickOption.Option(_condition, _condition.ToString()));
            }

            Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option op) {
                UnitActionCondition newCondition = (UnitActionCondition)op.value;
                conditionList.Add(newCondition);
                HideBlocker();
                ShowDialog();
            }, label, delegate () {
                HideBlocker();
            });
        };
        listOfTransforms.Add(paramBtnTrans);

        return listOfTransforms;
    }

    /// <summary>
    /// Toggle rows are buttons that run onToggle; this method keeps no selected state, and the
    /// dialog shows which tab is open by drawing its parameters.
    /// </summary>
    private void BuildToggleBtn(Transform copyToggle, Transform parent, Vector2 anchoredPosition, string label, Action onToggle) {
        Transform paramTrans = MyUtils.CloneTransform(copyToggle, parent, "toggle" + label, anchoredPosition);
        paramTrans.Find("Btn").Find("Text").GetComponent<Text>().text = label;
        paramTrans.Find("Btn").GetComponent<Button_UI>().ClickFunc = delegate () {
            onToggle();
        };
    }

    private void SetBlocker(bool visible) {
        blocker.SetActive(visible);
    }

    private void ShowBlocker() {
        SetBlocker(true);
    }

    private void HideBlocker() {
        SetBlocker(false);
    }

    // Focus Save, Load

    private void SaveAsBtn() {
        // Copies the unit under a new readable name. It clones the unit, derives a folder name,
        // creates the folder, copies the current sprite sheet png into it, saves the file and a
        // backup, sets the new paths, copies extra files and registers the copy. The editor then
        // switches to the copy with a fresh baseline; the blocker hides when the saved dialog
        // closes.
        ShowBlocker();

        Misc_InputText.Show(unitInfo.nameReadable, delegate (string nameReadable) {

            UnitInfo newUnitInfo = unitInfo.Clone();
            newUnitInfo.name = UnitInfo.GenerateUnitName(nameReadable);
            newUnitInfo.nameReadable = nameReadable;
            // CreateDirectory does nothing if the folder exists. File.Copy without an overwrite
            // flag throws IOException if the target png is already there, and it also throws if
            // the source png is missing.
            System.IO.Directory.CreateDirectory(GameHandler.LOC_UNITINFO + newUnitInfo.name);
            System.IO.File.Copy(GameHandler.LOC_UNITINFO + unitInfo.name + "/" + unitInfo.name + ".png", GameHandler.LOC_UNITINFO + newUnitInfo.name + "/" + newUnitInfo.name + ".png");

            string newFileName = UnitInfo.File_Save(newUnitInfo.name, newUnitInfo);
            UnitInfo.File_Save_Backup(newUnitInfo);
            newUnitInfo.textureFilename = GameHandler.LOC_UNITINFO + newUnitInfo.name + "/" + newUnitInfo.name + ".png";
            newUnitInfo.unitInfoPath = GameHandler.LOC_UNITINFO + newUnitInfo.name + "/";
            // Extra files are copied using the path that File_Save returned for the new unit.
            newUnitInfo.CopyExtraFilesInUse(newFileName);

            UnitInfo.AddNewUnitInfo(newUnitInfo);

            SelectUnitInfo(newUnitInfo);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.Saved) + " " + newUnitInfo.nameReadable, HideBlocker);

            // The baseline is taken from the copy, so the marker starts clear for it.
            SetLastSaveString(newUnitInfo.Save());
        }, validCharactersName, 30, delegate () {
            HideBlocker();
        }, Localization.GetString(Localization.Key.SaveAs) + ": " + Localization.GetString(Localization.Key.UnitName));
    }

    private void SaveBtn() {
        SaveBtn(false);
    }

    /// <summary>
    /// Writes the backup before saving in place under the unit's name, then copies extra files for
    /// the returned path, tries the createAUnit achievement and resets the baseline.
    /// </summary>
    private void SaveBtn(bool overwrite) {
        ShowBlocker();
        Debug.Log("Saving...");

        UnitInfo.File_Save_Backup(unitInfo);
        string newFilename = UnitInfo.File_Save(unitInfo.name, unitInfo);
        unitInfo.CopyExtraFilesInUse(newFilename);

        Debug.Log("Saved " + unitInfo.name);
        Window_InfoDialog.Show(Localization.GetString(Localization.Key.Saved) + " " + unitInfo.nameReadable, HideBlocker);
        Steamworks_Stats.TryAchievement("createAUnit");

        SetLastSaveString(unitInfo.Save());

    }

    /// <summary>
    /// Confirms discarding unsaved changes before showing the load picker; No only hides the
    /// blocker.
    /// </summary>
    private void LoadBtn() {
        if (HasUnsavedChanges()) {
            // Has unsaved changes
            ShowBlocker();
            Window_QuestionDialog.Show(Localization.GetString(Localization.Key.ThereAreUnsavedChanges) + "\n" + Localization.GetString(Localization.Key.ContinueAnywayQuestion), Window_QuestionDialog.Buttons.YesNo, delegate () {
                LoadBtnAction();
            }, HideBlocker);
        } else {
            // No unsaved changes
            LoadBtnAction();
        }
    }

    /// <summary>
    /// Lists the editable units by readable name. Picking one shows the editing interface, selects
    /// the unit, then hides Save for default, default-unit or workshop units. That has to come
    /// after SetDefaultInterfaceVisibility(true), which turns Save back on.
    /// </summary>
    private void LoadBtnAction() {
        List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
        List<UnitInfo> unitInfoList = UnitInfo.GetEditableUnitInfoList();
        // The loop and callback variables shadow the field; the field only changes when
        // SelectUnitInfo runs.
        foreach (UnitInfo unitInfo in unitInfoList) {
            optionList.Add(new Misc_PickOption.Option(unitInfo, unitInfo.nameReadable));
        }
        ShowBlocker();
        Misc_PickOption.Show(optionList.ToArray(), delegate (Misc_PickOption.Option option) {
            UnitInfo unitInfo = (UnitInfo)option.value;
            HideBlocker();
            SetDefaultInterfaceVisibility(true);
            SelectUnitInfo(unitInfo);

            if (unitInfo.IsDefault() || unitInfo.IsDefaultUnit() || unitInfo.IsWorkshop()) {
                SetSaveButtonVisibility(false);
            } else {
                SetSaveButtonVisibility(true);
            }
            // The baseline comes from the loaded unit, so the marker starts clear.
            SetLastSaveString(unitInfo.Save());
        }, Localization.GetString(Localization.Key.ChooseUnitToLoad), delegate () {
            HideBlocker();
        });
    }

    /// <summary>
    /// Same confirmation flow before creating a new unit.
    /// </summary>
    private void NewBtn() {
        if (HasUnsavedChanges()) {
            // Has unsaved changes
            ShowBlocker();
            Window_QuestionDialog.Show(Localization.GetString(Localization.Key.ThereAreUnsavedChanges) + "\n" + Localization.GetString(Localization.Key.ContinueAnywayQuestion), Window_QuestionDialog.Buttons.YesNo, delegate () {
                NewBtnAction();
            }, HideBlocker);
        } else {
            // No unsaved changes
            NewBtnAction();
        }
    }

    /// <summary>
    /// Asks for a png from the textures folder, then for a unit name. The picked file is copied
    /// into the new unit's own folder as its sprite sheet, and the unit is saved, registered and
    /// opened with Save visible. Cancelling the file picker or the name input hides the blocker.
    /// </summary>
    private void NewBtnAction() {
        Action<string> OnPickFile = delegate (string fullPath) {

            Misc_InputText.Show(Localization.GetString(Localization.Key.UnitName), delegate (string nameReadable) {
                UnitInfo unitInfo = UnitInfo.Create(nameReadable);
                System.IO.Directory.CreateDirectory(GameHandler.LOC_UNITINFO + unitInfo.name);
                // File.Copy throws if this png already exists in the target folder.
                System.IO.File.Copy(fullPath, GameHandler.LOC_UNITINFO + unitInfo.name + "/" + unitInfo.name + ".png");
                UnitInfo.File_Save(unitInfo.name, unitInfo);
                unitInfo.textureFilename = GameHandler.LOC_UNITINFO + unitInfo.name + "/" + unitInfo.name + ".png";
                unitInfo.unitInfoPath = GameHandler.LOC_UNITINFO + unitInfo.name + "/";
                UnitInfo.AddNewUnitInfo(unitInfo);

                SetSaveButtonVisibility(true);
                HideBlocker();
                SetDefaultInterfaceVisibility(true);
                SelectUnitInfo(unitInfo);
                // Null baseline: the next poll compares Save's string against null, so the marker
                // turns on for a new unit whenever Save returns a string.
                SetLastSaveString(null);
            }, validCharactersName, 30, delegate () {
                HideBlocker();
            }, Localization.GetString(Localization.Key.UnitName));
        };

        ShowBlocker();
        MyUtils.PickFile(Localization.GetString(Localization.Key.ChooseSpriteSheet), GameHandler.LOC_TEXTURES, "png", delegate () {
            HideBlocker();
        }, OnPickFile);

    }

    // Focus Publish

    private void PublishBtn() {
        // Refuses default units with an info dialog; any other unit opens the publish window,
        // whose complete and cancel callbacks both hide the blocker.
        ShowBlocker();

        if (unitInfo.IsDefault() || unitInfo.IsDefaultUnit()) {
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.CannotUploadDefaultUnits), delegate () {
                HideBlocker();
            });
        } else {
            SetupPublishWindow(delegate () {
                HideBlocker();
            }, delegate () {
                HideBlocker();
            });
        }
    }

    /// <summary>
    /// Fills the publish window: text naming the unit, a grid of thumbnail choices from
    /// Workshop.GetPossibleThumbnailsInWorkshopLoc with the first one preselected, and the Publish
    /// and Cancel handlers. The choice lives in the local selectedThumbnail, which all these
    /// closures share.
    /// </summary>
    private void SetupPublishWindow(Action OnCompleteFunc, Action OnCancelFunc) {
        Transform transform2 = transform.Find("PublishWindow");
        transform2.gameObject.SetActive(true);
        transform2.Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.AreYouSureYouWantToUploadWorkshop, new string[] { unitInfo.nameReadable }) + "\n" + Localization.GetString(Localization.Key.YouCannotModifyWorkshop);

        Transform copyThumbnailButton = transform2.Find("copyThumbnail");

        string selectedThumbnail = null;
        // Starts as an empty delegate so it can be called before any thumbnail exists; each
        // thumbnail then adds a handler that clears its own Selected mark.
        Action DeselectAllFunc = delegate () {
        };
        Action FirstThumbnailFunc = null;

        List<Texture2D> possibleThumbnailList = Workshop.GetPossibleThumbnailsInWorkshopLoc();

        Transform thumbnailContainer = transform2.Find("ThumbnailContainer");
        MyUtils.DestroyChildren(thumbnailContainer);

        // x counts rows and y columns, four per row at 125 spacing. Example: the sixth thumbnail
        // (i = 5) has y = 1 and x = 1, so it sits at (125, -125).
        int x = 0;
        int y = 0;

        for (int i = 0; i < possibleThumbnailList.Count; i++) {
            Texture2D thumbnailTexture = possibleThumbnailList[i];
            Transform thumbnailBtn = MyUtils.CloneTransform(copyThumbnailButton, thumbnailContainer, "Thumbnail", new Vector2(125 * y, -125 * x));
            thumbnailBtn.Find("Thumbnail").GetComponent<RawImage>().texture = thumbnailTexture;
            // Clears every Selected mark, records this texture's name as the choice and marks this
            // button. The upload receives the name, not the texture.
            Action SelectThisFunc = delegate () {
                DeselectAllFunc();
                selectedThumbnail = thumbnailTexture.name;
                thumbnailBtn.Find("Selected").gameObject.SetActive(true);
            };
            thumbnailBtn.GetComponent<Button_UI>().ClickFunc = SelectThisFunc;
            if (FirstThumbnailFunc == null) {
                FirstThumbnailFunc = SelectThisFunc;
            }
            DeselectAllFunc += delegate () {
                thumbnailBtn.Find("Selected").gameObject.SetActive(false);
            };

            y++;
            if (y >= 4) {
                x++;
                y = 0;
            }
        }
        // Clears all marks, then selects the first thumbnail if there is one. With none,
        // selectedThumbnail stays null and Publish does nothing.
        DeselectAllFunc();
        if (FirstThumbnailFunc != null) {
            FirstThumbnailFunc();
        }

        transform2.Find("PublishBtn").GetComponent<Button_UI>().triggerMouseOutFuncOnClick = true;
        transform2.Find("PublishBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            // With no thumbnail to upload the button does nothing.
            if (selectedThumbnail == null) return;
            // The window closes before the upload starts; the loading message's callback runs
            // OnCompleteFunc, which hides the blocker.
            transform.Find("PublishWindow").gameObject.SetActive(false);
            Window_LoadingMessages.Show(Localization.GetString(Localization.Key.UploadingToWorkshop), delegate () {
                OnCompleteFunc();
            });

            // Uploads the unit's folder (LOC_UNITINFO plus the name, with no trailing slash) along
            // with the chosen thumbnail name. On success the message is used as the workshop item
            // id, which is opened, and an achievement and an analytics event are recorded. On
            // failure the message is appended to the error text.
            Workshop.Try_Upload_UnitInfo(GameHandler.LOC_UNITINFO + unitInfo.name, selectedThumbnail, unitInfo.nameReadable, delegate (string message) {
                string workshopId = message;
                Window_LoadingMessages.FinalMessage(Localization.GetString(Localization.Key.SuccessfullyUploadedToWorkshop));
                SteamManager.ShowWorkshop(workshopId);

                Steamworks_Stats.TryAchievement("uploadWorkshop");
                Analytics.CustomEvent("workshop_Upload");
            }, delegate (string message) {
                Window_LoadingMessages.FinalMessage(Localization.GetString(Localization.Key.FailedToUploadPackToWorkshop) + "\n" + message);
            });
        };
        transform2.Find("CancelBtn").GetComponent<Button_UI>().triggerMouseOutFuncOnClick = true;
        // Cancel hides the window and runs OnCancelFunc, which hides the blocker.
        transform2.Find("CancelBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            transform.Find("PublishWindow").gameObject.SetActive(false);
            OnCancelFunc();
        };
    }

}

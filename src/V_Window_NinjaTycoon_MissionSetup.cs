/*
 * Builds and drives the mission setup window, where the player picks ninjas for a mission and
 * watches the predicted outcome change as the selection changes. The static Show and Hide entry
 * points create the single window from a prefab on first use, and Setup wires the fixed difficulty
 * bars and the outcome bar once. Each Show_Instance call rebuilds the reward text and the ninja
 * rows, and starts a fresh selection list. That list is shared by the row click handlers, the
 * refresh closure and the Begin button. Subscribers are told when the window opens, when a ninja
 * is selected and when a mission starts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;
using CodeMonkey.MonoBehaviours;

public class V_Window_NinjaTycoon_MissionSetup : MonoBehaviour {

    /// <summary>
    /// Full name of this class, read through reflection so that Init can resolve the type and build
    /// the prefab path "V_Window/pf" plus this name.
    /// </summary>
    private static readonly string windowTypeName = MethodBase.GetCurrentMethod().DeclaringType.ToString();

    /// <summary>
    /// The single live window; Setup sets it and Init creates it when it is null.
    /// </summary>
    private static V_Window_NinjaTycoon_MissionSetup instance;

    /// <summary>
    /// Creates the window on first use, so callers always get an instance.
    /// </summary>
    public static V_Window_NinjaTycoon_MissionSetup GetInstance() {
        Init();
        return instance;
    }
    /// <summary>
    /// Instantiates the prefab under the UI container and runs Setup on its component through
    /// reflection, which makes the new object the instance. Nothing happens when an instance
    /// already exists.
    /// </summary>
    private static void Init() {
        if (instance == null) {
            Type currentClassType = Type.GetType(windowTypeName);
            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            currentClassType.GetMethod("Setup").Invoke(windowTransform.GetComponent(currentClassType), null);
        }
    }

    /// <summary>
    /// Each SubUnsubHandler below wraps the add and remove of one event, so outside code can
    /// subscribe and unsubscribe through a value instead of the event itself.
    /// </summary>
    public MyUtils.EventHandlerClass.SubUnsubHandler OnShowInstance_SubUnsub;
    public event EventHandler OnShowInstance;
    public MyUtils.EventHandlerClass.SubUnsubHandler OnSelectNinja_SubUnsub;
    public event EventHandler OnSelectNinja;
    public MyUtils.EventHandlerClass.SubUnsubHandler OnBeginMission_SubUnsub;
    public event EventHandler OnBeginMission;

    /// <summary>
    /// Mission shown by the latest Show_Instance call.
    /// </summary>
    private NinjaTycoon.MissionInfo missionInfo;

    /// <summary>
    /// Each skill has a pair of bars at the same spot: a base bar in the skill color and a white
    /// bar drawn over it, both sized by GetDifficultyRatio.
    /// </summary>
    private UI_Bar barStealth;
    private UI_Bar barStealthIn;
    private UI_Bar barAttack;
    private UI_Bar barAttackIn;
    private UI_Bar barSupport;
    private UI_Bar barSupportIn;
    private UI_Bar barAgility;
    private UI_Bar barAgilityIn;
    private UI_BarMultiple outcomeBar;

    private void InitSubUnsub() {
        OnShowInstance_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
            h => { OnShowInstance += h; }, h => { OnShowInstance -= h; });
        OnSelectNinja_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
            h => { OnSelectNinja += h; }, h => { OnSelectNinja -= h; });
        OnBeginMission_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
            h => { OnBeginMission += h; }, h => { OnBeginMission -= h; });
    }

    private void Awake() {
        Setup();
    }

    /// <summary>
    /// Runs once per window and leaves it hidden, so nothing is visible until Show_Instance fills
    /// it with a mission.
    /// </summary>
    public void Setup() {
        // The events must be wrapped before anything subscribes through the SubUnsub fields.
        InitSubUnsub();

        instance = this;

        // Zeroing the position and size delta makes the window sit exactly on its anchors inside
        // the UI container.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action RefreshLanguage = () => {
        };
        RefreshLanguage();
        Localization.onChangeLanguage += RefreshLanguage;

        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => { Hide_Instance(); };

        Transform difficultyBarContainer = transform.Find("difficultyBarContainer");
        // The four skill bars are 135 wide and 20 high, placed at x 0, 145, 290 and 435, which
        // leaves a 10 unit gap between them.
        barStealth = new UI_Bar(difficultyBarContainer, new Vector2(0, 0), new Vector2(135, 20),
            MyUtils.GetColorFromString("3C3C3CFF"),
            NinjaTycoon.Ninja.Skill.GetColor(NinjaTycoon.Ninja.Skill.Type.Stealth), 0
        );
        barStealthIn = new UI_Bar(difficultyBarContainer, new Vector2(0, 0), new Vector2(135, 20),
            MyUtils.GetColorFromString_Alpha("FFFFFFFF"), 0
        );
        MyUtils.AddTooltip(barStealth, () => {
            return Localization.GetString(Localization.Key.SkillStealth); });
        // The white overlay ignores raycasts so that hovering still reaches the base bar
        // underneath and shows its tooltip.
        barStealthIn.SetRaycastTarget(false);

        barAttack = new UI_Bar(difficultyBarContainer, new Vector2(145, 0), new Vector2(135, 20),
           MyUtils.GetColorFromString("3C3C3CFF"),
           NinjaTycoon.Ninja.Skill.GetColor(NinjaTycoon.Ninja.Skill.Type.Attack), 0
        );
        barAttackIn = new UI_Bar(difficultyBarContainer, new Vector2(145, 0), new Vector2(135, 20),
           MyUtils.GetColorFromString_Alpha("FFFFFFFF"), 0
        );
        MyUtils.AddTooltip(barAttack, () => {
            return Localization.GetString(Localization.Key.SkillAttack); });
        barAttackIn.SetRaycastTarget(false);

        barSupport = new UI_Bar(difficultyBarContainer, new Vector2(290, 0), new Vector2(135, 20),
          MyUtils.GetColorFromString("3C3C3CFF"),
          NinjaTycoon.Ninja.Skill.GetColor(NinjaTycoon.Ninja.Skill.Type.Support), 0
        );
        barSupportIn = new UI_Bar(difficultyBarContainer, new Vector2(290, 0), new Vector2(135, 20),
           MyUtils.GetColorFromString_Alpha("FFFFFFFF"), 0
        );
        MyUtils.AddTooltip(barSupport, () => {
            return Localization.GetString(Localization.Key.SkillSupport); });
        barSupportIn.SetRaycastTarget(false);

        barAgility = new UI_Bar(difficultyBarContainer, new Vector2(435, 0), new Vector2(135, 20),
           MyUtils.GetColorFromString("3C3C3CFF"),
           NinjaTycoon.Ninja.Skill.GetColor(NinjaTycoon.Ninja.Skill.Type.Agility), 0
        );
        barAgilityIn = new UI_Bar(difficultyBarContainer, new Vector2(435, 0), new Vector2(135, 20),
           MyUtils.GetColorFromString_Alpha("FFFFFFFF"), 0
        );
        MyUtils.AddTooltip(barAgility, () => {
            return Localization.GetString(Localization.Key.SkillAgility); });
        barAgilityIn.SetRaycastTarget(false);

        // One 670 wide bar with a segment per outcome, colored from Outcome.colorArr;
        // RefreshDifficultyBars supplies the six segment sizes.
        outcomeBar = new UI_BarMultiple(transform.Find("containerOutcomeBar"), new Vector2(0, 0), new Vector2(670, 20),
          NinjaTycoon.MissionInfo.Outcome.colorArr,
          new UI_BarMultiple.Outline(3f, MyUtils.GetColorFromString("2D1C11"))
        );
        
        Hide_Instance();
    }


    private void OnChangeInput() {
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    /// <summary>
    /// Fills the window for one mission and rebuilds the ninja list from the ninjas available now.
    /// Any selection from an earlier call is dropped, because the list and every handler are
    /// created anew here.
    /// </summary>
    public void Show_Instance(NinjaTycoon.MissionInfo missionInfo) {
        gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound_Manager.Sound.UI_OpenWindow);

        this.missionInfo = missionInfo;

        transform.Find("Label").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.Mission).ToUpper();
        transform.Find("ninjas").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.Ninjas).ToUpper();

        transform.Find("type").GetComponent<UnityEngine.UI.Text>().text = missionInfo.GetTypeString();
        transform.Find("difficultyBackground/difficulty").GetComponent<UnityEngine.UI.Text>().text = missionInfo.GetDifficultyString();
        // This first shows the mission's own completion time; RefreshDifficultyBars then replaces
        // it with the time the outcome gives for the current selection.
        transform.Find("time").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.NumberDays, ""+NinjaTycoon.GetDayCount(missionInfo.completionTime));

        Transform rewardContainerTransform = transform.Find("reward");
        // Old reward text is destroyed first, so reopening the window doesn't stack copies.
        MyUtils.DestroyChildren(rewardContainerTransform);
        CodeMonkey.Utils.UI_TextComplex rewardText = NinjaTycoon.Resource.CreateTextComplex(rewardContainerTransform, Vector2.zero, 
            22, missionInfo.reward.GetComplexText(), null
        );
        rewardText.AddTextOutline(MyUtils.GetColorFromString_Alpha("29190BB3"), 2f);
        // Shifts the text left by half its width, which centers it on the container's origin.
        rewardText.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2( -rewardText.GetTotalWidth() / 2f, 0);

        Transform containerTransform = transform.Find("containerNinja/containerNinja");
        // Hidden template row; each ninja row is cloned from it, and DestroyChildren spares it by
        // name.
        Transform copyTransform = containerTransform.Find("copyNinja");
        copyTransform.gameObject.SetActive(false);

        MyUtils.DestroyChildren(containerTransform, new string[] { "copyNinja" });
        List<NinjaTycoon.Ninja> ninjaList = NinjaTycoon.Ninja.GetNinjaListAvailableForMission();
        // Selection state shared by the row clicks, the refresh closure and the Begin button.
        List<NinjaTycoon.Ninja> selectedNinjaList = new List<NinjaTycoon.Ninja>();

        UnityEngine.UI.Text outcomeSuccess = transform.Find("outcomeSuccess").GetComponent<UnityEngine.UI.Text>();
        UnityEngine.UI.Text outcomeFailure = transform.Find("outcomeFailure").GetComponent<UnityEngine.UI.Text>();

        // Recomputes every skill bar pair, the outcome bar, both outcome texts and the time from
        // the current selection. It runs once with an empty selection and again after every row
        // click.
        Action RefreshDifficultyBars = () => {
            float ratioOriginal, ratioIncremental;
            missionInfo.GetDifficultyRatio(NinjaTycoon.Ninja.Skill.Type.Stealth, selectedNinjaList, out ratioOriginal, out ratioIncremental);
            barStealth.SetSize(ratioOriginal);
            barStealthIn.SetSize(ratioIncremental);

            missionInfo.GetDifficultyRatio(NinjaTycoon.Ninja.Skill.Type.Attack, selectedNinjaList, out ratioOriginal, out ratioIncremental);
            barAttack.SetSize(ratioOriginal);
            barAttackIn.SetSize(ratioIncremental);

            missionInfo.GetDifficultyRatio(NinjaTycoon.Ninja.Skill.Type.Support, selectedNinjaList, out ratioOriginal, out ratioIncremental);
            barSupport.SetSize(ratioOriginal);
            barSupportIn.SetSize(ratioIncremental);

            missionInfo.GetDifficultyRatio(NinjaTycoon.Ninja.Skill.Type.Agility, selectedNinjaList, out ratioOriginal, out ratioIncremental);
            barAgility.SetSize(ratioOriginal);
            barAgilityIn.SetSize(ratioIncremental);

            // Outcome
            NinjaTycoon.MissionInfo.Outcome outcome = missionInfo.GetPossibleOutcome(selectedNinjaList);
            // Six segments in order: success without injury, success with injury, plain failure,
            // injured, captured and death. For example, success 0.6, successInjury 0.1, failure
            // 0.4, injured 0.1, captured 0.05 and death 0.05 give 0.5, 0.1, 0.2, 0.1, 0.05 and
            // 0.05.
            outcomeBar.SetSizes(new float[] {
                outcome.success - outcome.successInjury, outcome.successInjury,
                outcome.failure - outcome.injured - outcome.captured - outcome.death,
                outcome.injured, outcome.captured, outcome.death
            });

            string outcomeSuccessText = Localization.GetString(Localization.Key.Success) + ": " + MyUtils.GetPercentString(outcome.success, true);
            if (outcome.successInjury > 0) {
                // The injury part of the success line is wrapped in a rich text color tag, using
                // the same color as its bar segment.
                outcomeSuccessText += "; <color=#"+ MyUtils.GetStringFromColor(NinjaTycoon.MissionInfo.Outcome.successInjuryColor)+">"+ Localization.GetString(Localization.Key.Injury) + ": " + MyUtils.GetPercentString(outcome.successInjury, true) + "</color>";
            }
            outcomeSuccess.text = outcomeSuccessText;

            // The headline failure figure is the same plain failure value as the third bar
            // segment.
            string outcomeFailureText = Localization.GetString(Localization.Key.Failure) + ": " + MyUtils.GetPercentString(outcome.failure - outcome.injured - outcome.captured - outcome.death, true);
            if (outcome.injured > 0) {
                outcomeFailureText += "; " + Localization.GetString(Localization.Key.Injury) + ": " + MyUtils.GetPercentString(outcome.injured, true);
            }
            if (outcome.death > 0) {
                outcomeFailureText += "; " + Localization.GetString(Localization.Key.Death) + ": " + MyUtils.GetPercentString(outcome.death, true);
            }
            outcomeFailure.text = outcomeFailureText;

            transform.Find("time").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.NumberDays, "" + NinjaTycoon.GetDayCount(outcome.completionTime));
        };
        RefreshDifficultyBars();

        // Row 0 sits at y -4 and each later row 22 lower, so row 2 is at -48.
        float firstNinjaOffsetY = 4f;
        float ninjaOffsetY = 22f;
        for (int i = 0;i < ninjaList.Count; i++) {
            NinjaTycoon.Ninja ninja = ninjaList[i];
            Transform ninjaTransform = MyUtils.CloneTransform(copyTransform, containerTransform, "ninja", new Vector2(0, -firstNinjaOffsetY - ninjaOffsetY*i));
            ninjaTransform.gameObject.SetActive(true);

            // Per-ninja skill bars are 13 high and placed at x 110, 255, 400 and 545.
            UI_Bar barSTE = new UI_Bar(ninjaTransform, new Vector2(110, 0), new Vector2(135, 13),
               MyUtils.GetColorFromString("3C3C3CFF"),
               ninja.skillStealth.GetColor(), ninja.skillStealth.GetRatio()
            );
            UI_Bar barATK = new UI_Bar(ninjaTransform, new Vector2(255, 0), new Vector2(135, 13),
               MyUtils.GetColorFromString("3C3C3CFF"),
               ninja.skillAttack.GetColor(), ninja.skillAttack.GetRatio()
            );
            UI_Bar barSUP = new UI_Bar(ninjaTransform, new Vector2(400, 0), new Vector2(135, 13),
               MyUtils.GetColorFromString("3C3C3CFF"),
               ninja.skillSupport.GetColor(), ninja.skillSupport.GetRatio()
            );
            UI_Bar barAGI = new UI_Bar(ninjaTransform, new Vector2(545, 0), new Vector2(135, 13),
               MyUtils.GetColorFromString("3C3C3CFF"),
               ninja.skillAgility.GetColor(), ninja.skillAgility.GetRatio()
            );

            // Text
            Action RefreshTextFields = () => {
                ninjaTransform.Find("Ninja").GetComponent<UnityEngine.UI.Text>().text = "" + ninja.name;

                // Each bar shows the ninja's total level against the mission's capped maximum,
                // clamped to 1. With a cap of 8, level 6 gives 0.75 and level 10 gives 1.
                float stealthRatio = Mathf.Min(ninja.skillStealth.GetTotalLevel() * 1f / missionInfo.GetDifficultySkillMax_Capped(), 1f);
                float attackRatio = Mathf.Min(ninja.skillAttack.GetTotalLevel() * 1f / missionInfo.GetDifficultySkillMax_Capped(), 1f);
                float supportRatio = Mathf.Min(ninja.skillSupport.GetTotalLevel() * 1f / missionInfo.GetDifficultySkillMax_Capped(), 1f);
                float agilityRatio = Mathf.Min(ninja.skillAgility.GetTotalLevel() * 1f / missionInfo.GetDifficultySkillMax_Capped(), 1f);

                barSTE.SetSize(stealthRatio);
                barATK.SetSize(attackRatio);
                barSUP.SetSize(supportRatio);
                barAGI.SetSize(agilityRatio);
            };
            RefreshTextFields();

            EventHandler RefreshEventHandler = (object sender, System.EventArgs e) => {
                RefreshTextFields();
            };
            // The same handler is added to skill training and state changes, so either one redraws
            // this row.
            ninja.OnSkillTrainingIncrease += RefreshEventHandler;

            // Clicking toggles selection. A ninja is only added while the count is below
            // maxNinjas, and only adding raises OnSelectNinja, with the ninja as sender. The bars
            // are refreshed in every case, even when a full selection ignores the click.
            ninjaTransform.GetComponent<Button_UI>().ClickFunc = () => {
                if (selectedNinjaList.IndexOf(ninja) == -1) {
                    // Not in the list
                    if (selectedNinjaList.Count < missionInfo.maxNinjas) {
                        selectedNinjaList.Add(ninja);
                        ninjaTransform.Find("WhiteBehind").gameObject.SetActive(true);

                        if (OnSelectNinja != null) OnSelectNinja(ninja, System.EventArgs.Empty);
                    }
                }
                else {
                    selectedNinjaList.Remove(ninja);
                    ninjaTransform.Find("WhiteBehind").gameObject.SetActive(false);
                }

                RefreshDifficultyBars();
            };
            ninja.OnStateChange += RefreshEventHandler;

            // The first callback removes the row's handler from both ninja events, so those events
            // stop reaching this row.
            ComponentActions.AddComponent(ninjaTransform.gameObject, () => {
                ninja.OnSkillTrainingIncrease -= RefreshEventHandler;
                ninja.OnStateChange -= RefreshEventHandler;
            }, null, null, null);
        }

        // Begin Button
        transform.Find("BeginBtn/Text").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.Begin).ToUpper();
        // ClickFunc is replaced on each Show_Instance, so the button always acts on the current
        // mission and selection.
        transform.Find("BeginBtn").GetComponent<Button_UI>().ClickFunc = () => {
            if (selectedNinjaList.Count == 0) {
                Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.NoNinjaSelected), 2f);
                return;
            }

            foreach (NinjaTycoon.Ninja ninja in selectedNinjaList) {
                // If any selected ninja is no longer idle, the window is rebuilt from the ninjas
                // available now, and the selection starts empty again.
                if (ninja.IsIdle() == false) {
                    Show_Instance(missionInfo);
                    return;
                }
            }

            // The mission is started before OnBeginMission is raised, so subscribers receive the
            // created mission together with its info and the chosen ninjas.
            NinjaTycoon.Mission mission = missionInfo.BeginMission(selectedNinjaList);
            Sound_Manager.PlaySound(Sound_Manager.Sound.GoBeginMission);

            if (OnBeginMission != null) OnBeginMission(this, new OnBeginMissionEventArgs { mission = mission, missionInfo = missionInfo, ninjaList = selectedNinjaList });

            Hide_Instance();
        };

        // Clamp view
        RectTransform containerRectTransform = containerTransform.GetComponent<RectTransform>();
        RectTransform maskRectTransform = transform.Find("containerNinja").GetComponent<RectTransform>();
        int amountOfNinjas = ninjaList.Count;
        float scrollOffset = ninjaOffsetY;
        // Content height is 4 plus 22 per row; ten ninjas give 224.
        containerRectTransform.sizeDelta = new Vector2(maskRectTransform.sizeDelta.x, firstNinjaOffsetY + scrollOffset * amountOfNinjas);

        // Clamp bottom
        if (scrollOffset * amountOfNinjas - containerRectTransform.anchoredPosition.y < maskRectTransform.sizeDelta.y) {
            containerRectTransform.anchoredPosition = new Vector2(containerRectTransform.anchoredPosition.x, firstNinjaOffsetY + scrollOffset*amountOfNinjas - maskRectTransform.sizeDelta.y);
        }
        // Clamp top
        if (containerRectTransform.sizeDelta.y <= maskRectTransform.sizeDelta.y) {
            containerRectTransform.anchoredPosition = new Vector2(containerRectTransform.anchoredPosition.x, 0);
        }

        // Raised last, after the window is filled and laid out.
        if (OnShowInstance != null) OnShowInstance(this, System.EventArgs.Empty);
    }

    public void Hide_Instance() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sent with OnBeginMission, with the window itself as sender.
    /// </summary>
    public class OnBeginMissionEventArgs : EventArgs {
        public NinjaTycoon.Mission mission;
        public NinjaTycoon.MissionInfo missionInfo;
        public List<NinjaTycoon.Ninja> ninjaList;
    }



    /// <summary>
    /// Creates the window if needed, then shows it for the given mission.
    /// </summary>
    public static void Show(NinjaTycoon.MissionInfo missionInfo) {
        Init();
        instance.Show_Instance(missionInfo);
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}

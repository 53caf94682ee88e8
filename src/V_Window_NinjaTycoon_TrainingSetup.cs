/*
 * Builds and runs a single panel where the player picks one listed ninja and a skill type to train
 * at a given skill trainer. The static Show and Hide calls create the panel from its prefab on
 * first use, and Setup stores the instance, wires the close button and hides the panel.
 * Show_Instance rebuilds the ninja rows from a hidden template. It keeps the chosen ninja, the
 * skill type and the "All" flag in local variables that every click handler captures. It then
 * switches between the begin controls and the stop control according to whether the trainer is
 * idle. Trainer subscriptions made during a show are gathered into OnHideInstance, which
 * Hide_Instance runs once and then resets.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using CodeMonkey.MonoBehaviours;
using static NinjaTycoon;
using static MyUtils;

public class V_Window_NinjaTycoon_TrainingSetup : MonoBehaviour {

    /// <summary>
    /// Name of the declaring type, read by reflection; Init uses it both to resolve the Type and to
    /// build the prefab path "V_Window/pf" plus this name.
    /// </summary>
    private static readonly string windowTypeName = MethodInfo.GetCurrentMethod().DeclaringType.ToString();
    /// <summary>
    /// Assigned in Setup, so it stays null until the prefab has been instantiated and set up.
    /// </summary>
    private static V_Window_NinjaTycoon_TrainingSetup instance;

    /// <summary>
    /// Each SubUnsub field wraps the += and -= of its event, so other code can subscribe through a
    /// value; InitSubUnsub builds them.
    /// </summary>
    public EventHandlerClass.SubUnsubHandler OnShowInstance_SubUnsub;
    public event EventHandler OnShowInstance;
    public EventHandlerClass.SubUnsubHandler OnBeginTraining_SubUnsub;
    public event EventHandler OnBeginTraining;

    /// <summary>
    /// Cleanup gathered while the panel is shown; it starts as EmptyAction so Hide_Instance always
    /// has something to invoke.
    /// </summary>
    Action OnHideInstance = EmptyAction;

    public V_Window_NinjaTycoon_TrainingSetup() { }
    public static V_Window_NinjaTycoon_TrainingSetup GetInstance() { Init(); return instance; }

    /// <summary>
    /// On first use, instantiates the prefab under UICanvas.uiContainer and calls its public Setup
    /// by reflection. Awake also calls Setup, so Setup can run more than once for the same object.
    /// </summary>
    static void Init() {
        if (instance == null) {
            Type windowType = Type.GetType( windowTypeName );
            Transform windowTransform = Instantiate( Resource_Loader.Load<GameObject>( "V_Window/pf" + windowTypeName ), UICanvas.uiContainer ).transform;
            windowType.GetMethod( "Setup" ).Invoke( windowTransform.GetComponent( windowType ), null );
        }
    }

    /// <summary>
    /// Rebuilt on every Setup call, so these wrappers always refer to the current object's events.
    /// </summary>
    void InitSubUnsub() {
        OnShowInstance_SubUnsub = new EventHandlerClass.SubUnsubHandler(
            (EventHandler h) => { OnShowInstance += h; },
            (EventHandler h) => { OnShowInstance -= h; }
        );
        OnBeginTraining_SubUnsub = new EventHandlerClass.SubUnsubHandler(
            (EventHandler h) => { OnBeginTraining += h; },
            (EventHandler h) => { OnBeginTraining -= h; }
        );
    }

    void Awake() {
        Setup();
    }

    public void Setup() {
        InitSubUnsub();

        instance = this;
        // With zero position and zero sizeDelta, the rect fills its anchor area exactly inside the
        // container.
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action localizationChangeText = delegate () {
        };
        localizationChangeText();
        Localization.onChangeLanguage += localizationChangeText;

        // The close button goes through Hide_Instance so that pending trainer subscriptions are
        // released as well.
        transform.Find( "CloseBtn" ).GetComponent<Button_UI>().ClickFunc = delegate () {
            Hide_Instance();
        };

        // The panel starts hidden; this also runs and clears any pending OnHideInstance cleanup.
        Hide_Instance();
    }

    void OnChangeInput() {
        
    }

    /// <summary>
    /// These anonymous handlers close the panel when a raid starts or when any building is
    /// demolished; they are never removed.
    /// </summary>
    void Start() {
        InputHandler.onChangeInput += new DelVoid( OnChangeInput );
        OnChangeInput();

        Raid.OnRaidStart += delegate (object sender, EventArgs e) { Hide_Instance(); };
        V_ObjectInfo_NinjaTycoon_Building.OnAnyBuildingDemolished += delegate (object sender, EventArgs e) { Hide_Instance(); };
    }

    /// <summary>
    /// Hiding first runs the previous show's cleanup before this call adds new trainer
    /// subscriptions to OnHideInstance.
    /// </summary>
    public void Show_Instance(SkillTrainer skillTrainer, BuildingType buildingType) {
        Hide_Instance();

        gameObject.SetActive( true );

        Sound_Manager.PlaySound( Sound_Manager.Sound.Voice_Tap );

        switch (buildingType) {
            // The default case falls into TrainingField, so every building type except
            // SpecialTrainingField gets the plain Training title.
            default:
            case BuildingType.TrainingField:
                transform.Find( "Label" ).GetComponent<Text>().text = Localization.GetString( Localization.Key.Training ).ToUpper();
                break;
            case BuildingType.SpecialTrainingField:
                transform.Find( "Label" ).GetComponent<Text>().text = Localization.GetString( Localization.Key.SpecialTraining ).ToUpper();
                break;
        }

        // A special training field lists ninjas that can be specialized; every other building type
        // lists ninjas that can do ordinary training.
        List<Ninja> ninjaList = buildingType == BuildingType.SpecialTrainingField ? Ninja.GetNinjaListAvailableForTrainingSpecialization() : Ninja.GetNinjaListAvailableForTraining();

        // Declared here but assigned further down. Row click handlers capture the variable itself,
        // so they call the final delegate when clicked.
        Action refreshTrainingSkillTypeButtons = null;

        Transform ninjaContainer = transform.Find( "containerNinja" );
        Transform copyNinja = ninjaContainer.Find( "copyNinja" );
        // The template row stays hidden; DestroyChildren is given the template's name and removes
        // the rows left over from the previous show.
        copyNinja.gameObject.SetActive( false );
        ninjaContainer.DestroyChildren( "copyNinja" );
        // Selection state shared by the row handlers, the skill buttons and the Begin button; it
        // resets to nothing on every show.
        Ninja selectedNinja = null;
        Transform selectedNinjaTransform = null;
        for (int i = 0; i < ninjaList.Count; i++) {
            Ninja ninja = ninjaList[i];
            
            // Rows are stacked 24 units apart, so row 0 sits at y 0 and row 3 at y -72.
            Transform ninjaTransform = copyNinja.CloneTransform( ninjaContainer, "ninja", new Vector2( 0, -24 * i ), false );
            ninjaTransform.gameObject.SetActive(true);
            // Four 60x16 bars sit at x 110, 185, 255 and 335 in the row, and each bar gets its own
            // highlight sprite.
            UI_Bar barSTE = ninja.skillStealth.BuildUIBar(ninjaTransform, new Vector2(110, 0), new Vector2(60, 16));
            UI_Bar barATK = ninja.skillAttack.BuildUIBar(ninjaTransform, new Vector2(185, 0), new Vector2(60, 16));
            UI_Bar barSUP = ninja.skillSupport.BuildUIBar(ninjaTransform, new Vector2(255, 0), new Vector2(60, 16));
            UI_Bar barAGI = ninja.skillAgility.BuildUIBar(ninjaTransform, new Vector2(335, 0), new Vector2(60, 16));
            UI_Sprite specHighlightSTE = Ninja.Skill.BuildUIBarHighlight(barSTE.gameObject.transform, new Vector2(60, 16));
            UI_Sprite specHighlightATK = Ninja.Skill.BuildUIBarHighlight(barATK.gameObject.transform, new Vector2(60, 16));
            UI_Sprite specHighlightSUP = Ninja.Skill.BuildUIBarHighlight(barSUP.gameObject.transform, new Vector2(60, 16));
            UI_Sprite specHighlightAGI = Ninja.Skill.BuildUIBarHighlight(barAGI.gameObject.transform, new Vector2(60, 16));

            // Refreshes the row from the ninja. The Unity null check returns early once the row
            // object has been destroyed, because the ninja's events can still fire.
            Action refreshTextFields = new Action(
                delegate () {
                    
                    if (ninjaTransform == null) {
                        return;
                    }
                    ninjaTransform.Find("Ninja").GetComponent<Text>().text = "" + ninja.name;
                    barSTE.SetSize(ninja.skillStealth.GetRatio());
                    barATK.SetSize(ninja.skillAttack.GetRatio());
                    barSUP.SetSize(ninja.skillSupport.GetRatio());
                    barAGI.SetSize(ninja.skillAgility.GetRatio());
                    ninjaTransform.Find("State").GetComponent<Text>().text = "" + ninja.GetStateString();

                    // A highlight shows only when the specialization ratio reaches 1; for example,
                    // 0.99 leaves it hidden and 1.0 shows it.
                    specHighlightSTE.gameObject.SetActive(ninja.skillStealth.GetRatioSpecialization() >= 1f);
                    specHighlightATK.gameObject.SetActive(ninja.skillAttack.GetRatioSpecialization() >= 1f);
                    specHighlightSUP.gameObject.SetActive(ninja.skillSupport.GetRatioSpecialization() >= 1f);
                    specHighlightAGI.gameObject.SetActive(ninja.skillAgility.GetRatioSpecialization() >= 1f);
                }
            );

            refreshTextFields();

            // One handler instance is used for both ninja events, so the same reference can later
            // be removed from each.
            EventHandler refreshEventHandler = delegate (object sender, EventArgs e) {
                refreshTextFields();
            };

            ninja.OnSkillTrainingIncrease += refreshEventHandler;
            
            // Clears the highlight of the previously chosen row, records this ninja and its row,
            // highlights it, and rebuilds the skill buttons for this ninja.
            ninjaTransform.GetComponent<Button_UI>().ClickFunc = delegate () {
                if (selectedNinjaTransform != null) {
                    selectedNinjaTransform.Find( "WhiteBehind" ).gameObject.SetActive( false );
                }
                selectedNinja = ninja;
                selectedNinjaTransform = ninjaTransform;
                selectedNinjaTransform.Find( "WhiteBehind" ).gameObject.SetActive(true);
                refreshTrainingSkillTypeButtons();
            };

            ninja.OnStateChange += refreshEventHandler;

            // Registers, on the row's object through ComponentActions, the removal of both ninja
            // handlers added above.
            ComponentActions.AddComponent(ninjaTransform.gameObject, delegate () {
                ninja.OnSkillTrainingIncrease -= refreshEventHandler;
                ninja.OnStateChange -= refreshEventHandler;
            } );
        }

        // The chosen skill type and the "All" flag. Choosing a single type clears the flag, and
        // the All button sets it without changing trainingSkillType.
        Ninja.Skill.Type trainingSkillType = Ninja.Skill.Type.Stealth;
        bool trainingSkillTypeAll = false;

        Action hideAllSkillButtons = delegate () {
            transform.Find( "Stealth" ).gameObject.SetActive( false );
            transform.Find( "Attack" ).gameObject.SetActive( false );
            transform.Find( "Support" ).gameObject.SetActive( false );
            transform.Find( "Agility" ).gameObject.SetActive( false );
            transform.Find( "All" ).gameObject.SetActive(false);
        };
        hideAllSkillButtons();

        Action deselectAllSkillButtons = delegate () {
            transform.Find( "Stealth" ).Find( "WhiteBehind" ).gameObject.SetActive( false );
            transform.Find( "Attack" ).Find( "WhiteBehind" ).gameObject.SetActive( false );
            transform.Find( "Support" ).Find( "WhiteBehind" ).gameObject.SetActive( false );
            transform.Find( "Agility" ).Find( "WhiteBehind" ).gameObject.SetActive( false );
            transform.Find("All").Find("WhiteBehind").gameObject.SetActive(false);
        };
        deselectAllSkillButtons();

        // The button is found by the enum value's name, so the child objects must be named exactly
        // like the Ninja.Skill.Type values.
        Action<Ninja.Skill.Type> selectTrainingSkillType = delegate (Ninja.Skill.Type skillType) {
            deselectAllSkillButtons();
            trainingSkillTypeAll = false;
            trainingSkillType = skillType;
            transform.Find("" + skillType).Find("WhiteBehind").gameObject.SetActive(true);
        };
        selectTrainingSkillType( Ninja.Skill.Type.Stealth );

        // Hides and clears every skill button. When a ninja is chosen, it shows only the types
        // valid for that ninja with this trainer's type.
        refreshTrainingSkillTypeButtons = delegate () {
            hideAllSkillButtons();
            deselectAllSkillButtons();
            if (selectedNinja != null) {
                List<Ninja.Skill.Type> trainingSkillTypeList = selectedNinja.GetValidTrainingSkillTypeList( skillTrainer.type );

                foreach (Ninja.Skill.Type skillType in trainingSkillTypeList) {
                    transform.Find( "" + skillType ).gameObject.SetActive( true );
                }
                // It then picks one of them at random; the int overload of Random.Range excludes
                // its upper bound, so a list of 3 yields index 0, 1 or 2. The All button is added
                // only at a plain TrainingField when more than one type is valid.
                selectTrainingSkillType( trainingSkillTypeList[UnityEngine.Random.Range( 0, trainingSkillTypeList.Count )] );

                //All
                if (trainingSkillTypeList.Count > 1 && buildingType == BuildingType.TrainingField) {
                    transform.Find("All").gameObject.SetActive(true);
                }
            }
        };
        // No ninja is chosen yet, so this only hides and deselects every skill button; the idle
        // check below can show the four single-type buttons again.
        refreshTrainingSkillTypeButtons();

        transform.Find( "Stealth" ).Find( "SkillColor" ).GetComponent<Image>().color = Ninja.Skill.GetColor( Ninja.Skill.Type.Stealth );
        transform.Find( "Attack" ).Find( "SkillColor" ).GetComponent<Image>().color = Ninja.Skill.GetColor( Ninja.Skill.Type.Attack );
        transform.Find( "Support" ).Find( "SkillColor" ).GetComponent<Image>().color = Ninja.Skill.GetColor( Ninja.Skill.Type.Support );
        transform.Find( "Agility" ).Find( "SkillColor" ).GetComponent<Image>().color = Ninja.Skill.GetColor( Ninja.Skill.Type.Agility );

        transform.Find( "Stealth" ).Find( "Text" ).GetComponent<Text>().text = Ninja.Skill.GetLocalizationString( Ninja.Skill.Type.Stealth ).ToUpper();
        transform.Find( "Attack" ).Find( "Text" ).GetComponent<Text>().text = Ninja.Skill.GetLocalizationString( Ninja.Skill.Type.Attack ).ToUpper();
        transform.Find( "Support" ).Find( "Text" ).GetComponent<Text>().text = Ninja.Skill.GetLocalizationString( Ninja.Skill.Type.Support ).ToUpper();
        transform.Find( "Agility" ).Find( "Text" ).GetComponent<Text>().text = Ninja.Skill.GetLocalizationString( Ninja.Skill.Type.Agility ).ToUpper();
        transform.Find("All").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.All).ToUpper();

        transform.Find( "Stealth" ).GetComponent<Button_UI>().ClickFunc = delegate () {
            selectTrainingSkillType( Ninja.Skill.Type.Stealth );
        };
        transform.Find( "Attack" ).GetComponent<Button_UI>().ClickFunc = delegate () {
            selectTrainingSkillType( Ninja.Skill.Type.Attack );
        };
        transform.Find( "Support" ).GetComponent<Button_UI>().ClickFunc = delegate () {
            selectTrainingSkillType( Ninja.Skill.Type.Support );
        };
        transform.Find( "Agility" ).GetComponent<Button_UI>().ClickFunc = delegate () {
            selectTrainingSkillType( Ninja.Skill.Type.Agility );
        };
        transform.Find( "All" ).GetComponent<Button_UI>().ClickFunc = delegate () {
            deselectAllSkillButtons();
            trainingSkillTypeAll = true;
            transform.Find( "All" ).Find( "WhiteBehind" ).gameObject.SetActive( true );
        };

        
        // Rewrites the trainer state label on each trainer state change; the subscription is
        // passed into OnHideInstance by reference. It is not run now, so the label changes only at
        // the next state change.
        EventHandlerClass.Create( skillTrainer.OnStateChange_SubUnsub, delegate () {
            transform.Find( "State" ).GetComponent<Text>().text = skillTrainer.GetStateString();
        }, ref OnHideInstance );




        transform.Find( "BeginBtn" ).Find( "Text" ).GetComponent<Text>().text = Localization.GetString( Localization.Key.Begin ).ToUpper();
        transform.Find( "BeginBtn" ).GetComponent<Button_UI>().ClickFunc = delegate () {
            // Whether no ninja is chosen, the ninja is busy, the trainer is missing or the trainer
            // is busy, the same NoNinjaSelected warning appears for 2 seconds.
            if (selectedNinja == null || !selectedNinja.IsIdle() || skillTrainer == null || !skillTrainer.IsIdle()) {
                Tooltip_UI_Warning.ShowWarning( Localization.GetString( Localization.Key.NoNinjaSelected ), 2f );
                return;
            }
            // At a special field, retraining an already specialized ninja asks for confirmation.
            // Yes trains the chosen type and hides the panel, No does nothing, and OnBeginTraining
            // is not raised on this path.
            if (buildingType == BuildingType.SpecialTrainingField && selectedNinja.IsSpecialized()) {
                Window_QuestionDialog.Show(Localization.GetString(Localization.Key.NinjaIsAlreadySpecialized) + "\n" + Localization.GetString(Localization.Key.RetrainQuestion),
                    Window_QuestionDialog.Buttons.YesNo,
                    delegate () {
                        skillTrainer.BeginTraining(selectedNinja, trainingSkillType);
                        Hide_Instance();
                    }, ()=> { } );
                return;
            }
            //All
            if (trainingSkillTypeAll) {
                // With "All" chosen, the trainer's BeginTrainingAll is used and the single chosen
                // type is ignored.
                skillTrainer.BeginTrainingAll(selectedNinja);
                OnBeginTraining?.Invoke(this, EventArgs.Empty);
            } else {
                skillTrainer.BeginTraining(selectedNinja, trainingSkillType);
                OnBeginTraining?.Invoke(this, EventArgs.Empty);
            }
            
            Hide_Instance();
        };

        // When idle, all four single-type buttons are shown whether or not they are valid, until a
        // ninja click narrows them; the All button stays as refreshTrainingSkillTypeButtons left
        // it.
        if (skillTrainer.IsIdle()) {
            transform.Find( "StopTrainingBtn" ).gameObject.SetActive( false );
            transform.Find( "BeginBtn" ).gameObject.SetActive( true );
            transform.Find( "Stealth" ).gameObject.SetActive( true);
            transform.Find( "Attack" ).gameObject.SetActive( true );
            transform.Find( "Support" ).gameObject.SetActive( true );
            transform.Find( "Agility" ).gameObject.SetActive( true );
            ninjaContainer.gameObject.SetActive( true );
        } else {
            transform.Find( "StopTrainingBtn" ).gameObject.SetActive( true );
            transform.Find( "BeginBtn" ).gameObject.SetActive( false );
            transform.Find( "Stealth" ).gameObject.SetActive( false );
            transform.Find( "Attack" ).gameObject.SetActive( false );
            transform.Find( "Support" ).gameObject.SetActive( false );
            transform.Find( "Agility" ).gameObject.SetActive( false );
            ninjaContainer.gameObject.SetActive( false );
        }
        // Shows the begin controls and the ninja list when the trainer is idle, and only the stop
        // button when it is busy.
        Action hideStopTrainingBtn = delegate () {
            bool trainerIdle = skillTrainer.IsIdle();
            transform.Find( "StopTrainingBtn" ).gameObject.SetActive( !trainerIdle );
            transform.Find( "BeginBtn" ).gameObject.SetActive( trainerIdle );
            transform.Find( "Stealth" ).gameObject.SetActive( trainerIdle );
            transform.Find( "Attack" ).gameObject.SetActive( trainerIdle );
            transform.Find( "Support" ).gameObject.SetActive( trainerIdle );
            transform.Find( "Agility" ).gameObject.SetActive( trainerIdle );
            ninjaContainer.gameObject.SetActive( trainerIdle );
        };
        hideStopTrainingBtn();
        // Runs the same visibility switch on every trainer state change, and registers it for
        // removal at the next hide.
        EventHandlerClass.Create( skillTrainer.OnStateChange_SubUnsub, hideStopTrainingBtn, ref OnHideInstance );

        transform.Find( "StopTrainingBtn" ).Find( "Text" ).GetComponent<Text>().text = Localization.GetString( Localization.Key.StopTraining ).ToUpper();
        // The panel stays open after stopping; its controls change only through the state-change
        // subscriptions above.
        transform.Find( "StopTrainingBtn" ).GetComponent<Button_UI>().ClickFunc = delegate () {
            skillTrainer.StopTraining();
        };

        // Raised only after all rows, buttons and subscriptions are in place.
        OnShowInstance?.Invoke( this, EventArgs.Empty );
    }

    /// <summary>
    /// Runs the gathered cleanup once and then resets it, so each trainer subscription is released
    /// a single time even if the panel is hidden repeatedly.
    /// </summary>
    public void Hide_Instance() {
        gameObject.SetActive( false );
        if (OnHideInstance != null) {
            OnHideInstance();
            OnHideInstance = EmptyAction;
        }
    }


    /*
     * Static functions
     * */
    public static void Show( SkillTrainer skillTrainer, BuildingType buildingType ) {
        // Init guarantees the instance exists before it is used.
        Init();
        instance.Show_Instance( skillTrainer, buildingType );
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}

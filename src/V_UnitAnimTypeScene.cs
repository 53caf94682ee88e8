/*
 * Runs the editor screen that builds a unit animation type, which assigns one animation to each
 * facing direction and can be created, loaded, saved, renamed and previewed with a chosen sprite
 * sheet. Awake localizes labels, wires the buttons, clones one row per AnimDir value from a
 * template into animDirTransformDic, and then loads the default type. Each edit replaces or
 * changes unitAnimType and then calls RefreshUnitAnimType to redraw the rows and the
 * trigger-mismatch warning, and PlayAnim to preview the result on the skeleton. The unsaved state
 * is the visibility of the "UnsavedChanges" marker, which a half-second poll turns on when the
 * Save_Linked output differs from the last saved string. Dialogs are bracketed by ShowBlocker and
 * HideBlocker, and their confirm and cancel callbacks hide the blocker again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;

public class V_UnitAnimTypeScene : MonoBehaviour{
    
    /// <summary>
    /// The type being edited. LoadFirstAnimation, LoadAnimationType and NewBtn replace it
    /// wholesale, so the lambdas read this field at call time instead of keeping their own copy.
    /// </summary>
    private V_AnimationSystem.UnitAnimType unitAnimType;
    /// <summary>
    /// Holds one UI row per direction, filled in Awake. The refresh methods index it by every
    /// AnimDir value, so it must contain all of them before any refresh runs.
    /// </summary>
    private Dictionary<V_AnimationSystem.UnitAnim.AnimDir, Transform> animDirTransformDic;
    public Transform skeletonTrans;
    public Sprite playImage, pauseImage;
    private bool isPlaying;
    private V_AnimationSystem.UnitAnim activeUnitAnim;


    /// <summary>
    /// Save_Linked text from the last save or load. It is null after NewBtn, so any poll result
    /// differs from it and the new type shows as unsaved.
    /// </summary>
    private string testUnsavedChanges;
    /// <summary>
    /// Every delegate this screen adds to the static Localization.onChangeLanguage event, kept so
    /// that OnDestroy can remove each one.
    /// </summary>
    private List<Action> languageHandlers = new List<Action>();

    private void Awake() {
        V_AnimationSystem.UnitAnim.CheckDirty();
        
        // Sets the "Text" child under a direct child of this screen, and swaps the font only when
        // the current language needs a special one.
        Action<string, string> SetText = (buttonName, text) => {
            transform.Find(buttonName).Find("Text").GetComponent<Text>().text = text;
            if (Localization.IsFontSpecial())
                transform.Find(buttonName).Find("Text").GetComponent<Text>().font = Localization.GetFont();
        };
        
        // Same as SetText, but for a button nested one level deeper under parentName.
        Action<string, string, string> SetTextOf = (parentName, buttonName, text) => {
            transform.Find(parentName).Find(buttonName).Find("Text").GetComponent<Text>().text = text;
            if (Localization.IsFontSpecial())
                transform.Find(parentName).Find(buttonName).Find("Text").GetComponent<Text>().font = Localization.GetFont();
        };
        
        // Reapplies every localized label and tooltip on the screen. It runs once now and again on
        // each language change.
        Action onChangeLanguage = () => {
            transform.Find("WarningMismatchedTriggers").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("WarningMismatchedTriggers").GetComponent<Text>().text = Localization.GetString(Localization.Key.MismatchedTriggers).ToUpper();
                                
            Tooltip_UI.AddTip(transform.Find("NewBtn"), Localization.GetString(Localization.Key.New), default);
            Tooltip_UI.AddTip(transform.Find("LoadBtn"), Localization.GetString(Localization.Key.Load), default);
            Tooltip_UI.AddTip(transform.Find("SaveBtn"), Localization.GetString(Localization.Key.Save), default);
            Tooltip_UI.AddTip(transform.Find("MenuBtn"), Localization.GetString(Localization.Key.Menu), default);
            
            SetText("BuildUnitBtn", Localization.GetString(Localization.Key.BuildUnit).ToUpper());
            SetText("BuildAnimBtn", Localization.GetString(Localization.Key.BuildAnim).ToUpper());
            SetText("TextureBtn", Localization.GetString(Localization.Key.SpriteSheet).ToUpper());
            SetText("HelpBtn", Localization.GetString(Localization.Key.Help).ToUpper());
        };
        
        onChangeLanguage();
        Localization.onChangeLanguage += onChangeLanguage;
        languageHandlers.Add(onChangeLanguage);
       
        GameState.InitConstantArrays();
        GameSettings.PrepareNewGameUseAll();
        V_TimeScaleManager.ResetEffects();
        Blood_Handler.ResetStatic();
        Cursor.visible = true;
               
        
        transform.Find("NewBtn").GetComponent<Button_UI>().ClickFunc = NewBtn;
        transform.Find("SaveBtn").GetComponent<Button_UI>().ClickFunc = SaveBtn;
        transform.Find("LoadBtn").GetComponent<Button_UI>().ClickFunc = LoadBtn;
        transform.Find("HelpBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Analytics.CustomEvent("animType_Help");
            GameHandler.OpenURL("http://steamcommunity.com/profiles/STEAM_PROFILE_ID/myworkshopfiles/?appid=STEAM_APP_ID&section=guides");
        };
        transform.Find("AnimationNameBtn").GetComponent<Button_UI>().ClickFunc = AnimationNameBtn;
        
        // When the unsaved marker is on, leaving the screen asks first: Yes loads the other scene
        // and No only hides the blocker, so the screen stays as it was.
        transform.Find("BuildUnitBtn").GetComponent<Button_UI>().ClickFunc = () => {
            if (HasUnsavedChanges()) {
                ShowBlocker();
                Window_QuestionDialog.Show(Localization.GetString(Localization.Key.ThereAreUnsavedChanges) + "\n" + Localization.GetString(Localization.Key.ContinueAnywayQuestion), Window_QuestionDialog.Buttons.YesNo, () => {
                    Loader.Load("V_UnitInfo");
                }, HideBlocker);
            }
            else
                Loader.Load("V_UnitInfo");
        };
        
        transform.Find("BuildAnimBtn").GetComponent<Button_UI>().ClickFunc = () => {
            if (HasUnsavedChanges()) {
                ShowBlocker();
                Window_QuestionDialog.Show(Localization.GetString(Localization.Key.ThereAreUnsavedChanges) + "\n" + Localization.GetString(Localization.Key.ContinueAnywayQuestion), Window_QuestionDialog.Buttons.YesNo, () => {
                    Loader.Load("V_AnimationSkeleton");
                }, HideBlocker);
            }
            else
                Loader.Load("V_AnimationSkeleton");
        };
        
        transform.Find("MenuBtn").GetComponent<Button_UI>().ClickFunc = () => {
            ShowBlocker();
            V_Window_Generic_GameMenu.Show(HideBlocker);
        };
        
        
        //Setup
        var unitAnimsContainer = transform.Find("UnitAnimsContainer");
        animDirTransformDic = new Dictionary<V_AnimationSystem.UnitAnim.AnimDir, Transform>();
        int count = 0;
        
        foreach (V_AnimationSystem.UnitAnim.AnimDir animDir in Enum.GetValues(typeof(V_AnimationSystem.UnitAnim.AnimDir))) {
            // Each row is a clone of the template "Btn" placed 32 units below the previous one, so
            // the first direction sits at the template's position and the third sits 64 units
            // below it.
            var animDirBtn = MyUtils.CloneTransform(unitAnimsContainer.Find("Btn"), "" + animDir, unitAnimsContainer.Find("Btn").GetComponent<RectTransform>().anchoredPosition + new Vector2(0,-32*count)); 
            animDirBtn.Find("AnimDir").GetComponent<Text>().text = GetAnimDirString(animDir);
            
            // This handler is removed from the static event in OnDestroy, so it does not keep a
            // reference to the button after this screen goes away.
            Action onChangeDirLanguage = () => {
                animDirBtn.Find("AnimDir").GetComponent<Text>().text = GetAnimDirString(animDir);
            };
            Localization.onChangeLanguage += onChangeDirLanguage;
            languageHandlers.Add(onChangeDirLanguage);
            
            animDirBtn.Find("UnitAnim").GetComponent<Text>().text = Localization.GetString(Localization.Key.None);
            
            // Per-iteration copy captured by the PlayBtn and BtnIn lambdas, so that each row acts
            // on its own direction.
            var tmpAnimDir = animDir;
            animDirBtn.Find("PlayBtn").GetComponent<Button_UI>().ClickFunc = () => {
                PlayAnim(tmpAnimDir);
            };

            animDirTransformDic[animDir] = animDirBtn;
            count++;
            
            animDirBtn.Find("BtnIn").GetComponent<Button_UI>().ClickFunc = () => {
                PickUnitAnim(tmpAnimDir, OnPickUnitAnim);
            };
        }
        // The template is removed after cloning, which leaves only the per-direction rows.
        Destroy(unitAnimsContainer.Find("Btn").gameObject);
        
        
        // This must run after the rows exist, because RefreshUnitAnimType and the playing markers
        // look the rows up in animDirTransformDic.
        LoadFirstAnimation();        

        //Pick texture
        transform.Find("TextureBtn").GetComponent<Button_UI>().ClickFunc = PickTexture;
    }
    
    private void Start(){
        SetLastSaveString(null);
        

        // The poll only ever turns the marker on; only SetLastSaveString turns it off. Right after
        // a save the stored string equals the current output, so the marker stays hidden until an
        // edit changes the serialized text.
        FunctionPeriodic.Create(() => {
            //Check if unsaved changes
            string testSaveString = unitAnimType.Save_Linked();
            if (testSaveString != testUnsavedChanges) {
                SetUnsavedChanges(true);
            }
        }, .5f);
    }

    private void SetLastSaveString(string str) {
        testUnsavedChanges = str;
        SetUnsavedChanges(false);
    }
    
    private void SetUnsavedChanges(bool visible) {
        transform.Find("AnimationNameBtn").Find("UnsavedChanges").gameObject.SetActive(visible);
    }

    /// <summary>
    /// The marker's visibility is the only unsaved flag, so hiding it anywhere also skips the
    /// prompt shown before leaving the scene.
    /// </summary>
    private bool HasUnsavedChanges() {
        return transform.Find("AnimationNameBtn").Find("UnsavedChanges").gameObject.activeSelf;
    }
    
    private void OnDestroy() {
        // Unsubscribes the handlers so the static event no longer calls closures over this
        // screen's destroyed transforms.
        foreach (Action handler in languageHandlers) {
            Localization.onChangeLanguage -= handler;
        }
        languageHandlers.Clear();
    }
    
    private void Update() {
        // The Start button opens the game menu only while neither the options window nor a
        // question dialog is open, so the menu cannot stack over them.
        if (!Window_Options.IsVisible() && !Window_QuestionDialog.IsVisible_Static()) {
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton)) {
                ShowBlocker();
                V_Window_Generic_GameMenu.Show(HideBlocker);
            }
        }
    }
    
    private void PlayAnim(V_AnimationSystem.UnitAnim.AnimDir animDir) {
        // A direction with no animation yields null, and the overload below ignores null, so
        // pressing that row's play button does nothing.
        PlayAnim(unitAnimType.GetUnitAnim(animDir));
    }

    private void PlayAnim(V_AnimationSystem.UnitAnim unitAnim) {
        if (unitAnim == null) {
            return;
        }
        // The playing markers are updated before the skeleton switches, using the same animation
        // reference.
        RefreshUnitAnimCurrentlyPlayingUI(unitAnim);

        V_GameHandler_Skeleton.PlayAnim(unitAnim);
    }

    private void OnPickUnitAnim(V_AnimationSystem.UnitAnim.AnimDir animDir, V_AnimationSystem.UnitAnim unitAnim) {
        // The chosen animation goes to the picked direction first. The existing comment below
        // explains the fill of the empty directions, and the refresh then shows both the fill and
        // any new trigger mismatch.
        unitAnimType.SetAnim(animDir, unitAnim);
        
        //Set anim to all null directions
        unitAnimType.SetAnimAllNull(unitAnim);

        RefreshUnitAnimType();
        PlayAnim(unitAnim);
    }

    /// <summary>
    /// The options list every known unit animation, using the animation's string form as its label.
    /// The callback receives the row's direction, and both picking and cancelling hide the blocker.
    /// </summary>
    private void PickUnitAnim(V_AnimationSystem.UnitAnim.AnimDir animDir, Action<V_AnimationSystem.UnitAnim.AnimDir, V_AnimationSystem.UnitAnim> OnPickUnitAnim) {
        ShowBlocker();
        
        List<Misc_PickOption.Option> options = new List<Misc_PickOption.Option>();
        foreach (V_AnimationSystem.UnitAnim unitAnim in V_AnimationSystem.UnitAnim.GetUnitAnimList()) {
            options.Add(new Misc_PickOption.Option(unitAnim, "" + unitAnim));
        }
        Misc_PickOption.Show(options.ToArray(), option => {
            OnPickUnitAnim(animDir, (V_AnimationSystem.UnitAnim)option.value);
            
            HideBlocker();
        }, Localization.GetString(Localization.Key.ChooseAnimationFor, GetAnimDirString(animDir)), () => {
            HideBlocker();
        });
    }


    private void PickTexture() {
        Action<string> actionPickTexture = (fullPath) => {
            // Loads the picked sprite sheet and applies it to the preview skeleton, then hides the
            // blocker opened in PickTexture.
            Texture2D texture2D = Workshop.LoadTextureFullPath(fullPath);
            V_GameHandler_Skeleton.SetTexture(texture2D);
            HideBlocker();
        };
        
        ShowBlocker();
        
        // The file picker is limited to png files in the textures location, and cancelling it
        // calls HideBlocker.
        MyUtils.PickFile(Localization.GetString(Localization.Key.ChooseSpriteSheet), GameHandler.LOC_TEXTURES, "png", HideBlocker, actionPickTexture);
    }

    private void SetBlocker(bool visible) {
        transform.Find("Blocker").gameObject.SetActive(visible);
    }
    
    private void ShowBlocker() {
        SetBlocker(true);
    }

    private void HideBlocker() {
        SetBlocker(false);
    }

    /// <summary>
    /// The blocker is shown once here and stays up through the overwrite prompt and the second
    /// call. It is hidden only when the final info dialog or the No choice closes.
    /// </summary>
    private void SaveBtn() {
        ShowBlocker();
        SaveBtn(false);
    }
    
    private void SaveBtn(bool overwrite) {
        if (!unitAnimType.CanOverwrite()) {
            //No se puede poner por el nombre
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.CannotOverwrite) + "\n" + Localization.GetString(Localization.Key.ChooseAnotherName), HideBlocker);
            return;
        }

        // Spaces become underscores for the file name, so "Run Fast" is saved as "Run_Fast.hkt".
        string animTypeName = unitAnimType.GetName().Replace(" ", "_");
        V_AnimationSystem.UnitAnimType existingunitAnimType = V_AnimationSystem.UnitAnimType.TryGetUnitAnimType(animTypeName);
        // This check blocks replacing a stored type that refuses overwrites, even when the current
        // type itself allows them.
        if (existingunitAnimType != null && !existingunitAnimType.CanOverwrite()) { //You are overwriting a file that cannot be overwritten
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.CannotOverwrite) + "\n" + Localization.GetString(Localization.Key.ChooseAnotherName), HideBlocker);
            return;
        }
        
        // The prompt's Yes calls SaveBtn again with overwrite true, which skips this check and
        // falls through to the save branch.
        if (!overwrite && FileNameExists(animTypeName)) {
            //Already exists prompt
            Debug.Log("Already Exists");
            Window_QuestionDialog.Show(Localization.GetString(Localization.Key.AnimationTypeAlreadyExistsOverwriteQuestion), Window_QuestionDialog.Buttons.YesNo, () => {
                SaveBtn(true);
                return;
            }, () => {
                HideBlocker();
                return;
            });
        }

        else {
            Debug.Log("Saving...");

            string saveString = unitAnimType.Save_Linked();
            
            // The file is written into the animation types location with the .hkt extension that
            // LoadBtn and FileNameExists look for.
            SaveSystem.Save(GameHandler.LOC_ANIMATIONTYPES, animTypeName + ".hkt", SaveSystem.FileData.FileType.AnimationType, saveString);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.Saved) + " " + animTypeName, HideBlocker);
            Debug.Log("Saved " + animTypeName);
            // The saved text becomes the new baseline, which hides the unsaved marker until the
            // serialization changes.
            SetLastSaveString(saveString);

            // Marks the animation and animation type data dirty once the file is written.
            V_AnimationSystem.UnitAnim.SetDirty();
            V_AnimationSystem.UnitAnimType.SetDirty();
        }
    }

    private void LoadFirstAnimation() {
        // The screen opens on the type named "DefaultAnimationType" and previews its Down
        // animation.
        unitAnimType = V_AnimationSystem.UnitAnimType.GetUnitAnimType("DefaultAnimationType");
        PlayAnim(unitAnimType.GetUnitAnim(V_AnimationSystem.UnitAnim.AnimDir.Down));
        
        RefreshUnitAnimType();
        
        // The baseline is taken from the current state, so the freshly loaded default does not
        // count as unsaved.
        SetLastSaveString(unitAnimType.Save_Linked());
    }

    private void LoadBtn() {
        ShowBlocker();

        List<Misc_PickOption.Option> options = new List<Misc_PickOption.Option>();
        
        DirectoryInfo d = new DirectoryInfo(GameHandler.LOC_ANIMATIONTYPES);
        FileInfo[] Files = d.GetFiles("*.hkt");
        foreach (FileInfo file in Files) {
            // The value keeps the full file name for LoadAnimationType, while the label drops the
            // last four characters, so "Walk.hkt" is shown as "Walk".
            options.Add(new Misc_PickOption.Option(file.Name, file.Name.Substring(0, file.Name.Length-4)));
        }
        
        Misc_PickOption.Show(options.ToArray(), option => {
            string file = (string)option.value;
            LoadAnimationType(file);

            HideBlocker();
        }, Localization.GetString(Localization.Key.ChooseAnimationTypeToLoad), () => {
            HideBlocker();
        });
    }

    private void LoadAnimationType(string file) {
        // The baseline is the file's text rather than a re-serialization, so if Save_Linked output
        // differs from that text, the next poll flags the type as unsaved.
        string saveString = V_AnimationSystem.UnitAnimType.LoadAnimTypeString(file);
        unitAnimType = V_AnimationSystem.UnitAnimType.Load_Linked(saveString);
        
        PlayAnim(unitAnimType.GetUnitAnim(V_AnimationSystem.UnitAnim.AnimDir.Down));
        
        RefreshUnitAnimType();

        SetLastSaveString(saveString);
    }

    private void NewBtn() {
        ShowBlocker();
        // Input is limited to the listed characters and 50 characters in length. An empty name
        // shows an error and leaves the current type unchanged.
        Misc_InputText.Show("UnitAnimType", str => {
            if (str == string.Empty) {
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.InvalidName), HideBlocker);
                return;
            }
            
            unitAnimType = V_AnimationSystem.UnitAnimType.CreateNew(str);
            unitAnimType.TryFillDirections();
            
            RefreshUnitAnimType();
            // A null baseline marks the new type as unsaved, because no poll result can equal
            // null.
            SetLastSaveString(null);

            transform.Find("AnimationNameBtn").Find("Text").GetComponent<Text>().text = unitAnimType.GetName();
            
            PlayAnim(unitAnimType.GetUnitAnim(V_AnimationSystem.UnitAnim.AnimDir.Down));

            HideBlocker();
        }, "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_", 50, HideBlocker, Localization.GetString(Localization.Key.AnimationTypeName));
    }

    /// <summary>
    /// Every direction holding the same animation as the playing one is marked, so after
    /// SetAnimAllNull several rows can show as playing. The PlayBtn on those rows stops receiving
    /// clicks.
    /// </summary>
    private void RefreshUnitAnimCurrentlyPlayingUI(V_AnimationSystem.UnitAnim playingUnitAnim) {
        foreach (V_AnimationSystem.UnitAnim.AnimDir animDir in Enum.GetValues(typeof(V_AnimationSystem.UnitAnim.AnimDir))) {
            if (unitAnimType.GetUnitAnim(animDir) == playingUnitAnim) {
                //Is playing
                animDirTransformDic[animDir].Find("PlayBtn").GetComponent<Image>().raycastTarget = false;
                animDirTransformDic[animDir].Find("Playing").gameObject.SetActive(true);
            } else {
                //Is not playing
                animDirTransformDic[animDir].Find("PlayBtn").GetComponent<Image>().raycastTarget = true;
                animDirTransformDic[animDir].Find("Playing").gameObject.SetActive(false);
            }
        }
    }

    private void RefreshUnitAnimType() {
        //Refresh UI
        transform.Find("AnimationNameBtn").Find("Text").GetComponent<Text>().text = unitAnimType.GetName();
        
        // Holds one trigger list per direction in enum order, with an empty list for a direction
        // that has no animation, so that indexes line up with the directions.
        List<List<string>> allTriggerList = new List<List<string>>();
        
        foreach (V_AnimationSystem.UnitAnim.AnimDir animDir in Enum.GetValues(typeof(V_AnimationSystem.UnitAnim.AnimDir))) {
            V_AnimationSystem.UnitAnim unitAnim = unitAnimType.GetUnitAnim(animDir);
            animDirTransformDic[animDir].Find("UnitAnim").GetComponent<Text>().text = unitAnim == null ? Localization.GetString(Localization.Key.None) : "" + unitAnim;

            string triggerText = "";
            if (unitAnim != null) {
                List<string> triggerList = unitAnim.GetTriggerList();

                foreach (string trigger in triggerList) {
                    // Each trigger is followed by "; ", so the triggers Hit and Step display as
                    // "Hit; Step; ".
                    triggerText += trigger + "; ";
                }

                allTriggerList.Add(triggerList);
            }
            else {
                allTriggerList.Add(new List<string>() {});
            }
            
            animDirTransformDic[animDir].Find("Trigger").GetComponent<Text>().text = triggerText;
        }
        
        //Check if mismatched triggers
        List<string> firstTriggerList = allTriggerList[0];
        bool isMatching = true;

        // The comparison is order-sensitive: [Hit, Step] against [Step, Hit] counts as mismatched,
        // and so does an empty direction against one that has triggers.
        for (int i=1; i<allTriggerList.Count; i++) {
            if (firstTriggerList.Count != allTriggerList[i].Count) {
                //Different amount of triggers
                isMatching = false;
                break;
            }

            // The counts are equal at this point, so indexing firstTriggerList by j stays in
            // range.
            for (int j=0; j<allTriggerList[i].Count; j++) {
                if (firstTriggerList[j] != allTriggerList[i][j]) {
                    //Different names on trigger
                    isMatching = false;
                    break;
                }
            }
            
            if (!isMatching) {
                break;
            }
        }
        
        transform.Find("WarningMismatchedTriggers").gameObject.SetActive(!isMatching);
    }
    
    
    /// <summary>
    /// Compares exact file names with ordinal string equality, so "walk" does not match "Walk.hkt".
    /// </summary>
    private static bool FileNameExists(string fileName) {
        DirectoryInfo d = new DirectoryInfo(GameHandler.LOC_ANIMATIONTYPES);
        FileInfo[] Files = d.GetFiles("*.hkt");
        fileName += ".hkt";
        for (int i = 0; i < Files.Length; i++) {
            if (Files[i].Name == fileName) {
                return true;
            }
        }
        return false;
    }

    private void AnimationNameBtn() {
        ShowBlocker();
        // Uses the same character set and length limit as NewBtn but accepts the result without an
        // empty check. The name becomes the file name only at save time.
        Misc_InputText.Show(unitAnimType.GetName(), str => {
            unitAnimType.SetName(str);
            
            //Refresh UI
            transform.Find("AnimationNameBtn").Find("Text").GetComponent<Text>().text = unitAnimType.GetName();
            
            HideBlocker();
        }, "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_", 50, HideBlocker, Localization.GetString(Localization.Key.AnimationTypeName));
    }

    public static string GetAnimDirString(V_AnimationSystem.UnitAnim.AnimDir animDir) {
        switch (animDir) {
            // The default branch covers Down and any value not listed below.
            default:
                return Localization.GetString(Localization.Key.Down);
            case V_AnimationSystem.UnitAnim.AnimDir.Up: return Localization.GetString(Localization.Key.Up);
            case V_AnimationSystem.UnitAnim.AnimDir.Left: return Localization.GetString(Localization.Key.Left);
            case V_AnimationSystem.UnitAnim.AnimDir.Right: return Localization.GetString(Localization.Key.Right);
            case V_AnimationSystem.UnitAnim.AnimDir.DownLeft: return Localization.GetString(Localization.Key.DownLeft);
            case V_AnimationSystem.UnitAnim.AnimDir.DownRight: return Localization.GetString(Localization.Key.DownRight);
            case V_AnimationSystem.UnitAnim.AnimDir.UpLeft: return Localization.GetString(Localization.Key.UpLeft);
            case V_AnimationSystem.UnitAnim.AnimDir.UpRight: return Localization.GetString(Localization.Key.UpRight);
        }
    }
}

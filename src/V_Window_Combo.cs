/*
 * Runs a lazily created, single combo-input overlay. Show stores the caller's validation,
 * completion and player-position callbacks, rebuilds the list of known combos with their button
 * sprites and bar costs, starts the combo slowdown effect and marks the combo active. Each
 * AddGamepadButton call appends one button icon. On the fourth input the entered sequence is
 * matched against the known combos and filtered by the validation callback, then passed to the
 * completion callback, which gets null when nothing matched. A match is also shown as an animated
 * name, and a named timer then hides the window. CancelCombo ends an active combo and removes the
 * slowdown, while Update keeps a direction arrow over the player on every frame.
 */
using CodeMonkey.Utils;
using Rewired;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using static Player;

public class V_Window_Combo : MonoBehaviour {

    /// <summary>
    /// The one shared window. Setup assigns it, and Init creates it on first use; every public
    /// static entry point calls Init first.
    /// </summary>
    private static V_Window_Combo instance;

    /// <summary>
    /// Prefab for one row of the known-combo list; SetupKnownComboList instantiates one per combo.
    /// </summary>
    public Transform pfWindow_Combo_Item;

    private Transform comboContainer;
    /// <summary>
    /// Buttons entered so far in the current combo, in input order. ComboClear empties it, and its
    /// count also sets the x position of the next icon.
    /// </summary>
    private List<GamepadButton> gamepadButtons;
    /// <summary>
    /// True from Show until either the fourth button or CancelCombo. CancelCombo does nothing while
    /// it is false.
    /// </summary>
    private bool comboActive;
    private Transform directionArrow;
    private GameObject knownCombos;
    /// <summary>
    /// Multicast delegate holding one sprite refresher per button slot of each listed combo, so an
    /// input-device change redraws every hint. It is reset to null whenever the list is rebuilt.
    /// </summary>
    private Action singleOnChangeInput;
    private BitmapFontLabel bitmapFontLabelComboName;

    /// <summary>
    /// Callbacks handed in by Show. ValidateCombo can veto a matched combo, ComboComplete receives
    /// the result, and GetPlayerPosition feeds the arrow in Update.
    /// </summary>
    private Func<V_ComboInfo, bool> ValidateCombo;
    private Action<V_ComboInfo> ComboComplete;
    private Func<Vector3> GetPlayerPosition;

    /// <summary>
    /// Combos that the entered buttons are matched against, in array order; the first match wins.
    /// </summary>
    private V_ComboInfo[] comboInfoArr;

    /// <summary>
    /// Instantiates the prefab under the UI container and runs Setup on it, which assigns instance.
    /// Later calls find instance already set and do nothing.
    /// </summary>
    private static void Init() {
        if (instance == null) {
            Transform inklingsInfoTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pfV_Window_Combo"), UICanvas.uiContainer).transform;
            V_Window_Combo inklingsInfoWindow = inklingsInfoTransform.GetComponent<V_Window_Combo>();
            inklingsInfoWindow.Setup();
        }
    }

    /// <summary>
    /// Caches child references, resets visuals and ends hidden, so the first Show starts from a
    /// known state.
    /// </summary>
    private void Setup() {
        instance = this;
        // Zeroing both offsets makes the window fill its parent rectangle exactly.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;

        // Parking every flash animation on its last frame keeps it idle until a completed combo
        // calls PlayStart.
        transform.Find("Button_1").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_2").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_3").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_4").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_LeftUp").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_LeftDown").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_RightUp").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_RightDown").GetComponent<ImageAnimator>().StopAtLastFrame();
        comboContainer = transform.Find("ComboContainer");
        directionArrow = transform.Find("DirectionArrow");
        gamepadButtons = new List<GamepadButton>();
        comboActive = false;
        knownCombos = transform.Find("KnownCombos").gameObject;
        bitmapFontLabelComboName = transform.Find("ComboName_Label").GetComponent<BitmapFontLabel>();

        bitmapFontLabelComboName.SetText("");
        bitmapFontLabelComboName.SetScale(130);

        // Subscribed once here, so input-device changes reach whatever sprite refreshers
        // singleOnChangeInput holds at the time.
        InputHandler.onChangeInput += OnChangeInput;
        Hide_Instance();
    }

    /// <summary>
    /// Runs only while the window is active, which in this class happens only through Show, where
    /// GetPlayerPosition is assigned.
    /// </summary>
    private void Update() {
        Vector3 moveInput = Vector3.zero;

        moveInput = InputHandler.GetMovementVectorNormalized();

        // Atan2 gives the direction in degrees from the positive x axis. Input (0, 1) gives 90 and
        // (-1, 0) gives 180; with no input both parts are 0, the angle is 0 and the arrow points
        // right.
        float angle = Mathf.Atan2(moveInput.y, moveInput.x) * Mathf.Rad2Deg;
        directionArrow.localEulerAngles = new Vector3(0, 0, angle);

        // Maps the player's world position into this window's space. The main camera gives screen
        // coordinates, the UI camera turns them back into world coordinates on the canvas, and
        // InverseTransformPoint makes them local to this window.
        Vector3 playerPosition = GetPlayerPosition();
        playerPosition = Camera.main.WorldToScreenPoint(playerPosition);
        playerPosition = UICanvas.uiCamera.ScreenToWorldPoint(playerPosition);
        playerPosition = transform.InverseTransformPoint(playerPosition);
        // Zeroing z keeps the arrow in the window's plane.
        playerPosition.z = 0f;
        directionArrow.localPosition = playerPosition;
    }

    /// <summary>
    /// Forwards input-device changes to the current set of sprite refreshers; Show also calls it
    /// directly.
    /// </summary>
    private void OnChangeInput() {
        if (singleOnChangeInput != null) {
            singleOnChangeInput();
        }
    }

    private void Show_Instance(V_ComboInfo[] comboInfoArr, int comboBars,
                               Func<V_ComboInfo, bool> ValidateCombo, Action<V_ComboInfo> ComboComplete,
                               Func<Vector3> GetPlayerPosition) {

        // Runs the refreshers left from the previous list before SetupKnownComboList replaces
        // them.
        OnChangeInput();
        gameObject.SetActive(true);
        knownCombos.SetActive(true);

        SetupKnownComboList(comboInfoArr, comboBars);

        this.ValidateCombo = ValidateCombo;
        this.ComboComplete = ComboComplete;
        this.GetPlayerPosition = GetPlayerPosition;


        // The four button hints are re-enabled here because a completed combo hides them.
        transform.Find("Button_1").gameObject.SetActive(true);
        transform.Find("Button_2").gameObject.SetActive(true);
        transform.Find("Button_3").gameObject.SetActive(true);
        transform.Find("Button_4").gameObject.SetActive(true);

        // Flashes that played for the last completed combo are parked again, and the previous
        // combo name is cleared.
        transform.Find("Button_1").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_2").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_3").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Button_4").Find("Flash").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_LeftUp").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_LeftDown").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_RightUp").GetComponent<ImageAnimator>().StopAtLastFrame();
        transform.Find("Flash_RightDown").GetComponent<ImageAnimator>().StopAtLastFrame();
        bitmapFontLabelComboName.SetText("");

        // Cancels any pending hide from an earlier combo or cancel, which would otherwise close
        // this newly shown window about a second later.
        FunctionTimer.StopAllTimersWithName("WindowComboHide");
        V_TimeScaleManager.AddEffect(V_TimeScaleManager.Effect.Combo_Slowdown, false);
        comboActive = true;
        directionArrow.gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound_Manager.Sound.ComboTimeSlow);
        // Removes icons left from an earlier combo, since AddGamepadButton places new icons by
        // count starting from 0.
        foreach (Transform child in comboContainer) {
            Destroy(child.gameObject);
        }
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the known-combo rows and registers sprite refreshers for their buttons. Each
    /// GetButtons result needs at least four entries, or the button loop below indexes past its
    /// end.
    /// </summary>
    private void SetupKnownComboList(V_ComboInfo[] comboInfoArr, int comboBars) {
        this.comboInfoArr = comboInfoArr;
        singleOnChangeInput = null;
        Transform knownCombosContainer = transform.Find("KnownCombos").Find("Container");
        MyUtils.DestroyChildren(knownCombosContainer);

        int comboIndex = 0;
        foreach (V_ComboInfo comboInfo in comboInfoArr) {
            Transform comboItem = Instantiate(pfWindow_Combo_Item);
            comboItem.SetParent(knownCombosContainer, false);
            // Rows stack downward 20 units apart, so the third combo (index 2) sits at y = -40.
            comboItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -20 * comboIndex);
            comboItem.name = "" + comboInfo.GetName();

            Text comboText = comboItem.Find("Text").GetComponent<Text>();
            comboText.font = Localization.GetFont();
            comboText.text = comboInfo.GetNameText();
            // Each row subscribes its own handler, so its text and font follow language changes.
            // The null check skips rows whose Text has since been destroyed.
            Localization.onChangeLanguage += delegate {
                if (comboText != null) {
                    comboText.font = Localization.GetFont();
                    comboText.text = comboInfo.GetNameText();
                }
            };

            // Marks combos the player cannot afford: with 2 bars, a combo costing 3 shows the
            // warning.
            comboItem.Find("InsufficientBars").gameObject.SetActive(comboBars < comboInfo.GetBarCost());
            string barCostStr = "";
            for (int i = 0; i < comboInfo.GetBarCost(); i++) {
                barCostStr += "I";
            }
            comboItem.Find("Cost").GetComponent<Text>().text = barCostStr;

            GamepadButton[] comboButtons = comboInfo.GetButtons();

            // Setup buttons
            for (int i = 0; i < 4; i++) {

                InputHandler.ButtonAction inputButton;
                Image buttonImage = comboItem.Find("Button_" + (i + 1)).GetComponent<Image>();

                // Maps each gamepad button to the action whose sprite is shown; any value other
                // than X, Y, A or B falls through to Attack_X.
                switch (comboButtons[i]) {
                    default:
                    case GamepadButton.X: inputButton = InputHandler.ButtonAction.Attack_X; break;
                    case GamepadButton.Y: inputButton = InputHandler.ButtonAction.Attack_Y; break;
                    case GamepadButton.A: inputButton = InputHandler.ButtonAction.Dash; break;
                    case GamepadButton.B: inputButton = InputHandler.ButtonAction.Counter; break;
                }
                // The delegate captures this slot's image and action. Calling the whole chain
                // right after adding applies this sprite at once and also reruns every refresher
                // added before it.
                singleOnChangeInput += delegate { buttonImage.sprite = InputHandler.GetSprite(inputButton); };
                singleOnChangeInput();
            }

            comboIndex++;
        }
        // The background height grows with the row count: 3 combos give 30 + 60 = 90.
        transform.Find("KnownCombos").Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(220, 30 + 20 * comboIndex);
    }


    /// <summary>
    /// Adds one entered button by drawing its icon and recording it. On the fourth entry it
    /// resolves the combo, reports the result through ComboComplete and schedules the hide.
    /// </summary>
    private void AddGamepadButton_Instance(Player.GamepadButton button) {
        GameObject comboButtonGameObject = new GameObject("ComboButton", new Type[] { typeof(RectTransform), typeof(Image) });
        comboButtonGameObject.transform.SetParent(comboContainer, false);
        comboButtonGameObject.transform.localScale = Vector3.one;
        comboButtonGameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(35, 35);

        // The count is read before the button is added, so it is the new icon's index. Icons land
        // at x = 0, 40, 80 and 120, leaving 5 units between the 35-wide icons.
        comboButtonGameObject.transform.localPosition = new Vector3(gamepadButtons.Count * 40, 0, 0);

        Image img = comboButtonGameObject.GetComponent<Image>();

        InputHandler.ButtonAction buttonAction;
        switch (button) {
            default:
            case GamepadButton.X: buttonAction = InputHandler.ButtonAction.Attack_X; break;
            case GamepadButton.Y: buttonAction = InputHandler.ButtonAction.Attack_Y; break;
            case GamepadButton.A: buttonAction = InputHandler.ButtonAction.Dash; break;
            case GamepadButton.B: buttonAction = InputHandler.ButtonAction.Counter; break;
        }
        img.sprite = InputHandler.GetSprite(buttonAction);

        Sound_Manager.PlaySound(Sound_Manager.Sound.ComboButtonPress);

        gamepadButtons.Add(button);

        // At four buttons the combo is resolved whether or not it matches; with fewer, the method
        // stops after recording the input.
        if (gamepadButtons.Count >= 4) {
            // Combo full / complete?
            knownCombos.SetActive(false);
            V_ComboInfo playerCombo;
            // playerCombo is null when no combo matched or ValidateCombo rejected the match, and
            // ComboComplete still receives that null.
            TryComboComplete(out playerCombo);
            ComboComplete(playerCombo);
            // Clearing here empties the entered-button list for the next combo before the display
            // work below.
            ComboClear();
            comboActive = false;
            directionArrow.gameObject.SetActive(false);

            // Only a valid combo gets the name display. Otherwise the entered icons stay until the
            // next Show destroys them.
            if (playerCombo != null) {
                transform.Find("Button_1").gameObject.SetActive(false);
                transform.Find("Button_2").gameObject.SetActive(false);
                transform.Find("Button_3").gameObject.SetActive(false);
                transform.Find("Button_4").gameObject.SetActive(false);
                foreach (Transform child in comboContainer) {
                    Destroy(child.gameObject);
                }

                bitmapFontLabelComboName.SetText(playerCombo.GetNameBitmap());
                bitmapFontLabelComboName.SetColor(playerCombo.GetColor());

                Transform rightmostLetterTransform = bitmapFontLabelComboName.GetRightmostLetter();
                Transform leftmostLetterTransform = bitmapFontLabelComboName.GetLeftmostLetter();

                // Each flash pair is placed from the edge letter's sprite bounds: half its width
                // right and half its height down from the letter, then 5 units outward. A letter
                // at x = 100 with width 20 puts the left flashes at 100 + 10 - 5 = 105; the pair
                // is skipped when no letter exists.
                if (leftmostLetterTransform != null) {
                    Vector3 letterFirstPosition = transform.Find("Flash_LeftUp").position;
                    letterFirstPosition.x = leftmostLetterTransform.position.x
                        + leftmostLetterTransform.GetComponent<SpriteRenderer>().bounds.size.x / 2f;
                    letterFirstPosition.y = leftmostLetterTransform.position.y
                        - leftmostLetterTransform.GetComponent<SpriteRenderer>().bounds.size.y / 2f;
                    transform.Find("Flash_LeftUp").position = letterFirstPosition + new Vector3(-5f, 0f);
                    transform.Find("Flash_LeftDown").position = letterFirstPosition + new Vector3(-5f, 0f);
                }
                if (rightmostLetterTransform != null) {
                    Vector3 letterLastPosition = transform.Find("Flash_RightUp").position;
                    letterLastPosition.x = rightmostLetterTransform.position.x
                        + rightmostLetterTransform.GetComponent<SpriteRenderer>().bounds.size.x / 2f;
                    letterLastPosition.y = rightmostLetterTransform.position.y
                        - rightmostLetterTransform.GetComponent<SpriteRenderer>().bounds.size.y / 2f;
                    transform.Find("Flash_RightUp").position = letterLastPosition + new Vector3(5f, 0f);
                    transform.Find("Flash_RightDown").position = letterLastPosition + new Vector3(5f, 0f);
                }

                transform.Find("Flash_LeftUp").GetComponent<ImageAnimator>().PlayStart();
                transform.Find("Flash_LeftDown").GetComponent<ImageAnimator>().PlayStart();
                transform.Find("Flash_RightUp").GetComponent<ImageAnimator>().PlayStart();
                transform.Find("Flash_RightDown").GetComponent<ImageAnimator>().PlayStart();

                // A squash-and-stretch: the label reaches (1, 2.2) in 0.05 s, then (1.9, 1.4) over
                // the next 0.05 s, then eases back to normal size over 0.1 s. Ignoring the time
                // scale keeps this at real-time speed.
                LeanTween.scale(bitmapFontLabelComboName.gameObject, new Vector3(1f, 2.2f), 0.05f)
                    .setEase(LeanTweenType.linear).setIgnoreTimeScale(true);
                LeanTween.scale(bitmapFontLabelComboName.gameObject, new Vector3(1.9f, 1.4f), 0.05f)
                    .setEase(LeanTweenType.linear).setDelay(.05f).setIgnoreTimeScale(true);
                LeanTween.scale(bitmapFontLabelComboName.gameObject, new Vector3(1f, 1f), 0.1f)
                    .setEase(LeanTweenType.easeOutQuint).setDelay(.1f).setIgnoreTimeScale(true);
            }


            // The timer is named so that the next Show can stop it; the window closes after one
            // second whether or not a combo matched.
            FunctionTimer.Create(() => Hide(), 1f, "WindowComboHide", false, true);
        }
    }

    /// <summary>
    /// Ends an active combo by discarding the entered buttons and removing the slowdown. It hides
    /// the window at once or after one second, using the same named timer that Show cancels; when
    /// no combo is active it does nothing.
    /// </summary>
    private void CancelCombo_Instance(bool hideInstant) {
        if (IsActive()) {
            ComboClear();
            Sound_Manager.PlaySound(Sound_Manager.Sound.ComboTimeSlowCancel);
            V_TimeScaleManager.RemoveEffect(V_TimeScaleManager.Effect.Combo_Slowdown);
            comboActive = false;
            directionArrow.gameObject.SetActive(false);
            if (hideInstant) {
                Hide_Instance();
            } else {
                FunctionTimer.Create(() => Hide(), 1f, "WindowComboHide", false, true);
            }
        }
    }

    /// <summary>
    /// The comparison is exact and order-sensitive: X, Y, A, B does not match Y, X, A, B, and
    /// sequences of different lengths never match.
    /// </summary>
    private bool IsComboCorrect(params GamepadButton[] buttons) {
        // First make sure the size is correct
        if (gamepadButtons.Count == buttons.Length) {
            // Size is correct
            for (int i = 0; i < gamepadButtons.Count; i++) {
                // Find an incorrect button
                if (gamepadButtons[i] != buttons[i]) {
                    // Incorrect button found
                    return false;
                }
            }
            // All buttons inputted correctly
            return true;
        } else {
            // Incorrect size
            return false;
        }
    }


    /// <summary>
    /// Returns the first combo in comboInfoArr whose buttons equal the entered ones, so when two
    /// combos share a sequence the earlier one wins.
    /// </summary>
    private V_ComboInfo ComboGetCompleted() {
        // Check to see if all combos has the inputted one
        foreach (V_ComboInfo comboInfo in comboInfoArr) {
            if (IsComboCorrect(comboInfo.GetButtons())) {
                // Found a completed combo
                return comboInfo;
            }
        }
        // No combo completed found
        return null; // Not found, invalid combo
    }

    private void ComboClear() {
        gamepadButtons.Clear();
    }

    /// <summary>
    /// A match that ValidateCombo rejects is turned into null; returns whether a usable combo
    /// remains.
    /// </summary>
    private bool TryComboComplete(out V_ComboInfo ret) {
        ret = ComboGetCompleted();
        if (ret != null && ValidateCombo(ret) == false) {
            ret = null;
        }
        return ret != null;
    }







    /// <summary>
    /// Each static entry point runs Init first, so calling any of them, even Hide or IsActive,
    /// creates the window if it does not exist yet.
    /// </summary>
    public static void AddGamepadButton(Player.GamepadButton button) {
        Init();
        instance.AddGamepadButton_Instance(button);
    }

    public static void CancelCombo(bool hideInstant) {
        Init();
        instance.CancelCombo_Instance(hideInstant);
    }

    public static bool IsActive() {
        Init();
        return instance.comboActive;
    }

    public static void Show(V_ComboInfo[] comboInfoArr, int comboBars,
                            Func<V_ComboInfo, bool> ValidateCombo, Action<V_ComboInfo> ComboComplete,
                            Func<Vector3> GetPlayerPosition) {
        Init();
        instance.Show_Instance(comboInfoArr, comboBars, ValidateCombo, ComboComplete, GetPlayerPosition);
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }

}

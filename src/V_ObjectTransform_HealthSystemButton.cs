/*
 * Shows the buttons from a health system's button list as a row of sprite icons under the parent
 * object, and turns the row toward the camera. The object's events drive the row: damage dims
 * icons already hit, a wrong press plays a sound and flashes one icon, and death events play
 * sounds. A changed list or a lost life rebuilds the row. Highlighting and swapping sprites for
 * keyboard or gamepad run through multicast delegates that are rebuilt with each row and hold that
 * row's renderers. DestroySelf must be called to drop every subscription, including the one on
 * InputHandler.onChangeInput.
 */
using UnityEngine;
using static Player;
using CodeMonkey.Utils;

public class V_ObjectTransform_HealthSystemButton : V_IDestroySelf
{

    private V_IObjectTransform objectTransformParent;
    private Transform transform;
    private V_IHealthSystemButton healthSystemButton;

    /// <summary>
    /// Kept so every rebuild of the row after a list change or lost life uses the same placement as
    /// the first build.
    /// </summary>
    private Vector3 offset;
    /// <summary>
    /// Each of these three delegates chains one closure per icon of the current row, and each is
    /// cleared and refilled by SetupVisualHealthButtons.
    /// </summary>
    private MyUtils.DelVoid singleOnChangeInput;
    private MyUtils.DelVoid showHighlights;
    private MyUtils.DelVoid hideHighlights;
    /// <summary>
    /// When true, the per-icon input refresh shows a generic XY sprite instead of each icon's own
    /// button sprite.
    /// </summary>
    protected bool damagedByAnyHealthButton;

    /// <summary>
    /// The container transform must exist and be parented before SetupVisualHealthButtons runs,
    /// because the icons are created as its children.
    /// </summary>
    public V_ObjectTransform_HealthSystemButton(V_IObjectTransform objectTransformParent, V_IHealthSystemButton healthSystemButton, Vector3 offset) {
        this.objectTransformParent = objectTransformParent;
        this.healthSystemButton = healthSystemButton;
        this.offset = offset;

        GameObject go = new GameObject("V_ObjectTransform_HealthSystemButton");
        transform = go.transform;
        transform.SetParent(objectTransformParent.GetTransform());
        SetupVisualHealthButtons(offset);

        go.AddComponent<RotateTowardsCamera>();

        healthSystemButton.OnDead += HealthSystemButton_OnDead;
        healthSystemButton.OnDeadByCombo += HealthSystemButton_OnDeadByCombo;
        healthSystemButton.OnDamaged += HealthSystemButton_OnDamaged;
        healthSystemButton.OnDamagedStillAlive += HealthSystemButton_OnDamagedStillAlive;
        healthSystemButton.OnHitWrongHealthButton += HealthSystemButton_OnHitWrongHealthButton;
        healthSystemButton.OnHeal += HealthSystemButton_OnHeal;
        healthSystemButton.OnShowHighlightHealthButtons += HealthSystemButton_OnShowHighlightHealthButtons;
        healthSystemButton.OnHideHighlightHealthButtons += HealthSystemButton_OnHideHighlightHealthButtons;
        healthSystemButton.OnSetHealthButtonList += HealthSystemButton_OnSetHealthButtonList;

        // Only health systems with several lives raise OnDeadSingleLife, so that subscription is
        // made only when the object implements that interface.
        if(healthSystemButton is V_IHealthSystemButtonMultiLives) {
            (healthSystemButton as V_IHealthSystemButtonMultiLives).OnDeadSingleLife += HealthSystemButtonMultiLives_OnDeadSingleLife;
        }
    }

    public void DestroySelf() {
        healthSystemButton.OnDead -= HealthSystemButton_OnDead;
        healthSystemButton.OnDeadByCombo -= HealthSystemButton_OnDeadByCombo;
        healthSystemButton.OnDamaged -= HealthSystemButton_OnDamaged;
        healthSystemButton.OnDamagedStillAlive -= HealthSystemButton_OnDamagedStillAlive;
        healthSystemButton.OnHitWrongHealthButton -= HealthSystemButton_OnHitWrongHealthButton;
        healthSystemButton.OnHeal -= HealthSystemButton_OnHeal;
        healthSystemButton.OnShowHighlightHealthButtons -= HealthSystemButton_OnShowHighlightHealthButtons;
        healthSystemButton.OnHideHighlightHealthButtons -= HealthSystemButton_OnHideHighlightHealthButtons;
        healthSystemButton.OnSetHealthButtonList -= HealthSystemButton_OnSetHealthButtonList;

        if (healthSystemButton is V_IHealthSystemButtonMultiLives) {
            (healthSystemButton as V_IHealthSystemButtonMultiLives).OnDeadSingleLife -= HealthSystemButtonMultiLives_OnDeadSingleLife;
        }
        // Removing a newly built delegate works because delegates compare equal by target and
        // method, so this detaches the instance added in SetupVisualHealthButtons.
        InputHandler.onChangeInput -= new MyUtils.DelVoid(OnChangeInput);
    }

    #region death

    private void HealthSystemButton_OnDead(object sender, V_IHealthSystemButton_Class.OnDeadEventArgs e) {
        Sound_Manager.PlaySound(Sound_Manager.Sound.Hit_SparkHit, objectTransformParent.GetPosition(), null);
    }

    /// <summary>
    /// A death by combo layers two hard hits and a spark hit at the same position, where a plain
    /// death plays only the spark.
    /// </summary>
    private void HealthSystemButton_OnDeadByCombo(object sender, V_IHealthSystemButton_Class.OnDeadByComboEventArgs e) {
        Sound_Manager.PlaySound(Sound_Manager.Sound.Hit_HardHit, objectTransformParent.GetPosition(), null);
        Sound_Manager.PlaySound(Sound_Manager.Sound.Hit_HardHit, objectTransformParent.GetPosition(), null);
        Sound_Manager.PlaySound(Sound_Manager.Sound.Hit_SparkHit, objectTransformParent.GetPosition(), null);
    }

    private void HealthSystemButton_OnDamagedStillAlive(object sender, V_IHealthSystemButton_Class.OnDamagedEventArgs e) {
        Sound_Manager.PlaySound(Sound_Manager.Sound.Hit_HardHit, objectTransformParent.GetPosition(), null);
    }


    #endregion

    /// <summary>
    /// Damage only refreshes the icons' dimming; sounds come from the separate death and
    /// still-alive handlers.
    /// </summary>
    private void HealthSystemButton_OnDamaged(object sender, V_IHealthSystemButton_Class.OnDamagedEventArgs e) {
        UpdateVisualHealthButtons();
    }

    private void HealthSystemButton_OnHitWrongHealthButton(object sender, V_IHealthSystemButton_Class.OnHitWrongHealthButtonEventArgs e) {
        Sound_Manager.PlaySound(Sound_Manager.Sound.Hit_WrongButton, objectTransformParent.GetPosition(), null);
        FlashWrongHealthButton();
    }

    private void HealthSystemButton_OnHeal(object sender, V_IHealthSystemButton_Class.OnHealEventArgs e) {
    }

    private void HealthSystemButton_OnShowHighlightHealthButtons(object sender, System.EventArgs e) {
        ShowHighlightHealthButtons();
    }

    private void HealthSystemButton_OnHideHighlightHealthButtons(object sender, System.EventArgs e) {
        HideHighlightHealthButtons();
    }

    /// <summary>
    /// Both a new button list and a lost life rebuild the whole row from the current list, using
    /// the offset stored at construction.
    /// </summary>
    private void HealthSystemButton_OnSetHealthButtonList(object sender, V_IHealthSystemButton_Class.OnSetHealthButtonListEventArgs e) {
        SetupVisualHealthButtons(offset);
    }

    private void HealthSystemButtonMultiLives_OnDeadSingleLife(object sender, V_IHealthSystemButtonMultiLives_Class.OnDeadSingleLifeEventArgs e) {
        SetupVisualHealthButtons(offset);
    }

    protected void SetupVisualHealthButtons(Vector3 offset) {
        int count = 0;
        // The loop runs backward because detaching a child shifts the indices of those after it.
        // Detaching first matters because Destroy takes effect only at the end of the frame, so
        // without it the old icons would still be counted by childCount.
        for (int i = transform.childCount - 1; i >= 0; i--) {
            Transform oldChild = transform.GetChild(i);
            oldChild.SetParent(null);
            GameObject.Destroy(oldChild.gameObject);
        }
        // Dropping the old closures keeps the delegates from acting on icons of a row that is
        // being destroyed.
        singleOnChangeInput = null;
        showHighlights = null;
        hideHighlights = null;
        foreach (GamepadButton gamepadButton in healthSystemButton.GetHealthButtonList()) {
            InputHandler.ButtonAction inputButton;
            // Any value other than X, Y, A or B falls through to the X case and is shown as
            // Attack_X.
            switch (gamepadButton) {
                default:
                case GamepadButton.X: inputButton = InputHandler.ButtonAction.Attack_X; break;
                case GamepadButton.Y: inputButton = InputHandler.ButtonAction.Attack_Y; break;
                case GamepadButton.A: inputButton = InputHandler.ButtonAction.Dash; break;
                case GamepadButton.B: inputButton = InputHandler.ButtonAction.Counter; break;
            }

            GameObject goHealthButton = new GameObject("HealthButton", typeof(SpriteRenderer));
            goHealthButton.transform.parent = transform;
            goHealthButton.transform.localScale = new Vector3(1, 1) * 4f;
            // Icons sit 5 local units apart; with three buttons they are at x = 0, 5 and 10 before
            // the row is centered below.
            goHealthButton.transform.localPosition = new Vector3(count * 5, 0, 0);

            SpriteRenderer spriteRenderer = goHealthButton.GetComponent<SpriteRenderer>();

            // Setup Highlight
            GameObject goHighlight = new GameObject("Highlight", typeof(SpriteRenderer));
            goHighlight.transform.parent = goHealthButton.transform;
            goHighlight.transform.localScale = new Vector3(1, 1) * 1.3f;
            goHighlight.transform.localPosition = new Vector3(0, 0, 0);
            SpriteRenderer highlightSpriteRenderer = goHighlight.GetComponent<SpriteRenderer>();
            // The highlight shape follows the active input device. Its sorting order of 10140
            // keeps it under the icon, which uses 10150.
            highlightSpriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_Circle : SpriteHolder.instance.s_KeyboardSquare;
            highlightSpriteRenderer.sortingOrder = 10140;

            // Each pass of the loop declares new locals, so each closure refers to its own icon
            // and highlight. Showing lifts the highlight to 10240 and the icon to 10250, drawing
            // both above unhighlighted icons while the icon stays on top.
            showHighlights += delegate {
                // UpdateVisualHealthButtons destroys the highlights of icons already hit, so this
                // check skips them.
                if(goHighlight != null) {
                    goHighlight.SetActive(true);
                    highlightSpriteRenderer.sortingOrder = 10240;
                    spriteRenderer.sortingOrder = 10250;
                }
            };

            hideHighlights += delegate {
                if(goHighlight != null) {
                    goHighlight.SetActive(false);
                }
            };

            // This runs on each input-device change and on SetHealthButtonsAsAny. It picks the
            // generic XY sprite or the icon's own button sprite, then refreshes the highlight
            // shape for the new device.
            singleOnChangeInput += delegate {
                if (spriteRenderer != null) {
                    if (damagedByAnyHealthButton) {
                        spriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_GamepadButton_XY : SpriteHolder.instance.keyboardXY;
                    } else {
                        spriteRenderer.sprite = InputHandler.GetSprite(inputButton);
                    }
                }
                if(highlightSpriteRenderer != null) {
                    highlightSpriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_Circle : SpriteHolder.instance.s_KeyboardSquare;
                }
            };
            spriteRenderer.sprite = InputHandler.GetSprite(inputButton);
            spriteRenderer.sortingOrder = 10150;

            count++;
        }

        // Center buttons
        transform.localPosition = new Vector3(-((count - 1) * 5) / 2f, 0) + offset;

        // An empty button list adds no closures, so the no-op fallbacks keep Invoke and the Show
        // and Hide methods from throwing.
        if(showHighlights == null) {
            showHighlights = delegate {};
        }

        if(hideHighlights == null) {
            hideHighlights = delegate { };
        }

        // A new row starts with every highlight hidden.
        hideHighlights.Invoke();

        // Removing before adding keeps rebuilds from stacking duplicate subscriptions on
        // InputHandler.onChangeInput.
        InputHandler.onChangeInput -= new MyUtils.DelVoid(OnChangeInput);
        InputHandler.onChangeInput += new MyUtils.DelVoid(OnChangeInput);

        // Reapplies a highlight that was on before the rebuild, so the new icons keep that state.
        if (b_HealthButtonsHighlighted) {
            showHighlights();
        }
    }

    private void OnChangeInput() {
        // singleOnChangeInput stays null when the button list is empty.
        if (singleOnChangeInput != null) {
            singleOnChangeInput.Invoke();
        }
    }

    /// <summary>
    /// Remembered so SetupVisualHealthButtons can restore the highlight after rebuilding the row.
    /// </summary>
    private bool b_HealthButtonsHighlighted;
    public void ShowHighlightHealthButtons() {
        b_HealthButtonsHighlighted = true;
        showHighlights();
    }

    public void HideHighlightHealthButtons() {
        b_HealthButtonsHighlighted = false;
        hideHighlights();
    }


    public void SetHealthButtonsAsAny(bool set) {
        damagedByAnyHealthButton = set;
        // Refreshes the sprites right away so the new flag shows without waiting for an
        // input-device change.
        OnChangeInput();
    }

    private void UpdateVisualHealthButtons() {
        // Hide opacity of all visual health buttons that are already damaged
        int count = 0;
        // diff is the number of icons beyond the current list length, and the first diff icons in
        // child order are treated as already hit. For example, 4 icons and a list of 1 gives diff
        // 3, so the first three are dimmed.
        int diff = transform.childCount - healthSystemButton.GetHealthButtonList().Count;
        foreach (Transform healthButtonTransform in transform) {
            if(count < diff) {
                SpriteRenderer healthButtonSpriteRenderer = healthButtonTransform.GetComponent<SpriteRenderer>();
                // An alpha of 0.2 marks the icon as hit; FlashWrongHealthButton uses a full alpha
                // to find icons not yet hit.
                healthButtonSpriteRenderer.color = new Color(1, 1, 1, .2f);

                Transform highlight = healthButtonTransform.Find("Highlight");
                if (highlight != null) {
                    GameObject.Destroy(highlight.gameObject);
                }
            }
            count++;
        }
    }

    /// <summary>
    /// Flashes the first icon whose alpha is still 1, meaning the first one
    /// UpdateVisualHealthButtons has not dimmed, by adding a red overlay that fades out.
    /// </summary>
    private void FlashWrongHealthButton() {
        // Flash current healthButton
        foreach (Transform healthButtonTransform in transform) {
            SpriteRenderer healthButtonSpriteRenderer = healthButtonTransform.GetComponent<SpriteRenderer>();
            if (healthButtonSpriteRenderer.color.a >= 1) {
                // Flash
                GameObject goShadow = new GameObject("HealthButton_Flash", typeof(SpriteRenderer));
                goShadow.transform.parent = healthButtonTransform;
                goShadow.transform.localScale = new Vector3(1, 1) * 1.5f;
                goShadow.transform.localPosition = new Vector3(0, 0, 0);
                SpriteRenderer spriteRenderer = goShadow.GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = GeneralAssets.i.s_White;
                // Sorting order 10245 puts the flash above a highlight (10240) but below a
                // highlighted icon (10250).
                spriteRenderer.sortingOrder = 10245;
                Color color = new Color(1, 0, 0, 1);
                CodeMonkey.Utils.FunctionUpdater.Create(delegate () {
                    // The overlay can disappear when a rebuild destroys its icon; returning true
                    // then stops the updater.
                    if(goShadow == null) { return true; }
                    // The alpha drops by 4 per second, so the overlay fades from 1 to 0 in about
                    // 0.25 s and is then destroyed.
                    color.a -= 4f * Time.deltaTime;
                    spriteRenderer.color = color;
                    if (color.a <= 0) {
                        GameObject.Destroy(goShadow);
                        return true;
                    }
                    return false;
                });
                // Only one icon flashes for each wrong press.
                break;
            }
        }
    }

}

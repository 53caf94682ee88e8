using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Max Combo challenge: the combo key opens the combo window over the player's minion and the
/// attack, dash and counter keys enter its four buttons. Each combo entered right adds one to the
/// juicy counter above the minion; a wrong one resets it.
/// </summary>
public class V_GameHandlerLogic_Challenge_MaxCombo : V_IGameHandlerLogic {

    private static readonly string[] COMBO_NAMES = { "Spike", "Whirlwind", "Flurry", "Shield" };

    protected Transform mapInfo;
    protected V_Object player;
    protected V_ObjectLogic_JuicyComboCounter comboCounter;

    public V_GameHandlerLogic_Challenge_MaxCombo() {
    }

    public void Setup() {
        mapInfo = V_GameHandlerLogic_Battle.SetupMap();

        player = V_Object.CreateBasicUnit(mapInfo.Find("PlayerStart").localPosition, Team.GetGood(), 30f, 100, SpriteHolder.instance.m_FriendlyMinionSpriteSheet, null, UnitInfo.Minion);
        V_ObjectLogic_Camera.SetGetCameraFollowPosition(player.GetPosition);

        comboCounter = new V_ObjectLogic_JuicyComboCounter(player.GetLogic<V_IObjectTransform>(), 10);
        player.AddActiveLogic(comboCounter);

        V_ComboInfo[] comboInfoArr = new V_ComboInfo[COMBO_NAMES.Length];
        for (int i = 0; i < COMBO_NAMES.Length; i++) {
            comboInfoArr[i] = V_ComboInfo.GetDefault(COMBO_NAMES[i], 1);
        }
        Dictionary<InputHandler.ButtonAction, Action> buttonActionDic = new Dictionary<InputHandler.ButtonAction, Action>();
        buttonActionDic[InputHandler.ButtonAction.ComboWindow] = () => {
            if (!V_Window_Combo.IsActive()) {
                V_Window_Combo.Show(comboInfoArr, 4, (V_ComboInfo combo) => true, ComboComplete, player.GetPosition);
            }
        };
        foreach (Player.GamepadButton button in new Player.GamepadButton[] { Player.GamepadButton.X, Player.GamepadButton.Y, Player.GamepadButton.A, Player.GamepadButton.B }) {
            buttonActionDic[InputHandler.GetButtonAction(button)] = () => {
                if (V_Window_Combo.IsActive()) {
                    V_Window_Combo.AddGamepadButton(button);
                }
            };
        }
        player.AddActiveLogic(new V_ObjectLogic_Input(null, null, buttonActionDic));
    }

    public virtual void Start() {
    }

    public void FirstUpdate() {
    }

    public void Update(float deltaTime) {
    }

    /// <summary>
    /// The combo window leaves its slow motion on after a finished combo, so it ends here.
    /// </summary>
    protected virtual void ComboComplete(V_ComboInfo combo) {
        V_TimeScaleManager.RemoveEffect(V_TimeScaleManager.Effect.Combo_Slowdown);
        if (combo != null) {
            comboCounter.AddCounter(1);
        } else {
            comboCounter.ResetCounter();
        }
    }
}

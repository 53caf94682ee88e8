/*
 * Wraps Rewired input behind static queries keyed by ButtonAction and tracks which device is in
 * use, so Init must run before anything else here. Init fetches two Rewired players, listens for
 * joystick connections, builds the platform key table and the fake-input table, then hooks Update
 * and LateUpdate into Dont_Destroy_Creator. Update runs queued one-shot callbacks, lets a joystick
 * claim the main player, detects device changes and caches the movement axes. LateUpdate runs its
 * own one-shot queue and ends the input suppression that a gamepad switch starts. Button queries
 * check fake-input flags before asking Rewired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using CodeMonkey.Utils;

public static class InputHandler {
    /// <summary>
    /// Each name is passed to Rewired through ToString, so it must match a Rewired action name
    /// exactly; renaming a member breaks its lookup.
    /// </summary>
    public enum ButtonAction {
        Attack_X, Attack_Y, Counter, Dash, ComboWindow,
        Menu_Down, Menu_Up, Menu_Left, Menu_Right, Menu_Select, Menu_Back, Menu_Next, Menu_Prev,
        StartButton, SelectButton, RunOvermapSim, Menu_Action_1, Menu_Action_2, Gamepad_CapsLock, Gamepad_Delete,
        ZoomIn, ZoomOut, HideUI,
        Time_Paused,
        Time_Normal,
        Time_Fast,
        Time_SuperFast,
        Rotate,
    }
    public enum InputDevice { Gamepad, Keyboard }
    public enum GamepadType { Xbox, Playstation, SteamController }
    public enum FakeInputStateAction { Press, Hold }

    private static bool isInit = false;
    public static InputDevice activeInputDevice = InputDevice.Keyboard;
    public static GamepadType activeGamepadType = GamepadType.Xbox;
    private static string[] connectedJoysticks;    

    public static void Init() {
        // A second call returns here; without the guard the event and the update hooks would be
        // subscribed twice and fire twice.
        if (isInit) return;
        isInit = true;
        // playerId is read only here, so changing it after Init does not rebind player; player 1
        // is a separate player that collects joysticks so any of them can claim player.
        player = ReInput.players.GetPlayer(playerId);
        lastActiveController = null;
        playerSelectController = ReInput.players.GetPlayer(1);
        ReInput.ControllerConnectedEvent += OnControllerConnected;

        PlatformKeys = new Dictionary<string, string>();
        // Platforms not listed in the switch keep the empty prefix, like Windows. Example: on
        // Linux "AButton" maps to "L_AButton".
        var prefix = "";
        RuntimePlatform platform = Application.platform;
        switch (platform) {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                prefix = ""; 
                break;
            case RuntimePlatform.LinuxPlayer:
                prefix = "L_";
                break;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                prefix = "M_"; 
                break;
        }
        // Key name mapping so we can use different/right names for platforms
        PlatformKeys["AButton"] = prefix + "AButton";
        PlatformKeys["BButton"] = prefix + "BButton";
        PlatformKeys["XButton"] = prefix + "XButton";
        PlatformKeys["YButton"] = prefix + "YButton";
        PlatformKeys["LeftJoystickHorizontal"] = prefix + "LeftJoystickHorizontal";
        PlatformKeys["LeftJoystickVertical"] = prefix + "LeftJoystickVertical";
        PlatformKeys["RightJoystickHorizontal"] = prefix + "RightJoystickHorizontal";
        PlatformKeys["RightJoystickVertical"] = prefix + "RightJoystickVertical";
        PlatformKeys["LBumper"] = prefix + "LBumper";
        PlatformKeys["RBumper"] = prefix + "RBumper";
        PlatformKeys["SelectButton"] = prefix + "SelectButton";
        PlatformKeys["StartButton"] = prefix + "StartButton";

        // Every ButtonAction gets a false entry, so GetButton and GetButtonDown can index the
        // table without a missing-key exception once Init has run.
        FakeInputButtonActionDic = new Dictionary<ButtonAction, bool>();
        foreach (ButtonAction buttonAction in Enum.GetValues(typeof(ButtonAction))) {
            FakeInputButtonActionDic[buttonAction] = false;
        }

        Dont_Destroy_Creator.updateFunc += Update;
        Dont_Destroy_Creator.lateUpdateFunc += LateUpdate;
    }

    public static void ClearChangeInputFuncs() {
        onChangeInput = null;
    }

    public static Sprite GetSpriteGamepad(ButtonAction buttonAction) {
        return SpriteHolder.GetSprite(activeGamepadType, buttonAction);
    }

    /// <summary>
    /// On gamepad the sprite comes from the gamepad type; on keyboard from the key bound in
    /// Options, some tinted. Gamepad_CapsLock and Gamepad_Delete have no keyboard case and get the
    /// empty-key sprite.
    /// </summary>
    public static Sprite GetSprite(ButtonAction buttonAction) {
        switch (activeInputDevice) {
            case InputDevice.Gamepad:
                return SpriteHolder.GetSprite(activeGamepadType, buttonAction);
            case InputDevice.Keyboard:
                switch (buttonAction) {
                    case ButtonAction.Attack_X:     return SpriteHolder.GetSpriteBlue(Options.K_Attack_X);
                    case ButtonAction.Attack_Y:     return SpriteHolder.GetSpriteYellow(Options.K_Attack_Y);
                    case ButtonAction.Counter:      return SpriteHolder.GetSpriteRed(Options.K_Counter);
                    case ButtonAction.Dash:         return SpriteHolder.GetSpriteGreen(Options.K_Dash);
                    case ButtonAction.ComboWindow:  return SpriteHolder.GetSprite(Options.K_ComboWindow);

                    case ButtonAction.ZoomIn:       return SpriteHolder.GetSprite(Options.K_ZoomIn);
                    case ButtonAction.ZoomOut:      return SpriteHolder.GetSprite(Options.K_ZoomOut);
                    case ButtonAction.HideUI:       return SpriteHolder.GetSprite(Options.K_HideUI);

                    case ButtonAction.Menu_Down:    return SpriteHolder.GetSprite(Options.K_Move_Down);
                    case ButtonAction.Menu_Up:      return SpriteHolder.GetSprite(Options.K_Move_Up);
                    case ButtonAction.Menu_Left:    return SpriteHolder.GetSprite(Options.K_Move_Left);
                    case ButtonAction.Menu_Right:   return SpriteHolder.GetSprite(Options.K_Move_Right);
                    case ButtonAction.Menu_Select:  return SpriteHolder.GetSpriteGreen(Options.K_Menu_Select);
                    case ButtonAction.Menu_Back:    return SpriteHolder.GetSpriteRed(Options.K_Menu_Back);
                    case ButtonAction.Menu_Next:    return SpriteHolder.GetSprite(Options.K_Menu_Next);
                    case ButtonAction.Menu_Prev:    return SpriteHolder.GetSprite(Options.K_Menu_Prev);

                    case ButtonAction.StartButton:  return SpriteHolder.GetSprite(Options.K_StartButton);
                    case ButtonAction.SelectButton: return SpriteHolder.GetSprite(Options.K_SelectButton);
                    case ButtonAction.RunOvermapSim: return SpriteHolder.GetSprite(Options.K_RunOvermapSim);

                    case ButtonAction.Menu_Action_1:return SpriteHolder.GetSpriteBlue(Options.K_Menu_Action_1);
                    case ButtonAction.Menu_Action_2:return SpriteHolder.GetSpriteYellow(Options.K_Menu_Action_2);

                    case ButtonAction.Time_Paused: return SpriteHolder.GetSprite(Options.K_Time_Paused);
                    case ButtonAction.Time_Normal: return SpriteHolder.GetSprite(Options.K_Time_Normal);
                    case ButtonAction.Time_Fast: return SpriteHolder.GetSprite(Options.K_Time_Fast);
                    case ButtonAction.Time_SuperFast: return SpriteHolder.GetSprite(Options.K_Time_SuperFast);
                    case ButtonAction.Rotate: return SpriteHolder.GetSprite(Options.K_Rotate);
                }
                break;
        }
        return SpriteHolder.instance.keyboardEmptyKey;
    }

    /// <summary>
    /// Only X, Y, A and B have their own cases; any other button falls through default to Attack_X.
    /// </summary>
    public static ButtonAction GetButtonAction(Player.GamepadButton gamepadButton) {
        switch (gamepadButton) {
            default:
            case Player.GamepadButton.X:        return ButtonAction.Attack_X;
            case Player.GamepadButton.Y:        return ButtonAction.Attack_Y;
            case Player.GamepadButton.A:        return ButtonAction.Dash;
            case Player.GamepadButton.B:        return ButtonAction.Counter;
        }
    }

    public static Rewired.Player player;
    public static Rewired.Player playerSelectController;

    public static int playerId = 0;

    private static bool hasConnectedController = false;


    /// <summary>
    /// Axes are cached once per Update so every reader in a frame sees the same values.
    /// </summary>
    private static Vector3 movementVector = Vector3.zero;
    private static Vector3 movementVectorNormalized = Vector3.zero;
    private static Vector3 secondaryMovementVector = Vector3.zero;
    private static Vector3 secondaryMovementVectorNormalized = Vector3.zero;

    private static bool waitForMenuReset = false;

    private static Dictionary<string, string> PlatformKeys;
    /// <summary>
    /// A true entry makes the action read as held or pressed whatever the real device state.
    /// </summary>
    private static Dictionary<ButtonAction, bool> FakeInputButtonActionDic;

    /// <summary>
    /// onUpdate and onLateUpdate act as one-shot queues emptied on each run; the other delegates
    /// stay subscribed until cleared.
    /// </summary>
    public static MyUtils.DelVoid onChangeInput;
    public static MyUtils.DelVoid onControllerDisconnected;
    public static MyUtils.DelVoid onControllerReconnected;
    public static MyUtils.DelVoid onUpdate;
    public static MyUtils.DelVoid onLateUpdate;

    private static Controller lastActiveController = null;
    /// <summary>
    /// Set when a gamepad becomes active, so the press that switched devices does not also count as
    /// a button-down.
    /// </summary>
    private static bool ignoreNextFrameInputs = false;

    private static Vector3 Vector3zero = Vector3.zero;

    private static void Update() {
        if (onUpdate != null) {
            // The delegate is nulled before it runs, so callbacks that queue more work land in the
            // next Update instead of being lost or run now.
            MyUtils.DelVoid tmp = onUpdate;
            onUpdate = null;
            tmp();
        }

        // Controller routing runs before device detection so a joystick claimed this frame can
        // already count as player's active controller.
        HandleSelectController();

        // Handle getting the last active controller
        CheckLastActiveInputDevice();

        movementVector.x = player.GetAxis("Move_Horizontal");
        movementVector.y = player.GetAxis("Move_Vertical");
        // Normalizing a zero vector gives zero; (0.5, 0.5) becomes about (0.707, 0.707).
        movementVectorNormalized = movementVector.normalized;

        secondaryMovementVector.x = player.GetAxis("MoveSecondary_Horizontal");
        secondaryMovementVector.y = player.GetAxis("MoveSecondary_Vertical");
        secondaryMovementVectorNormalized = secondaryMovementVector.normalized;
    }

    private static void LateUpdate() {
        if (onLateUpdate != null) {
            MyUtils.DelVoid tmp = onLateUpdate;
            onLateUpdate = null;
            tmp();
        }

        // Clearing here limits the suppression to the frame in which the gamepad became active.
        ignoreNextFrameInputs = false;
    }

    private static void HandleSelectController() {
        // When player 1 has no joysticks, every current joystick is added to it, taking each away
        // from other players.
        if (playerSelectController.controllers.joystickCount == 0) {
            // Not using any controllers in playerSelectController, add all joysticks
            foreach (Joystick j in ReInput.controllers.Joysticks) {
                Debug.Log("Assigning controller to playerSelectController: " + j.name);
                playerSelectController.controllers.AddController(j, true);
            }
        }

        // Pressing Menu_Select or StartButton on a joystick makes it player's only joystick; the
        // keyboard stays assigned because only joysticks are cleared.
        if (playerSelectController.GetButtonDown("Menu_Select") || playerSelectController.GetButtonDown("StartButton")) {
            Controller controller = playerSelectController.controllers.GetLastActiveController();
            if (!player.controllers.ContainsController(controller)) {
                // Controller not in player yet
                Debug.Log("Controller in use: " + controller.name);
                player.controllers.ClearControllersOfType(ControllerType.Joystick);
                // False leaves the joystick in player 1 as well, so it can still be detected there
                // for the next claim.
                player.controllers.AddController(controller, false);
            }
        }
    }

    private static void OnControllerConnected(ControllerStatusChangedEventArgs args) {
        if (args.controllerType != ControllerType.Joystick) {
            // Not a joystick
            return;
        }
        // Controller Connected
        Joystick joystick = ReInput.controllers.GetJoystick(args.controllerId);
        // New joysticks go to player 1, from which they can claim player through
        // HandleSelectController.
        playerSelectController.controllers.AddController(joystick, true);
    }

    /// <summary>
    /// Acts only when player's last active controller differs from the cached one.
    /// activeInputDevice is left unchanged on disconnect, so it stays Gamepad and the reconnect
    /// check below can fire when a joystick returns. onChangeInput fires for every change,
    /// disconnects included.
    /// </summary>
    private static void CheckLastActiveInputDevice() {
        Controller activeController = player.controllers.GetLastActiveController();
        if (lastActiveController != activeController) {
            if (activeController == null) {
                // Controller got disconnected
                Debug.Log("Controller Disconnected!");
                lastActiveController = activeController;
                if (IsActiveInput_Gamepad() && onControllerDisconnected != null) {
                    onControllerDisconnected();
                }
            } else {
                // A gamepad active again after a gamepad was lost is a reconnect.
                if (lastActiveController == null && IsActiveInput_Gamepad() && activeController.type == ControllerType.Joystick && onControllerReconnected != null) {
                    onControllerReconnected();
                }
                lastActiveController = activeController;
                switch (lastActiveController.type) {
                    // Any other controller type, such as a mouse, counts as keyboard.
                    default:
                    case ControllerType.Keyboard:
                        activeInputDevice = InputDevice.Keyboard;
                        Debug.Log("Activated Input Device: " + activeInputDevice);
                        break;
                    case ControllerType.Joystick:
                        activeInputDevice = InputDevice.Gamepad;
                        activeGamepadType = GamepadType.Xbox;
                        Debug.Log("Controller Info: " + lastActiveController.name + "; " + lastActiveController.hardwareName + "; " + lastActiveController.hardwareIdentifier + "; " + (lastActiveController as Joystick).hardwareTypeGuid);
                        // Matching is by lowercase substring of the name: "Sony DualShock 4" gives
                        // Playstation, and any other joystick stays Xbox.
                        if (lastActiveController.name.ToLower().Contains("dualshock") || lastActiveController.name.ToLower().Contains("sony") || lastActiveController.name.ToLower().Contains("playstation") || lastActiveController.name.ToLower().Contains("ps3") || lastActiveController.name.ToLower().Contains("ps4")) {
                            activeGamepadType = GamepadType.Playstation;
                        }
                        Debug.Log("Activated Input Device: " + activeInputDevice + "; " + activeGamepadType);
                        ignoreNextFrameInputs = true;
                        break;
                }
            }
            if (onChangeInput != null) {
                onChangeInput();
            }
        }
    }

    public static bool IsActiveInput_Gamepad() {
        return activeInputDevice == InputDevice.Gamepad;
    }

    public static bool IsActiveInput_Keyboard() {
        return activeInputDevice == InputDevice.Keyboard;
    }

    public static void TriggerOnChangeInput() {
        if (onChangeInput != null) { 
            onChangeInput();
        }
    }

    /// <summary>
    /// The flag is set in the next Update through onUpdate. Press queues a reset for that frame's
    /// LateUpdate, so the action reads true for one frame; Hold leaves it true, and nothing in this
    /// class sets it back.
    /// </summary>
    public static void FakeInputButtonActionState(ButtonAction buttonAction, FakeInputStateAction fakeInputStateAction = FakeInputStateAction.Press) {
        Debug.Log("FakeInputButtonActionState( " + buttonAction + " , " + fakeInputStateAction + " )");
        onUpdate += () => {
            FakeInputButtonActionDic[buttonAction] = true;
            if (fakeInputStateAction == FakeInputStateAction.Press) {
                onLateUpdate += () => {
                    FakeInputButtonActionDic[buttonAction] = false;
                };
            }
        };
    }

    /// <summary>
    /// Same as FakeInputButtonActionState but started by a FunctionTimer once timer elapses.
    /// </summary>
    public static void FakeInputButtonActionStateTimer(ButtonAction buttonAction, float timer, FakeInputStateAction fakeInputStateAction = FakeInputStateAction.Press) {
        CodeMonkey.Utils.FunctionTimer.Create(() => {
            FakeInputButtonActionState(buttonAction, fakeInputStateAction);
        }, timer);
    }

    /// <summary>
    /// Unlike GetButtonDown, this ignores the switch suppression, so held buttons keep reading true
    /// in that frame.
    /// </summary>
    public static bool GetButton(ButtonAction buttonAction) {
        if (FakeInputButtonActionDic[buttonAction] == true) {
            return true;
        }
        return player.GetButton(buttonAction.ToString());
    }

    /// <summary>
    /// Reads Rewired only: fake-input flags and the switch suppression do not apply.
    /// </summary>
    public static bool GetButtonRepeating(ButtonAction buttonAction) {
        return player.GetButtonRepeating(buttonAction.ToString());
    }

    public static bool GetButtonDown(ButtonAction buttonAction) {
        // The suppression wins even over a fake press.
        if (ignoreNextFrameInputs) { 
            return false;
        }
        if (FakeInputButtonActionDic[buttonAction] == true) {
            return true;
        }
        return player.GetButtonDown(buttonAction.ToString());
    }

    public static Vector3 GetMovementVector() {
        return movementVector;
    }
    public static Vector3 GetMovementVectorNormalized() {
        return movementVectorNormalized;
    }
    public static Vector3 GetSecondaryMovementVector() {
        return secondaryMovementVector;
    }
    public static Vector3 GetSecondaryMovementVectorNormalized() {
        return secondaryMovementVectorNormalized;
    }
}

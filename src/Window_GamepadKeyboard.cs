/*
 * An on-screen QWERTY keyboard that a gamepad cursor can drive, and that a physical keyboard can
 * type into, used to edit one line of text and hand it back through a callback. Show_Instance
 * resets the state, rebuilds the 26 letter buttons into a 10x3 grid, and links them for cursor
 * navigation with Space and Ok below the grid. Typing comes from three paths: cursor clicks, OnGUI
 * key events and gamepad buttons. All three go through AddLetter, Backspace or CapsLock, which
 * share text and capsLockActive. Click_Ok hides the window and passes the text to okFunc.
 */
using System;
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;

/*
 * This is the on-screen keyboard for the gamepad
 * */
public class Window_GamepadKeyboard : MonoBehaviour {

    // Singleton
    private static Window_GamepadKeyboard instance;

    // Private variables
    CursorMenu cursorMenu;
    /// <summary>
    /// Kept in a field so that OnDestroy removes the same delegate that Awake added to
    /// Localization.onChangeLanguage.
    /// </summary>
    System.Action refreshLanguageFunc;
    /// <summary>
    /// Receives the final text when Ok is clicked or Return is pressed.
    /// </summary>
    MyUtils.DelVoid_String okFunc;

    // Child objects
    private Transform buttons;

    // Current text inside the username box
    string text;

    // Capslock logic
    private bool capsLockActive;

    // Setup
    int maxChars;
    /// <summary>
    /// These are overwritten by every Show_Instance call and read by AddLetter, CapsLock,
    /// Backspace, HandleKeys and Click_Ok.
    /// </summary>
    bool b_AcceptSpecialChars;
    bool b_ForceLowerCase;
    bool b_AutoCapslock;
    bool b_AutoTrim;

    // Pieces of the keyboard
    KeyInfo[,] keyInfoArr;

    // Class to keep track of each key's data
    private class KeyInfo {
        /// <summary>
        /// transform is the button root made by BuildButton, letter is the uppercase character it
        /// was built with, and cursorMenuSingle is the cursor action whose index the navigation
        /// links point at.
        /// </summary>
        public Transform transform;
        public string letter;
        public CursorMenu.Single cursorMenuSingle;
    }

    /// <summary>
    /// Static Show, Hide and IsVisible_Static all go through instance, so they need this Awake to
    /// have run first.
    /// </summary>
    private void Awake() {
        instance = this;

        // Center window, blocks mouse input
        this.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Setup language
        refreshLanguageFunc = new System.Action(() => {
            this.transform.Find("OkBtn").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            this.transform.Find("CapsLock").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            this.transform.Find("Delete").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            // Set Texts
            this.transform.Find("OkBtn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ok).ToUpper();
            this.transform.Find("CapsLock").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.CapsLock);
            this.transform.Find("Delete").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Delete);
        });
        // Run once now so the labels are right before any language change happens.
        refreshLanguageFunc();
        Localization.onChangeLanguage += refreshLanguageFunc;

        // Childs
        buttons = this.transform.Find("Buttons");

        // Cursor
        cursorMenu = new CursorMenu();
        // This menu has no actions yet; Show_Instance replaces it with a new one on every show.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        // Start hidden
        Hide_Instance();
    }

    /// <summary>
    /// Without this, the destroyed window would stay subscribed to language changes.
    /// </summary>
    private void OnDestroy() {
        Localization.onChangeLanguage -= refreshLanguageFunc;
    }

    // Gets a function to hide or show the named child's "Background" upon hovering over this cursor action
    private System.Action SetBackgroundVisibility(Transform parent, string transformName, bool visibility) {
        // The child is looked up each time the action runs, not when the delegate is created.
        return () => { parent.Find(transformName).Find("Background").gameObject.SetActive(visibility); };
    }

    // Builds a button (includes hover emphasis)
    private Transform BuildButton(Transform parent, Vector2 anchoredPosition, string text) {

        // The button
        var main = new GameObject("Button", typeof(RectTransform));
        // The root has zero size; its two 60x60 backgrounds and overflowing text give the button
        // its look, and the 70-unit grid step in Show_Instance leaves a 10-unit gap between keys.
        RectTransform main_rect = main.GetComponent<RectTransform>();
        main_rect.SetParent(parent, false);
        main_rect.anchoredPosition = anchoredPosition;
        main_rect.sizeDelta = Vector2.zero;
        main.transform.localScale = Vector3.one;

        // Black background (top)
        var backgroundBlack = new GameObject("BackgroundBlack", typeof(RectTransform), typeof(Image));
        RectTransform backgroundBlack_rect = backgroundBlack.GetComponent<RectTransform>();
        backgroundBlack_rect.SetParent(main.transform, false);
        backgroundBlack_rect.anchoredPosition = Vector2.zero;
        backgroundBlack_rect.sizeDelta = new Vector2(60f, 60f);
        backgroundBlack.GetComponent<Image>().color = new Color(0, 0, 0, 0.2f);

        // White background (bottom)
        var backgroundWhite = new GameObject("BackgroundWhite", typeof(RectTransform), typeof(Image));
        RectTransform backgroundWhite_rect = backgroundWhite.GetComponent<RectTransform>();
        backgroundWhite_rect.SetParent(main.transform, false);
        backgroundWhite_rect.anchoredPosition = Vector2.zero;
        backgroundWhite_rect.sizeDelta = new Vector2(60f, 60f);
        backgroundWhite.GetComponent<Image>().color = new Color(1, 1, 1, 0.2f);
        // Hidden until the cursor is over the key; the cursor actions in Show_Instance switch it
        // on and off.
        backgroundWhite.SetActive(false);

        // The text object
        var child = new GameObject("Text", typeof(RectTransform), typeof(Text));
        RectTransform child_rect = child.GetComponent<RectTransform>();
        child_rect.SetParent(main.transform, false);
        child_rect.anchoredPosition = Vector2.zero;
        child_rect.sizeDelta = Vector2.zero;

        // Text
        Text text_text = child.GetComponent<Text>();
        text_text.text = text;
        // The font is fixed here rather than taken from Localization, so key labels don't follow
        // language changes.
        text_text.font = SpriteHolder.instance.f_Curzon_Regular;
        text_text.fontSize = 40;
        text_text.horizontalOverflow = HorizontalWrapMode.Overflow;
        text_text.verticalOverflow = VerticalWrapMode.Overflow;
        text_text.alignment = TextAnchor.MiddleCenter;
       
        return main.transform;       
    }

    /// <summary>
    /// Holding Shift behaves like a momentary caps lock: pressing it turns caps on if it is off.
    /// </summary>
    private new void Update() {

        // Updates
        cursorMenu.Update();

        // Capslock logic
        if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)) {
            if (!capsLockActive) {
                CapsLock();
            }
        }
        // Releasing Shift turns caps off again only if it is still on, since AddLetter leaves caps
        // on while Shift is held.
        if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift)) {
            if (capsLockActive) {
                CapsLock();
            }
        }
        // Gamepad buttons toggle caps and delete directly, without moving the cursor.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Gamepad_CapsLock)) {
            CapsLock();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Gamepad_Delete)) {
            Backspace();
        }
    }

    /// <summary>
    /// OnGUI can run several times per frame, so HandleKeys acts only on KeyDown events.
    /// </summary>
    private void OnGUI() {
        HandleKeys();
    }

    private void HandleKeys() {
        Event e = Event.current;
        // Letters reach the text only through this path when the physical keyboard is the active
        // input, because the on-screen key clicks skip AddLetter in that case.
        if (e != null && e.isKey && e.keyCode != KeyCode.None && e.type == EventType.KeyDown) {
            // Regular key was pressed

            switch (e.keyCode) {
                // The enum name is the uppercase letter; KeyCode.A gives "A", which AddLetter
                // turns into "a" when caps is off.
                case KeyCode.A: AddLetter("" + e.keyCode); break;
                case KeyCode.B: AddLetter("" + e.keyCode); break;
                case KeyCode.C: AddLetter("" + e.keyCode); break;
                case KeyCode.D: AddLetter("" + e.keyCode); break;
                case KeyCode.E: AddLetter("" + e.keyCode); break;
                case KeyCode.F: AddLetter("" + e.keyCode); break;
                case KeyCode.G: AddLetter("" + e.keyCode); break;
                case KeyCode.H: AddLetter("" + e.keyCode); break;
                case KeyCode.I: AddLetter("" + e.keyCode); break;
                case KeyCode.J: AddLetter("" + e.keyCode); break;
                case KeyCode.K: AddLetter("" + e.keyCode); break;
                case KeyCode.L: AddLetter("" + e.keyCode); break;
                case KeyCode.M: AddLetter("" + e.keyCode); break;
                case KeyCode.N: AddLetter("" + e.keyCode); break;
                case KeyCode.O: AddLetter("" + e.keyCode); break;
                case KeyCode.P: AddLetter("" + e.keyCode); break;
                case KeyCode.Q: AddLetter("" + e.keyCode); break;
                case KeyCode.R: AddLetter("" + e.keyCode); break;
                case KeyCode.S: AddLetter("" + e.keyCode); break;
                case KeyCode.T: AddLetter("" + e.keyCode); break;
                case KeyCode.U: AddLetter("" + e.keyCode); break;
                case KeyCode.V: AddLetter("" + e.keyCode); break;
                case KeyCode.W: AddLetter("" + e.keyCode); break;
                case KeyCode.X: AddLetter("" + e.keyCode); break;
                case KeyCode.Y: AddLetter("" + e.keyCode); break;
                case KeyCode.Z: AddLetter("" + e.keyCode); break;

                case KeyCode.Space:
                    AddLetter(" ");
                    break;
                case KeyCode.CapsLock:
                    CapsLock();
                    break;
                case KeyCode.Backspace:
                    Backspace();
                    break;
                // Return confirms just like the Ok button, including the optional trim.
                case KeyCode.Return:
                    Click_Ok();
                    break;
            }

            // Special characters
            if (b_AcceptSpecialChars) { 
                // The letter switch above has already run, so these keys are only extra cases and
                // never replace a letter.
                switch (e.keyCode) {
                    case KeyCode.Underscore:
                        AddLetter ("_");
                        break;
                    // The modifiers must be exactly Shift; Shift held together with another
                    // modifier still gives "-".
                    case KeyCode.Minus:
                        
                        // Shift + minus gives underscore
                        if (e.modifiers == EventModifiers.Shift) {
                            AddLetter ("_");
                        } else {
                            AddLetter ("-");
                        
                        }
                        break;
                    // The top-row digits and the keypad digits give the same characters.
                    case KeyCode.Alpha0: AddLetter ("0"); break;
                    case KeyCode.Alpha1: AddLetter ("1"); break;
                    case KeyCode.Alpha2: AddLetter ("2"); break;
                    case KeyCode.Alpha3: AddLetter ("3"); break;
                    case KeyCode.Alpha4: AddLetter ("4"); break;
                    case KeyCode.Alpha5: AddLetter ("5"); break;
                    case KeyCode.Alpha6: AddLetter ("6"); break;
                    case KeyCode.Alpha7: AddLetter ("7"); break;
                    case KeyCode.Alpha8: AddLetter ("8"); break;
                    case KeyCode.Alpha9: AddLetter ("9"); break;
                    case KeyCode.Keypad0: AddLetter ("0"); break;
                    case KeyCode.Keypad1: AddLetter ("1"); break;
                    case KeyCode.Keypad2: AddLetter ("2"); break;
                    case KeyCode.Keypad3: AddLetter ("3"); break;
                    case KeyCode.Keypad4: AddLetter ("4"); break;
                    case KeyCode.Keypad5: AddLetter ("5"); break;
                    case KeyCode.Keypad6: AddLetter ("6"); break;
                    case KeyCode.Keypad7: AddLetter ("7"); break;
                    case KeyCode.Keypad8: AddLetter ("8"); break;
                    case KeyCode.Keypad9: AddLetter ("9"); break;
                }
            }

        }
    }

    /// <summary>
    /// Each call fully resets the window: callback, limits, flags, text, cursor menu and buttons.
    /// Caps starts on so that it matches the uppercase labels BuildButton creates.
    /// </summary>
    private void Show_Instance(string title, string presetText, MyUtils.DelVoid_String okFunc, int maxChars, bool b_AcceptSpecialChars, bool b_ForceLowerCase = false, bool b_AutoCapslock = true, bool b_AutoTrim = false) {
        this.gameObject.SetActive(true);

        // Set variables
        this.okFunc = okFunc;
        this.maxChars = maxChars;
        this.b_AcceptSpecialChars = b_AcceptSpecialChars;
        this.b_ForceLowerCase = b_ForceLowerCase;
        this.b_AutoCapslock = b_AutoCapslock;
        this.b_AutoTrim = b_AutoTrim;

        // Title
        this.transform.Find("Title").GetComponent<Text>().text = title;

        // Text
        text = presetText;
        // presetText is shown as it is, even if it is longer than maxChars; the limit applies only
        // to later additions.
        this.transform.Find("Text").GetComponent<Text>().text = text;

        // Cursor
        cursorMenu = new CursorMenu();

        // Default to capslock = enabled
        capsLockActive = true;

        // Remove old buttons
        MyUtils.DestroyChildren(buttons);

        // Build buttons
        string letters = "QWERTYUIOP";
        // The array is indexed [column, row]; the rows hold 10, 9 and 7 keys, so the unused cells
        // at the end of rows 1 and 2 stay null.
        keyInfoArr = new KeyInfo[10, 3];
        int x = 0;
        for (int i = 0; i < letters.Length; i++) {
            KeyInfo keyInfo = new KeyInfo();

            // letter and keyInfo are declared inside the loop body, so each lambda captures its
            // own key rather than the last one.
            var letter = "" + letters[i];
            // Each key is 70 units right of the previous one and each row is 70 units lower; for
            // example, W (i=1, row 0) is at (70,0) and A (i=0, row 1) is at (0,-70).
            keyInfo.transform = BuildButton(buttons, new Vector2(70 * i, -x * 70), letter);
            keyInfo.letter = "" + letters[i];
            keyInfo.cursorMenuSingle = cursorMenu.AddCursorAction(
                // Cursor off
                () => keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(false),

                // Cursor over
                () => keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(true),

                // On click
                () => {
                    // When the active input is the keyboard, the click adds nothing, and typing
                    // goes through HandleKeys instead.
                    if (InputHandler.IsActiveInput_Keyboard() == false) {
                        AddLetter(letter);
                    }
                }
            );
            // The same cursor action code is used for all three rows; only the letters and the row
            // index x change.
            keyInfoArr[i, x] = keyInfo;
        }
        letters = "ASDFGHJKL";
        x = 1;
        for (int i = 0; i < letters.Length; i++) {
            KeyInfo keyInfo = new KeyInfo();

            var letter = "" + letters[i];
            keyInfo.transform = BuildButton(buttons, new Vector2(70 * i, -x * 70), letter);
            keyInfo.letter = "" + letters[i];
            keyInfo.cursorMenuSingle = cursorMenu.AddCursorAction(
                // Cursor off
                () => keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(false),

                // Cursor over
                () => keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(true),

                // On click
                () => {
                     if (InputHandler.IsActiveInput_Keyboard() == false) {
                        AddLetter(letter);
                    }
                }
            );
            keyInfoArr[i, x] = keyInfo;
        }
        letters = "ZXCVBNM";
        x = 2;
        for (int i = 0; i < letters.Length; i++) {
            KeyInfo keyInfo = new KeyInfo();

            var letter = "" + letters[i];
            keyInfo.transform = BuildButton(buttons, new Vector2(70 * i, -x * 70), letter);
            keyInfo.letter = "" + letters[i];
            keyInfo.cursorMenuSingle = cursorMenu.AddCursorAction(
                // Cursor off
                () => keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(false),

                // Cursor over
                () => keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(true),

                // On click
                () => {
                     if (InputHandler.IsActiveInput_Keyboard() == false) {
                        AddLetter(letter);
                    }
                }
            );
            keyInfoArr[i, x] = keyInfo;
        }
        
        // Directions
        for (int y = 0; y < keyInfoArr.GetLength(1); y++) {
            for (int i = 0; i < keyInfoArr.GetLength(0); i++) {
                if (keyInfoArr[i, y] != null) {

                    // Every link is set in both directions, so the neighbour's left and up indices
                    // point back at this key.
                    CursorMenu.Single s = keyInfoArr[i, y].cursorMenuSingle;
                    // Right
                    if (i + 1 < keyInfoArr.GetLength(0) && keyInfoArr[i + 1, y] != null) {
                        s.rightIndex = keyInfoArr[i + 1, y].cursorMenuSingle.index;
                        keyInfoArr[i + 1, y].cursorMenuSingle.leftIndex = s.index;
                    }

                    // Down
                    if (y + 1 < keyInfoArr.GetLength(1) && keyInfoArr[i, y + 1] != null) {
                        // Keys without a key below keep their down index; for example, P at [9,0]
                        // has no key at [9,1] because row 1 has only 9 keys.
                        s.downIndex = keyInfoArr[i, y + 1].cursorMenuSingle.index;
                        keyInfoArr[i, y + 1].cursorMenuSingle.upIndex = s.index;
                    }
                }
            }
        }

        // Horizontal edges
        for (int y = 0; y < keyInfoArr.GetLength(1); y++) {
            // Each row wraps around: moving left from its first key goes to its last key, and the
            // other way round. Every row has a key at column 0, so the index is never null there.
            CursorMenu.Single rightmostSingle = null;
            for (int i = keyInfoArr.GetLength(0) - 1; i >= 0; i--) {
                if (keyInfoArr[i, y] != null) {
                    // Found rightmost
                    rightmostSingle = keyInfoArr[i, y].cursorMenuSingle;
                    break;
                }
            }
            // For example, row 0 links Q and P, row 1 links A and L, and row 2 links Z and M.
            keyInfoArr[0, y].cursorMenuSingle.leftIndex = rightmostSingle.index;
            rightmostSingle.rightIndex = keyInfoArr[0, y].cursorMenuSingle.index;
        }
        
        //-------- Special buttons

        // Space 
        CursorMenu.Single spaceCursorSingle = cursorMenu.AddCursorAction(
            // Cursor off
            SetBackgroundVisibility(this.transform, "SpaceBtn", false),

            // Cursor over   
            SetBackgroundVisibility(this.transform, "SpaceBtn", true),

            // On click
            () => AddLetter(" ")
        );

        // Ok Button
        CursorMenu.Single okCursorSingle = cursorMenu.AddCursorAction(
            // Cursor off
            SetBackgroundVisibility(this.transform, "OkBtn", false),

            // Cursor over
            SetBackgroundVisibility(this.transform, "OkBtn", true),

            // On click
            Click_Ok
        );

        // Link space and ok cursor together
        spaceCursorSingle.upIndex = keyInfoArr[3, 2].cursorMenuSingle.index;
        // Space goes up to V at [3,2] and down to Ok; Ok has only an up link back to Space.
        spaceCursorSingle.downIndex = okCursorSingle.index;
        okCursorSingle.upIndex = spaceCursorSingle.index;

        // If something has no down index, assign it the spaceCursor index
        for (int y = 0; y < keyInfoArr.GetLength(1); y++) {
            for (int i = 0; i < keyInfoArr.GetLength(0); i++) {
                if (keyInfoArr[i, y] != null) {
                    CursorMenu.Single s = keyInfoArr[i, y].cursorMenuSingle;
                    // Down
                    if (s.downIndex == -1) {
                        // This catches the keys left unlinked above, such as P, L and the last
                        // keys of row 2, so pressing down from them goes to Space.
                        s.downIndex = spaceCursorSingle.index;
                    }
                }
            }
        }

        // Force lower case: turn off Capslock
        if (b_ForceLowerCase) {
            // Caps was just set to true, so this call turns it off and lowercases the labels; with
            // b_ForceLowerCase set, CapsLock can never turn it back on.
            CapsLock();
        }

        // Auto capslock
        if (b_AutoCapslock) {
            // Caps is turned on for an empty text or one ending in a space, and off otherwise; for
            // example, a preset text "Bob" leaves caps off.
            if (text == "") {
                // No text, turn on capslock
                if (!capsLockActive) {
                    CapsLock();
                }
            } else if (text.Substring(text.Length - 1, 1) == " ") {
                // Previous character was space
                if (!capsLockActive) {
                    CapsLock();
                }
            } else {
                // Not empty, and last character was not space
                if (capsLockActive) {
                    CapsLock();
                }
            }
        }

        // Setup cursor menu
        cursorMenu.SetupDirections();
        // This must run after all the links and special buttons are added; it selects the first
        // action, which is Q.
        cursorMenu.SelectFirstAction();
    }
    
    /// <summary>
    /// The length check runs before adding, so with maxChars 12 a 12-character text ignores all
    /// further input, including spaces.
    /// </summary>
    private void AddLetter(string letter) {
        // Max Chars
        if (text.Length >= maxChars) return;

        // Add
        text += capsLockActive ? letter.ToUpper() : letter.ToLower();
        // The letter's case is decided by caps alone, so "a" typed with caps on is stored as "A".
        this.transform.Find("Text").GetComponent<Text>().text = text;

        // Disable capslock
        if (capsLockActive && !Input.GetKey( KeyCode.LeftShift ) && !Input.GetKey( KeyCode.RightShift )) {
            // Caps applies to one letter only unless Shift is held; Update turns it off when Shift
            // is released.
            CapsLock();
        }

        // If adding space, auto enable capslock
        if (letter == " " && !capsLockActive && b_AutoCapslock) {
            // A space turns caps back on; for example, typing "john", a space and "s" gives "John
            // S".
            CapsLock();
        }
    }

    /// <summary>
    /// The Ok button's hover background is cleared so that it isn't left showing, since the window
    /// closes before the cursor leaves the button.
    /// </summary>
    private void Click_Ok() {
        this.transform.Find("OkBtn").Find("Background").gameObject.SetActive(false);
        // The window is hidden before okFunc runs, so the callback can call Show again to reopen
        // it.
        Hide_Instance();

        // Auto trim
        if (b_AutoTrim) {
            text = text.Trim();
        }

        // okFunc is called without a null check, so Show needs a non-null callback.
        okFunc(text);
    }

    /// <summary>
    /// With b_ForceLowerCase set, every call turns caps off instead of toggling it.
    /// </summary>
    private void CapsLock() {
        
        if (b_ForceLowerCase) {
            capsLockActive = false;
        } else {
            capsLockActive = !capsLockActive;
        }
       
        // Update all letters
        for (int y = 0; y < keyInfoArr.GetLength(1); y++) {
            for (int i = 0; i < keyInfoArr.GetLength(0); i++) {
                if (keyInfoArr[i, y] != null) {
                    // Labels are recased from their current text rather than from KeyInfo.letter.
                    keyInfoArr[i, y].transform.Find("Text").GetComponent<Text>().text = (capsLockActive ? keyInfoArr[i, y].transform.Find("Text").GetComponent<Text>().text.ToUpper() : keyInfoArr[i, y].transform.Find("Text").GetComponent<Text>().text.ToLower());
                }
            }
        }
    }

    /// <summary>
    /// A text of length 1 or 0 both become empty.
    /// </summary>
    private void Backspace() {
        // Remove last entered character
        if (text.Length > 1) {
            text = text.Substring(0, text.Length - 1);
        } else {
            text = "";
        }
        this.transform.Find("Text").GetComponent<Text>().text = text;

        // Auto capslock
        if (b_AutoCapslock) {
            // This applies the same rule as Show_Instance to the new last character; for example,
            // deleting "S" from "John S" leaves "John " and turns caps on.
            if (text == "") {
                // No text, turn on capslock
                if (!capsLockActive) {
                    CapsLock();
                }
            } else if (text.Substring(text.Length - 1, 1) == " ") {
                // Previous character is space
                if (!capsLockActive) {
                    CapsLock();
                }
            } else {
                // Not empty, and last character was not space
                if (capsLockActive) {
                    CapsLock();
                }
            }
        }
    }

    // STATIC INSTANCE METHODS
    public static void Hide() {
        // Hide, Show and IsVisible_Static reach the single instance set in Awake.
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// b_AcceptSpecialChars defaults to false here, though Show_Instance has no default for it.
    /// </summary>
    public static void Show(string title, string presetText, MyUtils.DelVoid_String okFunc, int maxChars, bool b_AcceptSpecialChars = false, bool b_ForceLowerCase = false, bool b_AutoCapslock = true, bool b_AutoTrim = false) {
        instance.Show_Instance(title, presetText, okFunc, maxChars, b_AcceptSpecialChars, b_ForceLowerCase, b_AutoCapslock, b_AutoTrim);
    }

    /// <summary>
    /// This reports the window's own active flag, not whether its parents are active.
    /// </summary>
    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }
    private bool IsVisible() {
        return this.gameObject.activeSelf;
    }
}

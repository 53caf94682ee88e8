/*
 * A cursor-menu variant of the text prompt. Its text box is read-only, and OnGUI appends
 * characters from raw keyboard events, filtered by the stored dictionary and the character limit.
 * Show_Instance stores the dictionary, fills in the title and text, and builds a new CursorMenu.
 * That menu's single action passes the text to the callback and hides the window. Update drives
 * the menu each frame and counts down backspaceDelay, which limits how fast Backspace deletes. The
 * OK icon follows the current input device through InputHandler.onChangeInput.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

public class Misc_InputTextCursorMenu : MonoBehaviour {

	public static Misc_InputTextCursorMenu instance;

	/// <summary>
	/// Replaced on every Show. It stays null until the first Show, which is why Update checks it.
	/// </summary>
	CursorMenu cursorMenu;
	/// <summary>
	/// Read by OnGUI for every typed character. Show_Instance sets it before activating the object.
	/// </summary>
	string validDictionary;


	/// <summary>
	/// Seconds until Backspace may delete again. Each deletion sets it to 0.1.
	/// </summary>
	float backspaceDelay;

	private void Awake() {
		instance = this;

		MyUtils.Center(transform);
		
		Hide_Instance();
	}

	void OnChangeInput() {
		transform.Find("OkBtn").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
	}

	private void Start() {
		InputHandler.onChangeInput += OnChangeInput;
	}

	public void Event_Callback(myNameSpace.Event_Trigger trigger, System.Object obj) {
		if (!gameObject.activeSelf) return;
		switch (trigger) {
			case myNameSpace.Event_Trigger.InputSubmit:
				break;
		}
	}

	private void Update() {
		if (cursorMenu != null) {
			cursorMenu.Update();
		}

		// Releasing Backspace zeroes the delay, so the next press deletes immediately. Holding the
		// key deletes at most one character per 0.1 s of repeated KeyDown events.
		backspaceDelay -= Time.deltaTime;
		if (Input.GetKeyUp(KeyCode.Backspace)) {
			backspaceDelay = 0;
		}
	}

	private void OnGUI() {
		// Receive keyboard input
		Event e = Event.current;
		if (e != null) {
			if (e.isKey) {
				// A non-zero character is text input. Zero means a key without a character, such
				// as Backspace.
				if (e.character != 0) {
					// Character input
					string str = transform.Find("TextBox").GetComponent<InputField>().text;
					// Appends only while the text is shorter than characterLimit and the character
					// is in the dictionary. With a limit of 20, a 20-character text accepts
					// nothing more.
					if (str.Length < transform.Find("TextBox").GetComponent<InputField>().characterLimit && ValidateChar(validDictionary, e.character) != '\0') {
						str += e.character;
						transform.Find("TextBox").GetComponent<InputField>().text = str;
					}
				} else {
					// keycode input
					if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Backspace && backspaceDelay <= 0f) {
						backspaceDelay = 0.1f;
						// Backspace
						string curTxt = transform.Find("TextBox").GetComponent<InputField>().text;
						// An empty text has nothing to remove.
						if (curTxt.Length > 0) {
							transform.Find("TextBox").GetComponent<InputField>().text = curTxt.Substring(0, curTxt.Length - 1);
						}
					}
				}
			}
		}
	}


	void Show_Instance(string str, Callback callback, string validDictionary, int maxChars, CancelFunc cancelFunc, string title) {
		// Refreshes the OK icon before showing, in case the input device changed while the window
		// was hidden.
		OnChangeInput();

		instance.gameObject.SetActive(true);

		if (validDictionary == null) {
			validDictionary = Misc_InputText.DIC_LOWERCASE + Misc_InputText.DIC_UPPERCASE + Misc_InputText.DIC_NUMERALS + "_ -";
		}
		this.validDictionary = validDictionary;

		if (title == null) {
			title = "INPUT TEXT";
		}

		transform.Find("Title").GetComponent<Text>().text = title;
		transform.Find("TextBox").GetComponent<InputField>().characterLimit = maxChars;
		transform.Find("TextBox").GetComponent<InputField>().text = str;
		// Added with += rather than assigned, so validators from earlier Show calls stay attached.
		transform.Find("TextBox").GetComponent<InputField>().onValidateInput += delegate (string input, int charIndex, char addedChar) {
			return ValidateChar(validDictionary, addedChar);
		};
		// Read-only, so the InputField does not consume typing itself, and OnGUI is the only path
		// that edits the text.
		transform.Find("TextBox").GetComponent<InputField>().readOnly = true;
		transform.Find("TextBox").GetComponent<InputField>().ActivateInputField();
		transform.Find("TextBox").GetComponent<InputField>().Select();

		// The action calls the callback before Hide_Instance. A Show made inside the callback is
		// therefore hidden again straight afterwards.
		cursorMenu = new CursorMenu();
		cursorMenu.AddCursorAction(0, -1, -1, -1, -1, null, null, () => {
			callback.Invoke(transform.Find("TextBox").GetComponent<InputField>().text);
			Hide_Instance();
		});
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();

		SendToTop_Instance();
	}

	char ValidateChar(string validDictionary, char testChar) {
		if (validDictionary.IndexOf(testChar) == -1) {
			// Character not found in valid dictionary
			return '\0';
		}
		return testChar;
	}

	public void SendToTop_Instance() {
		Window_Handler.SendToTop(transform);
	}

	public static void SendToTop() {
		instance.SendToTop_Instance();
	}

	public static void Show(string str, Callback callback, string validDictionary, int maxChars, CancelFunc cancelFunc, string title) {
		instance.Show_Instance(str, callback, validDictionary, maxChars, cancelFunc, title);
	}

	/// <summary>
	/// Allows digits only, with no minus sign. The callback runs only when parsing succeeds, so an
	/// empty text produces no callback at all.
	/// </summary>
	public static void Show(int _int, Callback_Int callback, string title = null) {
		instance.Show_Instance(string.Empty + _int, (string str) => {
			int result;
			if (int.TryParse(str, out result)) {
				callback.Invoke(result);
			}
		}, Misc_InputText.DIC_NUMERALS, 20, null, title);
	}

	public static void Show(float _float, Callback_Float callback, string title = null) {
		instance.Show_Instance(string.Empty + _float, (string str) => {
			float result;
			if (float.TryParse(str, out result)) {
				// Calls back only on a successful parse. Otherwise the window closes without
				// reporting anything.
				callback.Invoke(result);
			}
		}, Misc_InputText.DIC_NUMERALS + ".-", 20, null, title);
	}

	public static void Hide() {
		instance.Hide_Instance();
	}

	void Hide_Instance() {
		instance.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns true when no instance exists.
	/// </summary>
	public static bool IsVisible() {
		return instance == null || instance.gameObject.activeSelf;
	}


	public delegate void Callback(string str);
	public delegate void Callback_Int(int _i);
	public delegate void Callback_Float(float _f);
	public delegate void CancelFunc();
}

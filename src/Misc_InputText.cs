/*
 * A single shared text-prompt window. Awake registers it as the static instance and then hides it.
 * Every static Show overload passes through Show_Instance, which sizes, positions and titles the
 * window, limits typed characters to a dictionary, and wires OK and Cancel to hide the window
 * before running the caller's delegate. Update maps Enter and Escape onto whichever button
 * handlers the latest Show installed, so Show must run before those keys mean anything. The int
 * and float overloads wrap the caller's callback in a parse step that falls back to the starting
 * value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

public class Misc_InputText : MonoBehaviour {

	/// <summary>
	/// Set in Awake. Every static method dereferences it, so none of them may be called before this
	/// object's Awake has run.
	/// </summary>
	public static Misc_InputText instance;

	public Canvas canvas;
	public const string DIC_LOWERCASE = "abcdefghijklmnopqrstuvxywz";
	public const string DIC_UPPERCASE = "ABCDEFGHIJKLMNOPQRSTUVXYWZ";
	public const string DIC_NUMERALS = "0123456789";
	/// <summary>
	/// Default width used by the static Show overloads. Show_Instance raises any width at or below
	/// SIZE_MIN to SIZE_MIN, so a request of 100 becomes 185.
	/// </summary>
	const float SIZE_DEFAULT = 359f;
	const float SIZE_MIN = 185f;

	private void Awake() {
		instance = this;

		MyUtils.Center(transform);
		
		// The drag handle is given the canvas it moves within. Pressing the handle raises this
		// window above the others.
		transform.Find("Title").Find("DragArea").GetComponent<Button_Drag>().myCanvas = canvas;
		transform.Find("Title").Find("DragArea").GetComponent<Button_Drag>().MouseDownOnceFunc = () => {
			Window_Handler.SendToTop(transform);
		};

		// Starts hidden, so the window only appears through Show.
		Hide_Instance();
	}

	public void Event_Callback(myNameSpace.Event_Trigger trigger, System.Object obj){
		// Events are ignored while the window is hidden.
		if (!gameObject.activeSelf) return;
		switch (trigger) {
			case myNameSpace.Event_Trigger.InputSubmit:
				break;
		}
	}

	private void Update() {
		// Enter and Escape call the same ClickFunc delegates that Show_Instance assigns to the
		// buttons, so they behave exactly like clicking OK or Cancel.
		if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)) {
			transform.Find("OkBtn").GetComponent<Button_UI>().ClickFunc();
		}
		if (Input.GetKeyDown(KeyCode.Escape)) {
			transform.Find("CancelBtn").GetComponent<Button_UI>().ClickFunc();
		}
	}

	void Show_Instance(string str, Callback callback, string validDictionary, int maxChars, CancelFunc cancelFunc, string title, PositionType positionType, Vector2 pos, float size) {
		instance.gameObject.SetActive(true);
		
		// Only the width is adjustable; the height is always 114.
		if (size <= SIZE_MIN) {
			size = SIZE_MIN;
		}

		GetComponent<RectTransform>().sizeDelta = new Vector2(size, 114f);

		// The default branch covers Relative: it centers the window and then shifts it by pos.
		// Absolute places it at pos directly. MouseRelative centers it on the mouse and then
		// shifts it by pos.
		switch (positionType) {
		default:
			UICanvas.Center(transform);
			GetComponent<RectTransform>().anchoredPosition = GetComponent<RectTransform>().anchoredPosition + pos;
			break;
		case PositionType.Absolute:
			GetComponent<RectTransform>().anchoredPosition = pos;
			break;
		case PositionType.MouseRelative:
			UICanvas.CenterOnMouse(transform);
			GetComponent<RectTransform>().anchoredPosition = GetComponent<RectTransform>().anchoredPosition + pos;
			break;
		}

		// A null dictionary allows letters, digits, underscore, space and hyphen.
		if (validDictionary == null) {
			validDictionary = DIC_LOWERCASE + DIC_UPPERCASE + DIC_NUMERALS + "_ -";
		}
		if (title == null) {
			title = "INPUT TEXT";
		} 

		transform.Find("Title").GetComponent<Text>().text = title;
		// The validator is assigned rather than added, so only the dictionary from the latest Show
		// applies. Returning '\0' makes the InputField drop the typed character.
		transform.Find("TextBox").GetComponent<InputField>().onValidateInput = delegate (string input, int charIndex, char addedChar) {
			return ValidateChar(validDictionary, addedChar);
		};
		transform.Find("TextBox").GetComponent<InputField>().characterLimit = maxChars;
		transform.Find("TextBox").GetComponent<InputField>().text = str;
		// Focuses the text box so the user can type straight away without clicking it.
		transform.Find("TextBox").GetComponent<InputField>().ActivateInputField();
		transform.Find("TextBox").GetComponent<InputField>().Select();
		transform.Find("OkBtn").GetComponent<Button_UI>().triggerMouseOutFuncOnClick = true;
		// The window is hidden before the callback runs, so a callback that calls Show again
		// leaves the new prompt visible.
		transform.Find("OkBtn").GetComponent<Button_UI>().ClickFunc = () => {
			Hide_Instance();
			callback(transform.Find("TextBox").GetComponent<InputField>().text);
		};
		transform.Find("CancelBtn").GetComponent<Button_UI>().triggerMouseOutFuncOnClick = true;
		transform.Find("CancelBtn").GetComponent<Button_UI>().ClickFunc = () => {
			Hide_Instance();
			if (cancelFunc != null) cancelFunc();
		};
		SendToTop_Instance();
	}

	/// <summary>
	/// Uses IndexOf for membership. With the dictionary "0123456789-", 'a' returns '\0' and '7'
	/// returns '7'.
	/// </summary>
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

	public static void Show(string str, Callback callback, string validDictionary, int maxChars, CancelFunc cancelFunc, string title, PositionType positionType = PositionType.Relative, Vector2 pos = default(Vector2), float size = SIZE_DEFAULT) {
		instance.Show_Instance(str, callback, validDictionary, maxChars, cancelFunc, title, positionType, pos, size);
	}

	/// <summary>
	/// Starts from _int as text and allows digits and '-', up to 20 characters. Unparsable results
	/// such as "" or "-" hand back the original _int. For example, starting at 5 and entering "12"
	/// calls back with 12.
	/// </summary>
	public static void Show(int _int, Callback_Int callback, string title = null, CancelFunc cancelFunc = null, PositionType positionType = PositionType.Relative, Vector2 pos = default(Vector2), float size = SIZE_DEFAULT) {
		instance.Show_Instance(string.Empty + _int, (string str) => {
			int result;
			if (int.TryParse(str, out result)) {
				callback.Invoke(result);
			} else {
				callback.Invoke(_int);
			}
		}, DIC_NUMERALS + "-", 20, cancelFunc, title, positionType, pos, size);
	}

	public static void Show(float _float, Callback_Float callback, string title = null, CancelFunc cancelFunc = null, PositionType positionType = PositionType.Relative, Vector2 pos = default(Vector2), float size = SIZE_DEFAULT) {
		// Allows digits, '.' and '-'. The value is formatted and then parsed with float.TryParse
		// without a format provider, so the current culture decides the decimal separator. Bad
		// text returns _float.
		instance.Show_Instance(string.Empty + _float, (string str) => {
			float result;
			if (float.TryParse(str, out result)) {
				callback.Invoke(result);
			} else {
				callback.Invoke(_float);
			}
		}, DIC_NUMERALS + ".-", 20, cancelFunc, title, positionType, pos, size);
	}

	public static void Hide() {
		instance.Hide_Instance();
	}

	void Hide_Instance() {
		instance.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns true when no instance exists, so a missing window counts as visible.
	/// </summary>
	public static bool IsVisible() {
		return instance == null || instance.gameObject.activeSelf;
	}


	public delegate void Callback(string str);
	public delegate void Callback_Int(int _i);
	public delegate void Callback_Float(float _f);
	public delegate void CancelFunc();
	public enum PositionType {
		Absolute,
		Relative,
		MouseRelative,
	}
}

/*
 * A loading overlay with a message text and a spinning icon. Show sets the text and stores an
 * onFinalMessage callback, and AddMessage appends lines. FinalMessage hides the overlay, then
 * either runs that callback directly or passes it with the message to Window_InfoDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

public class Window_LoadingMessages : MonoBehaviour {

	/// <summary>
	/// Set in Awake. All static members dereference it.
	/// </summary>
	static Window_LoadingMessages instance;

	Text messagesText;

	Transform loadingTransform;
	Vector3 loadingEuler;

	public MyUtils.DelVoid onFinalMessage;

	private void Awake() {
		instance = this;
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		messagesText = transform.Find("Message").GetComponent<Text>();

		loadingTransform = transform.Find("Loading");
		loadingEuler = Vector3.zero;

		ClearMessages();

		Hide_Instance();
	}

	private void Update() {
		// Turns 360 degrees per second of real time, whatever the frame rate.
		loadingEuler.z += 360f * Time.deltaTime;
		loadingTransform.localEulerAngles = loadingEuler;
	}

	private void Show_Instance(string message, MyUtils.DelVoid onFinalMessage) {
		gameObject.SetActive(true);
		this.onFinalMessage = onFinalMessage;

		instance.messagesText.font = Localization.GetFont();
		instance.messagesText.text = message;
	}

	public static void FinalMessage(string message) {
		Window_LoadingMessages.Hide();
		// With no message, the stored callback runs at once, if one is set. Otherwise the callback
		// goes to the info dialog with the message.
		if (message == null) {
			if (instance.onFinalMessage != null)
				instance.onFinalMessage();
		} else {
			Window_InfoDialog.Show(message, instance.onFinalMessage);
		}
	}

	public static void ClearMessages() {
		instance.messagesText.text = string.Empty;
	}

	public static void AddMessage(string message) {
		// Each message starts on a new line, so the first one after ClearMessages is preceded by
		// an empty line.
		instance.messagesText.text += "\n" + message;
	}

	public static void Hide() {
		instance.Hide_Instance();
	}

	void Hide_Instance() {
		gameObject.SetActive(false);
	}

	public static void Show(string message, MyUtils.DelVoid onFinalMessage = null) {
		instance.Show_Instance(message, onFinalMessage);
	}

	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}

	bool IsVisible() {
		return gameObject.activeSelf;
	}
}

/*
 * Keeps the back and select hint labels localized and their icons matched to the current input
 * device. Both refresh once at startup, again on each language or input change, and both handlers
 * are removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Window_Controls : MonoBehaviour {

	/// <summary>
	/// Stored so that OnDestroy removes the exact delegate instance it added. A new lambda would
	/// not unsubscribe.
	/// </summary>
	private Action onLocalize;

	private void OnChangeInput() {
		transform.Find("Icon_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
		transform.Find("Icon_Select").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
	}

	private void Awake() {

		onLocalize = () => {
			transform.Find("Label_Back").GetComponent<Text>().font = Localization.GetFont();
			transform.Find("Label_Select").GetComponent<Text>().font = Localization.GetFont();

			transform.Find("Label_Back").GetComponent<Text>().text = Localization.GetString(Localization.Key.Button_Back).ToUpper();
			transform.Find("Label_Select").GetComponent<Text>().text = Localization.GetString(Localization.Key.Button_Select).ToUpper();
		};
		// Runs once immediately, because the event only fires on later changes.
		onLocalize();

		Localization.onChangeLanguage += onLocalize;
	}

	private void Start() {
		InputHandler.onChangeInput += OnChangeInput;
		OnChangeInput();
	}

	private void OnDestroy() {
		Localization.onChangeLanguage -= onLocalize;
		InputHandler.onChangeInput -= OnChangeInput;
	}

}

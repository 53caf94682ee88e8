/*
 * A scrollable option picker. Show_Instance resizes the window, scrollbar and content area from a
 * size (510x555 when zero) and positions the window. It then destroys rows left from the previous
 * call and creates one row from pfMisc_PickOption_Item per Option, stacked 25 units apart.
 * Clicking a row hides the window and passes that Option to the callback. The close button, wired
 * once in Awake, hides the window and runs whichever cancelFunc the latest Show stored. After the
 * rows are built, the scroll offset is clamped so the list does not scroll past its end, and reset
 * to the top when everything fits.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CodeMonkey.Utils;

public class Misc_PickOption : MonoBehaviour {

	public static Misc_PickOption instance;

	/// <summary>
	/// Row prefab. Each instance needs a "Name" Text child and a "Button" child with a Button_UI.
	/// </summary>
	public Transform pfMisc_PickOption_Item;

	/// <summary>
	/// Replaced on each Show and read by the close-button handler set up in Awake.
	/// </summary>
	System.Action cancelFunc;

	private void Awake() {
		instance = this;

		UICanvas.Center(transform);
		
		transform.Find("Title").Find("DragArea").GetComponent<Button_Drag>().MouseDownOnceFunc = () => {
			Window_Handler.SendToTop(transform);
		};
		transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => {
			transform.Find("CloseBtn").GetComponent<Button_UI>().Manual_OnPointerExit();
			Hide_Instance();
			if (cancelFunc != null) {
				cancelFunc();
			}
		};

		Hide_Instance();
	}

	public void Event_Callback(myNameSpace.Event_Trigger trigger, System.Object obj) {
		if (!gameObject.activeSelf) return;
		switch (trigger) {
			case myNameSpace.Event_Trigger.InputSubmit:
				break;
		}
	}

	void Show_Instance(Option[] options, Callback callback, string title, System.Action cancelFunc, PositionType positionType, Vector2 pos, Vector2 size) {
		instance.gameObject.SetActive(true);

		// A zero size selects the default 510x555.
		if (size == Vector2.zero) {
			size = new Vector2(510, 555);
		}
		
		GetComponent<RectTransform>().sizeDelta = size;

		// The scrollbar is 80 shorter than the window; the container is 25 narrower and 50
		// shorter. The default size gives a scrollbar of 8x475 and a container of 485x505.
		transform.Find("Scrollbar").GetComponent<RectTransform>().sizeDelta = new Vector2(8f, size.y - 80);
		transform.Find("Container").GetComponent<RectTransform>().sizeDelta = new Vector2(size.x - 25, size.y - 50);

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

		// Null or empty titles fall back to the default, which also covers Show's "" default.
		if (title == null || title == string.Empty) {
			title = "PICK OPTION";
		}

		transform.Find("Title").GetComponent<Text>().text = title;

		this.cancelFunc = cancelFunc;

		Transform containerTrs = transform.Find("Container").Find("Container");
		// Destroy takes effect at the end of the frame, so the old rows linger for the rest of
		// this call but are never reused.
		foreach(Transform child in containerTrs) {
			GameObject.Destroy(child.gameObject);
		}

		// Rows are 20 high and spaced 25 apart. Row i sits at y = -25*i, so the third row is at
		// -50.
		float itemHeight = 20f;
		float itemPaddingHeight = itemHeight + 5;
		for (int i = 0; i < options.Length; i++) {
			Option option = options[i];
			Transform itemTrs = Instantiate(pfMisc_PickOption_Item);
			itemTrs.SetParent(containerTrs, false);
			itemTrs.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -itemPaddingHeight * i);
			itemTrs.GetComponent<RectTransform>().sizeDelta = new Vector2(transform.Find("Container").GetComponent<RectTransform>().sizeDelta.x, itemHeight);

			itemTrs.Find("Name").GetComponent<Text>().text = option.Name;
			// option is declared inside the loop, so each button captures its own Option.
			itemTrs.Find("Button").GetComponent<Button_UI>().ClickFunc = () => {
				Hide_Instance();
				callback(option);
			};
		}

		RectTransform containerRectTrs = containerTrs.GetComponent<RectTransform>();
		// The content height is 25 per option, so 30 options give 750.
		containerRectTrs.sizeDelta = new Vector3(transform.Find("Container").GetComponent<RectTransform>().sizeDelta.x, itemPaddingHeight * options.Length);

		// If less content remains below the current offset than the view height, the offset is
		// pulled back so the last row ends at the view's bottom. With an offset of 600, 30 rows
		// (750) and a 505 view, 750 - 600 = 150 < 505, so the offset becomes 245.
		if (itemPaddingHeight * options.Length - containerRectTrs.anchoredPosition.y < transform.Find("Container").GetComponent<RectTransform>().sizeDelta.y) {
			containerRectTrs.anchoredPosition = new Vector2(containerRectTrs.anchoredPosition.x, itemPaddingHeight * options.Length - transform.Find("Container").GetComponent<RectTransform>().sizeDelta.y);
		}

		// When the content fits, the clamp above may have produced a negative offset. Setting it
		// to 0 shows the list from the top.
		if (containerRectTrs.sizeDelta.y <= transform.Find("Container").GetComponent<RectTransform>().sizeDelta.y) {
			// Content fits, reset scroll position
			containerRectTrs.anchoredPosition = new Vector2(containerRectTrs.anchoredPosition.x, 0);
		}

		transform.Find("Scrollbar").gameObject.SetActive(true);

		SendToTop_Instance();
	}

	public void SendToTop_Instance() {
		Window_Handler.SendToTop(transform);
	}

	public static void SendToTop() {
		instance.SendToTop_Instance();
	}

	public static void Show(Option[] options, Callback callback, string title = "", System.Action cancelFunc = null, PositionType positionType = PositionType.Relative, Vector2 pos = default(Vector2), Vector2 size = default(Vector2)) {
		instance.Show_Instance(options, callback, title, cancelFunc, positionType, pos, size);
	}

	public static void Hide() {
		instance.Hide_Instance();
	}

	void Hide_Instance() {
		instance.gameObject.SetActive(false);
	}

	public static bool IsVisible() {
		return instance == null || instance.gameObject.activeSelf;
	}

	/// <summary>
	/// value is the payload returned to the callback; Name is the row label. The one-argument
	/// constructor calls value.ToString(), so it needs a non-null value.
	/// </summary>
	public struct Option {
		public object value;
		public string Name;

		public Option(object value, string Name) {
			this.value = value;
			this.Name = Name;
		}

		public Option(object value) {
			this.value = value;
			this.Name = value.ToString();
		}
	}

	/// <summary>
	/// Callback 
	/// </summary>
	public delegate void Callback(Option option);
	public enum PositionType {
		Absolute,
		Relative,
		MouseRelative,
	}
}

/*
 * A Unity UI window lets the user mark a rectangle of texture pixels and hands the result to a
 * save callback. The static Show overloads forward to the one instance recorded in Awake: one
 * starts empty and asks for two clicks (lower-left corner, then upper-right), the other starts
 * from fractional coordinates and goes straight to editing. Awake wires every handler once:
 * buttons for typing each value, four draggable corner handles, and click and hover handlers on
 * the image. All of them share the corner fields, the click-state counter and the displayed size,
 * and after each change they refresh both the labels and the outline.
 */
using System;
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Script for the UI window to edit material's UV coords

public class UIUVCoords : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the static Show and Hide work only after this component has woken up.
	/// </summary>
	private static UIUVCoords instance;
	private Camera uiCamera;
	/// <summary>
	/// Receives x0, y0, x1, y1 in texture pixels when Save is pressed; OnCancel is called by the
	/// close button.
	/// </summary>
	private Action<int ,int ,int ,int> OnSave;
	private Action OnCancel;
	private Texture2D texture;
	/// <summary>
	/// Selection corners in texture pixels. A completed two-click pick or a released drag leaves x0
	/// &lt;= x1 and y0 &lt;= y1. Typed values are stored as entered, with no reordering or
	/// clamping.
	/// </summary>
	private int x0, y0;
	private int x1, y1;
	/// <summary>
	/// 0 means waiting for the first image click, 1 means waiting for the second click (hovering
	/// shows a preview), and 2 or more means the rectangle is set. Image clicks keep incrementing
	/// it but change nothing once it reaches 2; only Show resets it.
	/// </summary>
	private int state;

	/// <summary>
	/// Size of the displayed texture in UI units. Awake sets it to 800 x 800, and each Show
	/// recomputes it with GetSquareTextureSize.
	/// </summary>
	private float squareTextureWidth, squareTextureHeight;

	/// <summary>
	/// Applied to the window's RectTransform in Awake.
	/// </summary>
	public Vector2 anchoredPosition;

	private void Awake(){
		instance = this;
		GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
		Transform uvCoordsInspector = transform.Find("Inspector");
		// Copies the x0 button and label down in 20-unit steps, one row per value; the copies are
		// later found by the names given here.
		MyUtils.CloneTransform(uvCoordsInspector.Find("x0Btn"), "y0Btn", new Vector2(3, -33));
		MyUtils.CloneTransform(uvCoordsInspector.Find("x0Btn"), "x1Btn", new Vector2(3, -53));
		MyUtils.CloneTransform(uvCoordsInspector.Find("x0Btn"), "y1Btn", new Vector2(3, -73));
		MyUtils.CloneTransform(uvCoordsInspector.Find("x0Btn"), "widthBtn", new Vector2(3, -93));
		MyUtils.CloneTransform(uvCoordsInspector.Find("x0Btn"), "heightBtn", new Vector2(3, -113));
		Transform x0Text = uvCoordsInspector.Find("x0");
		Transform y0Text = MyUtils.CloneTransform(x0Text, "y0", new Vector2(11, -33));
		Transform x1Text = MyUtils.CloneTransform(x0Text, "x1", new Vector2(11, -53));
		Transform y1Text = MyUtils.CloneTransform(x0Text, "y1", new Vector2(11, -73));
		Transform widthText = MyUtils.CloneTransform(x0Text, "width", new Vector2(11, -93));
		Transform heightText = MyUtils.CloneTransform(x0Text, "height", new Vector2(11, -113));
		// Each value button opens Misc_InputText pre-filled with the current value, writes the
		// entered number back to its field, then redraws the labels and outline.
		uvCoordsInspector.Find("x0Btn").GetComponent<Button_UI>().ClickFunc = () => {
			Misc_InputText.Show(x0, (int _i) => {
				x0 = _i;
				RefreshUVCoords(x0, y0, x1, y1);
				RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
			}, "x0");
		};
		uvCoordsInspector.Find("y0Btn").GetComponent<Button_UI>().ClickFunc = () => {
			Misc_InputText.Show(y0, (int _i) => {
				y0 = _i;
				RefreshUVCoords(x0, y0, x1, y1);
				RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
			}, "y0");
		};
		uvCoordsInspector.Find("x1Btn").GetComponent<Button_UI>().ClickFunc = () => {
			Misc_InputText.Show(x1, (int _i) => {
				x1 = _i;
				RefreshUVCoords(x0, y0, x1, y1);
				RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
			}, "x1");
		};
		uvCoordsInspector.Find("y1Btn").GetComponent<Button_UI>().ClickFunc = () => {
			Misc_InputText.Show(y1, (int _i) => {
				y1 = _i;
				RefreshUVCoords(x0, y0, x1, y1);
				RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
			}, "y1");
		};
		// Width is edited by moving x1 relative to x0: with x0 = 10, entering 32 sets x1 = 42. The
		// height button does the same with y0 and y1.
		uvCoordsInspector.Find("widthBtn").GetComponent<Button_UI>().ClickFunc = () => {
			int width = (x1 - x0);
			Misc_InputText.Show(width, (int _i) => {
				x1 = x0 + _i;
				RefreshUVCoords(x0, y0, x1, y1);
				RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
			}, Localization.GetString(Localization.Key.Width));
		};
		uvCoordsInspector.Find("heightBtn").GetComponent<Button_UI>().ClickFunc = () => {
			int height = (y1 - y0);
			Misc_InputText.Show(height, (int _i) => {
				y1 = y0 + _i;
				RefreshUVCoords(x0, y0, x1, y1);
				RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
			}, Localization.GetString(Localization.Key.Height));
		};

		// Fills the labels with the starting values before any Show.
		RefreshUVCoords(x0, y0, x1, y1);

		squareTextureWidth = 800;
		squareTextureHeight = 800;

		// A dragged handle can cross the opposite edge, so on release the pairs are swapped back
		// into order: dragging LowerLeft to x0 = 50 while x1 = 20 leaves x0 = 20, x1 = 50.
		Action onMouseUp = () => {
			if (x1 < x0) {
				int y = x0;
				x0 = x1;
				x1 = y;
			}
			if (y1 < y0) {
				int y = y0;
				y0 = y1;
				y1 = y;
			}
			RefreshUVCoords(x0, y0, x1, y1);
			RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
		};

		// Maps the mouse to a texture pixel. Local coordinates have their origin at the window
		// centre, so adding half the displayed size moves the origin to the lower-left; the result
		// is then scaled to texture pixels. For an 800-unit display of a 256-pixel texture, local
		// x = 0 gives 400, which becomes 400 / 800 * 256 = 128, then 127 after the -1. The result
		// is clamped to 0..size-1.
		Func<Vector2> GetTextureXY = () => {
			Vector3 mousePosition = uiCamera.ScreenToWorldPoint(Input.mousePosition);
			Vector3 localPos = transform.InverseTransformPoint(mousePosition);
			Vector2 localPosMapped = new Vector2(squareTextureWidth / 2f + localPos.x, squareTextureHeight / 2f + localPos.y);
			int _x0 = Mathf.RoundToInt(localPosMapped.x / squareTextureWidth * texture.width)-1;
			int _y0 = Mathf.RoundToInt(localPosMapped.y / squareTextureHeight * texture.height)-1;
			if (_x0 >= texture.width) {
				_x0 = texture.width - 1;
			}
			if (_y0 >= texture.height) {
				_y0 = texture.height - 1;
			}
			if (_x0 < 0) {
				_x0 = 0;
			}
			if (_y0 < 0) {
				_y0 = 0;
			}
			return new Vector2(_x0, _y0);
		};

		// Selection Squares
		{
			// Each handle block has its own dragging flag captured by its closures, so only the
			// pressed handle follows the mouse until its button is released.
			bool dragging = false;
			string name = "LowerLeft";
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseDownOnceFunc = () => {
				dragging = true;
			};
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseUpFunc = () => {
				dragging = false;
				onMouseUp();
			};
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseUpdate = () => {
				if (dragging) {
					Vector2 coord = GetTextureXY();
					x0 = (int)coord.x;
					y0 = (int)coord.y;
					RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
					RefreshUVCoords(x0, y0, x1, y1);
				}
			};
		}
		{
			bool dragging = false;
			// LowerRight moves x1 and y0, UpperLeft moves x0 and y1, UpperRight moves x1 and y1,
			// and LowerLeft moves x0 and y0.
			string name = "LowerRight";
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseDownOnceFunc = () => {
				dragging = true;
			};
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseUpFunc = () => {
				dragging = false;
				onMouseUp();
			};
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseUpdate = () => {
				if (dragging) {
					Vector2 coord = GetTextureXY();
					x1 = (int)coord.x;
					y0 = (int)coord.y;
					RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
					RefreshUVCoords(x0, y0, x1, y1);
				}
			};
		}
		{
			bool dragging = false;
			string name = "UpperLeft";
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseDownOnceFunc = () => {
				dragging = true;
			};
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseUpFunc = () => {
				dragging = false;
				onMouseUp();
			};
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseUpdate = () => {
				if (dragging) {
					Vector2 coord = GetTextureXY();
					x0 = (int)coord.x;
					y1 = (int)coord.y;
					RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
					RefreshUVCoords(x0, y0, x1, y1);
				}
			};
		}
		{
			bool dragging = false;
			string name = "UpperRight";
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseDownOnceFunc = () => {
				dragging = true;
			};
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseUpFunc = () => {
				dragging = false;
				onMouseUp();
			};
			transform.Find("Selection").Find(name).GetComponent<Button_UI>().MouseUpdate = () => {
				if (dragging) {
					Vector2 coord = GetTextureXY();
					x1 = (int)coord.x;
					y1 = (int)coord.y;
					RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
					RefreshUVCoords(x0, y0, x1, y1);
				}
			};
		}
		// Uses the same pixel mapping as GetTextureXY, but reads the event's position and clamps
		// with Mathf.Clamp.
		transform.Find("Image").GetComponent<Button_UI>().OnPointerClickFunc = delegate (PointerEventData e) {
			Vector3 mousePosition = uiCamera.ScreenToWorldPoint(e.position);
			Vector3 localPos = transform.InverseTransformPoint(mousePosition);
			Vector2 localPosMapped = new Vector2(squareTextureWidth / 2f + localPos.x, squareTextureHeight / 2f + localPos.y);
			int _x0 = Mathf.Clamp(Mathf.RoundToInt(localPosMapped.x / squareTextureWidth * texture.width)-1, 0, texture.width - 1);
			int _y0 = Mathf.Clamp(Mathf.RoundToInt(localPosMapped.y / squareTextureHeight * texture.height)-1, 0, texture.height - 1);
			// The first click stores one corner and only updates the labels. The outline appears
			// once hovering in state 1 redraws it. The state == 0 branch leaves state unchanged,
			// so at most one branch runs per click.
			if (state == 0) { // Picking lower left corner
				x0 = _x0;
				y0 = _y0;
				RefreshUVCoords(x0, y0, x1, y1);
				SetMessage("PICK\nUPPER RIGHT\nCORNER");
			}
			// The second click orders the corners and turns on raycasts for the corner handles so
			// they can be dragged from now on.
			if (state == 1) { // Picking upper right corner
				x1 = _x0;
				y1 = _y0;
				if (x1 < x0) {
					int y = x0;
					x0 = x1;
					x1 = y;
				}
				if (y1 < y0) {
					int y = y0;
					y0 = y1;
					y1 = y;
				}
				transform.Find("Selection").Find("LowerLeft").GetComponent<Image>().raycastTarget = true;
				transform.Find("Selection").Find("UpperLeft").GetComponent<Image>().raycastTarget = true;
				transform.Find("Selection").Find("UpperRight").GetComponent<Image>().raycastTarget = true;
				transform.Find("Selection").Find("LowerRight").GetComponent<Image>().raycastTarget = true;
				RefreshUVCoords(x0, y0, x1, y1);
				RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
				SetMessage(string.Empty);
			}
			// Advanced after the branches so that the next click sees the new stage.
			state++;
		};
		// While waiting for the second corner, draws the outline from the stored first corner to
		// the cursor without storing the cursor position; RefreshUVSelectionSquare orders its own
		// copies of the values.
		transform.Find("Image").GetComponent<Button_UI>().MouseUpdate = () => {
			if (state == 1){
				Vector2 coord = GetTextureXY();
				RefreshUVSelectionSquare(x0, y0, (int)coord.x, (int)coord.y, texture.width, texture.height);
			}
		};
		SetMessage(string.Empty);

		transform.Find("Inspector").Find("CloseBtn").GetComponent<Button_UI>().triggerMouseOutFuncOnClick = true;
		// Closing hides the window before calling OnCancel, so the callback may call Show again.
		transform.Find("Inspector").Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => {
			Hide_Instance();
			OnCancel();
		};
		transform.Find("Inspector").Find("SaveBtn").GetComponent<Button_UI>().triggerMouseOutFuncOnClick = true;
		// If the InvertH toggle is on, x0 and x1 are swapped before the callback, so the saved
		// range runs right to left. The swap also stays in the fields.
		transform.Find("Inspector").Find("SaveBtn").GetComponent<Button_UI>().ClickFunc = () => {
			Hide_Instance();
			if (uvCoordsInspector.Find("InvertH").GetComponent<Button_Toggle>().GetState()) {
				int swap = x0;
				x0 = x1;
				x1 = swap;
			}
			OnSave(x0, y0, x1, y1);
		};
		// After all handlers are wired, the window starts hidden until Show is called.
		Hide_Instance();
	}

	/// <summary>
	/// Works from its parameters rather than the fields. Width and height show as negative when
	/// typed values are out of order.
	/// </summary>
	private void RefreshUVCoords (int x0, int y0, int x1, int y1) {
		Transform uvCoordsInspector = transform.Find("Inspector");
		uvCoordsInspector.Find("x0").GetComponent<Text>().text = $"x0: {x0}px";
		uvCoordsInspector.Find("y0").GetComponent<Text>().text = $"y0: {y0}px";
		uvCoordsInspector.Find("x1").GetComponent<Text>().text = $"x1: {x1}px";
		uvCoordsInspector.Find("y1").GetComponent<Text>().text = $"y1: {y1}px";
		var width = x1 - x0;
		var height = y1 - y0;
		uvCoordsInspector.Find("width").GetComponent<Text>().text = $"{Localization.GetString(Localization.Key.Width)}: {width}px";
		uvCoordsInspector.Find("height").GetComponent<Text>().text = $"{Localization.GetString(Localization.Key.Height)}: {height}px";
	}

	/// <summary>
	/// Orders copies of the corners, scales pixels to display units and subtracts the centre,
	/// because anchored positions are relative to the image centre. With a 256-pixel texture at 800
	/// units, x0 = 64 gives 200, then -200. The Left and Down edges are anchored at corner A and
	/// the Right and Up edges at corner B, each 1 unit thick. Calling this also reactivates the
	/// Selection object.
	/// </summary>
	private void RefreshUVSelectionSquare (int x0, int y0, int x1, int y1, int textureWidth, int textureHeight) {
		if (x1 < x0) {
			int y = x0;
			x0 = x1;
			x1 = y;
		}
		if (y1 < y0) {
			int y = y0;
			y0 = y1;
			y1 = y;
		}
		Vector2 texturePosA = new Vector2(x0 * 1f / textureWidth * squareTextureWidth, y0 * 1f / textureHeight * squareTextureHeight);
		Vector2 texturePosB = new Vector2(x1 * 1f / textureWidth * squareTextureWidth, y1 * 1f / textureHeight * squareTextureHeight);
		Vector2 textureCenter = new Vector2(squareTextureWidth / 2f, squareTextureHeight / 2f);
		transform.Find("Selection").gameObject.SetActive(true);
		transform.Find("Selection").Find("Left").GetComponent<RectTransform>().anchoredPosition = texturePosA - textureCenter;
		transform.Find("Selection").Find("Down").GetComponent<RectTransform>().anchoredPosition = texturePosA - textureCenter;
		transform.Find("Selection").Find("Right").GetComponent<RectTransform>().anchoredPosition = texturePosB - textureCenter;
		transform.Find("Selection").Find("Up").GetComponent<RectTransform>().anchoredPosition = texturePosB - textureCenter;
		float width = Mathf.Abs(texturePosB.x - texturePosA.x);
		float height = Mathf.Abs(texturePosB.y - texturePosA.y);
		transform.Find("Selection").Find("Left").GetComponent<RectTransform>().sizeDelta = new Vector2(1, height);
		transform.Find("Selection").Find("Right").GetComponent<RectTransform>().sizeDelta = new Vector2(1, height);
		transform.Find("Selection").Find("Down").GetComponent<RectTransform>().sizeDelta = new Vector2(width, 1);
		transform.Find("Selection").Find("Up").GetComponent<RectTransform>().sizeDelta = new Vector2(width, 1);
		transform.Find("Selection").Find("LowerLeft").GetComponent<RectTransform>().anchoredPosition = new Vector2(texturePosA.x, texturePosA.y) - textureCenter;
		transform.Find("Selection").Find("UpperLeft").GetComponent<RectTransform>().anchoredPosition = new Vector2(texturePosA.x, texturePosB.y) - textureCenter;
		transform.Find("Selection").Find("UpperRight").GetComponent<RectTransform>().anchoredPosition = new Vector2(texturePosB.x, texturePosB.y) - textureCenter;
		transform.Find("Selection").Find("LowerRight").GetComponent<RectTransform>().anchoredPosition = new Vector2(texturePosB.x, texturePosA.y) - textureCenter;
	}

	private void SetMessage (string message) {
		transform.Find("Inspector").Find("Message").GetComponent<Text>().text = message;
	}

	/// <summary>
	/// Fits the texture into an 800-unit box while keeping its aspect ratio: 512 x 256 gives width
	/// 800 and a ratio of 2, so height is 400; 256 x 512 gives 400 x 800.
	/// </summary>
	private void GetSquareTextureSize (float textureWidth, float textureHeight, out float width, out float height) {
		float squarePixels = 800f; //Square pixel width and height
		if (textureWidth == textureHeight){
			width = squarePixels;
			height = squarePixels;
		} else if (textureWidth > textureHeight) {
			width = squarePixels;
			float widthHeightFraction = textureWidth / textureHeight;
			height = squarePixels / widthHeightFraction;
		} else {
			height = squarePixels;
			float heightWidthFraction = textureHeight / textureWidth;
			width = squarePixels / heightWidthFraction;
		}
	}

	/// <summary>
	/// Starts a fresh pick: the corners are zeroed, state is set to 0, and the outline is hidden.
	/// The corner handles stop catching pointer events until the second corner is chosen.
	/// </summary>
	private void Show_Instance (Camera uiCamera, Texture2D texture, Action<int ,int ,int ,int> OnSave, Action OnCancel) {
		gameObject.SetActive(true);
		this.uiCamera = uiCamera;
		this.texture = texture;
		this.OnSave = OnSave;
		this.OnCancel = OnCancel;
		Image image = transform.Find("Image").GetComponent<Image>();
		// A new sprite covering the whole texture, with a centre pivot, is created on every Show.
		image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
		GetSquareTextureSize(texture.width, texture.height, out squareTextureWidth, out squareTextureHeight);
		image.GetComponent<RectTransform>().sizeDelta = new Vector2(squareTextureWidth, squareTextureHeight);
		transform.Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(squareTextureWidth, squareTextureHeight);
		x0=y0=x1=y1 = 0;
		state = 0;
		transform.Find("Selection").gameObject.SetActive(false);
		transform.Find("Selection").Find("LowerLeft").GetComponent<Image>().raycastTarget = false;
		transform.Find("Selection").Find("UpperLeft").GetComponent<Image>().raycastTarget = false;
		transform.Find("Selection").Find("UpperRight").GetComponent<Image>().raycastTarget = false;
		transform.Find("Selection").Find("LowerRight").GetComponent<Image>().raycastTarget = false;
		SetMessage("PICK\nLOWER LEFT\nCORNER");
	}
	
	/// <summary>
	/// Starts in edit mode from fractions of the texture size. State 2 makes image clicks do
	/// nothing, so changes come only from handles or typed values.
	/// </summary>
	private void Show_Instance (Camera uiCamera, Texture2D texture, float _x0, float _y0, float _x1, float _y1, Action<int ,int ,int ,int> OnSave, Action OnCancel) {
		gameObject.SetActive(true);
		this.uiCamera = uiCamera;
		this.texture = texture;
		this.OnSave = OnSave;
		this.OnCancel = OnCancel;
		Image image = transform.Find("Image").GetComponent<Image>();
		image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
		GetSquareTextureSize(texture.width, texture.height, out squareTextureWidth, out squareTextureHeight);
		image.GetComponent<RectTransform>().sizeDelta = new Vector2(squareTextureWidth, squareTextureHeight);
		transform.Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(squareTextureWidth, squareTextureHeight);
		// Fractions are floored, not clamped: 0.25 of a 256-pixel width gives 64.
		x0 = Mathf.FloorToInt(_x0 * texture.width);
		y0 = Mathf.FloorToInt(_y0 * texture.height);
		x1 = Mathf.FloorToInt(_x1 * texture.width);
		y1 = Mathf.FloorToInt(_y1 * texture.height);
		state = 2;
		transform.Find("Selection").Find("LowerLeft").GetComponent<Image>().raycastTarget = true;
		transform.Find("Selection").Find("UpperLeft").GetComponent<Image>().raycastTarget = true;
		transform.Find("Selection").Find("UpperRight").GetComponent<Image>().raycastTarget = true;
		transform.Find("Selection").Find("LowerRight").GetComponent<Image>().raycastTarget = true;
		RefreshUVCoords(x0, y0, x1, y1);
		RefreshUVSelectionSquare(x0, y0, x1, y1, texture.width, texture.height);
		SetMessage(string.Empty);
	}

	/// <summary>
	/// Static entry points forward to the instance recorded in Awake.
	/// </summary>
	public static void Show (Camera uiCamera, Texture2D texture, Action<int ,int ,int ,int> OnSave, Action OnCancel) {
		instance.Show_Instance(uiCamera, texture, OnSave, OnCancel);
	}

	public static void Show(Camera uiCamera, Texture2D texture, float _x0, float _y0, float _x1, float _y1, Action<int ,int ,int ,int> OnSave, Action OnCancel) {
		instance.Show_Instance(uiCamera, texture, _x0, _y0, _x1, _y1, OnSave, OnCancel);
	}

	private void Hide_Instance () {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides without calling OnCancel or OnSave.
	/// </summary>
	public static void Hide () {
		instance.Hide_Instance();
	}

}

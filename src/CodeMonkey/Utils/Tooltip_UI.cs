using System;
using UnityEngine;
using UnityEngine.UI;

namespace CodeMonkey.Utils {

    /// <summary>
    /// One tooltip under the UI canvas, shown while the mouse is over an object given a tip. Its
    /// text is read from the tip's function every frame while shown.
    /// </summary>
    public class Tooltip_UI : MonoBehaviour {

        private const float padding = 8f;

        private static Tooltip_UI instance;

        private Func<string> getTooltipTextFunc;
        private Vector2 offset;

        public static void AddTip(Transform transform, string tooltipText, Vector2 offset = default) {
            AddTip(transform, () => tooltipText, offset);
        }

        public static void AddTip(UI_Bar uiBar, Func<string> getTooltipTextFunc) {
            AddTip(uiBar.gameObject.transform, getTooltipTextFunc);
        }

        /// <summary>
        /// Uses the object's Button_UI, adding one if needed. Adding a tip again replaces the
        /// previous one.
        /// </summary>
        public static void AddTip(Transform transform, Func<string> getTooltipTextFunc, Vector2 offset = default) {
            Button_UI buttonUI = transform.GetComponent<Button_UI>();
            if (buttonUI == null) buttonUI = transform.gameObject.AddComponent<Button_UI>();
            buttonUI.MouseOverOnceTooltipFunc = () => ShowTooltip_Static(getTooltipTextFunc, offset);
            buttonUI.MouseOutOnceTooltipFunc = HideTooltip_Static;
        }

        public static void ShowTooltip_Static(Func<string> getTooltipTextFunc, Vector2 offset = default) {
            if (instance == null) {
                instance = CreateTooltipObject("Tooltip_UI").AddComponent<Tooltip_UI>();
            }
            instance.Show(getTooltipTextFunc, offset);
        }

        public static void HideTooltip_Static() {
            if (instance != null) instance.gameObject.SetActive(false);
        }

        /// <summary>
        /// An inactive object under the UI canvas with a "background" Image and a "text" Text.
        /// </summary>
        internal static GameObject CreateTooltipObject(string name) {
            GameObject gameObject = new GameObject(name, typeof(RectTransform));
            gameObject.transform.SetParent(UICanvas.uiContainer, false);
            gameObject.SetActive(false);
            Image background = new GameObject("background", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            background.transform.SetParent(gameObject.transform, false);
            background.sprite = Assets.i.s_White;
            background.color = new Color(0f, 0f, 0f, .85f);
            background.raycastTarget = false;
            Text text = new GameObject("text", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            text.transform.SetParent(gameObject.transform, false);
            text.color = Color.white;
            text.fontSize = 20;
            text.alignment = TextAnchor.MiddleCenter;
            text.horizontalOverflow = HorizontalWrapMode.Overflow;
            text.raycastTarget = false;
            return gameObject;
        }

        /// <summary>
        /// Sets the text, fits the background around it and places the object at the mouse.
        /// </summary>
        internal static void Refresh(GameObject gameObject, string tooltipText, Vector2 offset) {
            Text text = gameObject.transform.Find("text").GetComponent<Text>();
            text.text = tooltipText;
            Vector2 textSize = new Vector2(text.preferredWidth, text.preferredHeight);
            text.GetComponent<RectTransform>().sizeDelta = textSize;
            gameObject.transform.Find("background").GetComponent<RectTransform>().sizeDelta = textSize + new Vector2(padding, padding) * 2f;
            Vector2 screenCenter = new Vector2(Screen.width, Screen.height) * .5f;
            gameObject.GetComponent<RectTransform>().anchoredPosition = (Vector2)Input.mousePosition - screenCenter + offset;
        }

        private void Show(Func<string> getTooltipTextFunc, Vector2 offset) {
            this.getTooltipTextFunc = getTooltipTextFunc;
            this.offset = offset;
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
            Refresh(gameObject, getTooltipTextFunc(), offset);
        }

        private void Update() {
            Refresh(gameObject, getTooltipTextFunc(), offset);
        }
    }
}

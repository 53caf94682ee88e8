/*
 * Creates a GameObject holding a RectTransform and an Image and parents it to parent while keeping
 * local values. It then sets the size, anchored position, sprite and tint, and the public fields
 * expose these parts for later changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CodeMonkey.Utils {

    /// <summary>
    /// A UI Image object.
    /// </summary>
    public class UI_Sprite {

        public GameObject gameObject;
        public Image image;
        public RectTransform rectTransform;

        public UI_Sprite(Transform parent, Sprite sprite, Vector2 anchoredPosition, Vector2 size, Color color) {
            gameObject = new GameObject("UI_Sprite", typeof(RectTransform), typeof(Image));
            rectTransform = gameObject.GetComponent<RectTransform>();
            rectTransform.SetParent(parent, false);
            rectTransform.sizeDelta = size;
            rectTransform.anchoredPosition = anchoredPosition;
            image = gameObject.GetComponent<Image>();
            image.sprite = sprite;
            image.color = color;
        }
    }
}

/*
 * Builds a horizontal bar from RectTransforms under a root object sized to the given size. The
 * fill is a zero-sized pivot at the root's left edge with a full-size "barIn" image shifted right
 * by half the width, so scaling the pivot's x shrinks the fill toward the left edge. Constructor
 * order sets the draw order: outline, then background, then bar, with later siblings drawn on top.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CodeMonkey.Utils {

    /// <summary>
    /// A UI bar: optional outline and background behind a bar that fills from the left.
    /// </summary>
    public class UI_Bar {

        public class Outline {
            public float size = 1f;
            public Color color = Color.black;

            public Outline(float size, Color color) {
                this.size = size;
                this.color = color;
            }
        }

        public GameObject gameObject;
        private RectTransform rectTransform;
        private RectTransform background;
        private RectTransform bar;
        private Image barImage;
        private Vector2 size;

        /// <summary>
        /// A bar with no background, e.g. an overlay on another bar.
        /// </summary>
        public UI_Bar(Transform parent, Vector2 anchoredPosition, Vector2 size, Color barColor, float sizeRatio) {
            // size must be set first, because SetupBackground, SetupBar and AddOutline read the
            // field rather than a parameter.
            this.size = size;
            SetupParent(parent, anchoredPosition, size);
            SetupBar(barColor);
            SetSize(sizeRatio);
        }

        public UI_Bar(Transform parent, Vector2 anchoredPosition, Vector2 size, Color backgroundColor, Color barColor, float sizeRatio = 1f, Outline outline = null) {
            this.size = size;
            SetupParent(parent, anchoredPosition, size);
            if (outline != null) AddOutline(outline);
            SetupBackground(backgroundColor);
            SetupBar(barColor);
            SetSize(sizeRatio);
        }

        private void SetupParent(Transform parent, Vector2 anchoredPosition, Vector2 size) {
            gameObject = new GameObject("UI_Bar", typeof(RectTransform));
            rectTransform = gameObject.GetComponent<RectTransform>();
            // SetParent with false keeps the local values, so sizeDelta and anchoredPosition are
            // measured in the parent's space.
            rectTransform.SetParent(parent, false);
            rectTransform.sizeDelta = size;
            rectTransform.anchoredPosition = anchoredPosition;
        }

        private RectTransform SetupImage(string name, Transform parent, Vector2 anchoredPosition, Vector2 size, Color color) {
            GameObject imageGameObject = new GameObject(name, typeof(RectTransform), typeof(Image));
            RectTransform imageRectTransform = imageGameObject.GetComponent<RectTransform>();
            imageRectTransform.SetParent(parent, false);
            imageRectTransform.sizeDelta = size;
            imageRectTransform.anchoredPosition = anchoredPosition;
            Image image = imageGameObject.GetComponent<Image>();
            image.sprite = Assets.i.s_White;
            image.color = color;
            return imageRectTransform;
        }

        private void SetupBackground(Color backgroundColor) {
            background = SetupImage("background", rectTransform, Vector2.zero, size, backgroundColor);
        }

        private void SetupBar(Color barColor) {
            GameObject barGameObject = new GameObject("bar", typeof(RectTransform));
            bar = barGameObject.GetComponent<RectTransform>();
            bar.SetParent(rectTransform, false);
            bar.sizeDelta = Vector2.zero;
            // Example with size.x = 100 and SetSize(0.5): the pivot sits at x = -50, and barIn's
            // centre at local x = 50 scales to 25, so the fill covers -50 to 0 in the root.
            bar.anchoredPosition = new Vector2(-size.x / 2f, 0);
            barImage = SetupImage("barIn", bar, new Vector2(size.x / 2f, 0), size, barColor).GetComponent<Image>();
        }

        /// <summary>
        /// The outline is drawn behind everything else, outline.size wider on each side.
        /// </summary>
        public void AddOutline(Outline outline) {
            // Example: a size of 100 by 10 with outline.size 2 gives a 104 by 14 image, showing 2
            // units around every side.
            RectTransform outlineRectTransform = SetupImage("outline", rectTransform, Vector2.zero, size + new Vector2(outline.size, outline.size) * 2f, outline.color);
            // Moved to the first child so it stays behind the background and bar even when added
            // after construction.
            outlineRectTransform.SetAsFirstSibling();
        }

        /// <summary>
        /// 0 is empty, 1 is full.
        /// </summary>
        public void SetSize(float sizeNormalized) {
            // The value is not clamped, so a ratio above 1 extends the fill past the right edge.
            bar.localScale = new Vector3(sizeNormalized, 1, 1);
        }

        public void SetColor(Color color) {
            barImage.color = color;
        }

        /// <summary>
        /// With false, pointer events pass through the bar to whatever is behind it.
        /// </summary>
        public void SetRaycastTarget(bool raycastTarget) {
            // Covers every Image under the root, outline and background included.
            foreach (Image image in gameObject.GetComponentsInChildren<Image>()) {
                image.raycastTarget = raycastTarget;
            }
        }
    }
}

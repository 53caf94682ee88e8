/*
 * Creates a root sized to the whole bar, an optional outline image and one zero-width image per
 * colour. SetSizes then gives each segment its width and places it after the previous one,
 * starting at the left edge. The outline is created before the segments, so it is drawn behind
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CodeMonkey.Utils {

    /// <summary>
    /// One bar split into consecutive coloured segments, left to right.
    /// </summary>
    public class UI_BarMultiple {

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
        private RectTransform[] barArr;
        private Vector2 size;

        public UI_BarMultiple(Transform parent, Vector2 anchoredPosition, Vector2 size, Color[] barColorArr, Outline outline) {
            this.size = size;
            gameObject = new GameObject("UI_BarMultiple", typeof(RectTransform));
            rectTransform = gameObject.GetComponent<RectTransform>();
            rectTransform.SetParent(parent, false);
            rectTransform.sizeDelta = size;
            rectTransform.anchoredPosition = anchoredPosition;

            if (outline != null) {
                CreateImage("outline", size + new Vector2(outline.size, outline.size) * 2f, outline.color);
            }

            barArr = new RectTransform[barColorArr.Length];
            for (int i = 0; i < barColorArr.Length; i++) {
                // Segments start with zero width, so nothing shows until SetSizes is called.
                barArr[i] = CreateImage("bar" + i, new Vector2(0, size.y), barColorArr[i]);
            }
        }

        private RectTransform CreateImage(string name, Vector2 sizeDelta, Color color) {
            GameObject imageGameObject = new GameObject(name, typeof(RectTransform), typeof(Image));
            RectTransform imageRectTransform = imageGameObject.GetComponent<RectTransform>();
            imageRectTransform.SetParent(rectTransform, false);
            imageRectTransform.sizeDelta = sizeDelta;
            imageRectTransform.anchoredPosition = Vector2.zero;
            Image image = imageGameObject.GetComponent<Image>();
            image.sprite = Assets.i.s_White;
            image.color = color;
            return imageRectTransform;
        }

        /// <summary>
        /// Each size is the segment's share of the full width, in the order of the colours.
        /// </summary>
        public void SetSizes(float[] sizeArr) {
            // Example with size.x = 200 and sizes {0.25, 0.5}: x starts at -100, segment 0 is 50
            // wide and centred at -75, and segment 1 is 100 wide and centred at 0, leaving x at
            // 50.
            float x = -size.x / 2f;
            for (int i = 0; i < barArr.Length; i++) {
                // Segments without a size get zero width and extra sizes are ignored. Sizes are
                // not normalised, so a total above 1 runs past the right edge.
                float width = i < sizeArr.Length ? sizeArr[i] * size.x : 0f;
                barArr[i].sizeDelta = new Vector2(width, size.y);
                barArr[i].anchoredPosition = new Vector2(x + width / 2f, 0);
                x += width;
            }
        }
    }
}

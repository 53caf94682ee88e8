/*
 * Builds a bar from SpriteRenderers under a root placed at localPosition, each using the s_White
 * sprite and sized through localScale. The fill hangs from a pivot at the left edge, so SetSize
 * scales it toward that edge. The outline, background and fill use sortingOrder - 1, sortingOrder
 * and sortingOrder + 1, so the fill is drawn on top and the outline behind.
 */
using UnityEngine;

namespace CodeMonkey.Utils {

    /// <summary>
    /// A world-space bar: optional outline and background behind a bar that fills from the left.
    /// </summary>
    public class World_Bar {

        public class Outline {
            public float size = 1f;
            public Color color = Color.black;
        }

        public GameObject gameObject;
        private Transform transform;
        private Transform barTransform;
        private SpriteRenderer barSpriteRenderer;

        public static int GetSortingOrder(Vector3 position, int offset, int baseSortingOrder = 5000) {
            return UtilsClass.GetSortingOrder(position, offset, baseSortingOrder);
        }

        public World_Bar(Transform parent, Vector3 localPosition, Vector3 localScale, Color? backgroundColor, Color barColor, float sizeRatio, int sortingOrder, Outline outline = null) {
            gameObject = new GameObject("World_Bar");
            transform = gameObject.transform;
            transform.SetParent(parent, false);
            transform.localPosition = localPosition;

            if (outline != null) {
                // Example: localScale (1, 0.2) with outline.size 0.05 gives an outline scaled 1.1
                // by 0.3.
                CreateSprite("Outline", transform, Vector3.zero, localScale + new Vector3(outline.size, outline.size) * 2f, outline.color, sortingOrder - 1);
            }
            // A null backgroundColor leaves the bar without a background.
            if (backgroundColor != null) {
                CreateSprite("Background", transform, Vector3.zero, localScale, backgroundColor.Value, sortingOrder);
            }

            GameObject barGameObject = new GameObject("Bar");
            barTransform = barGameObject.transform;
            barTransform.SetParent(transform, false);
            // The pivot sits half the bar's x scale left of centre, and BarIn sits the same
            // distance right of the pivot. At size 1 the fill is centred; at 0.5 it covers the
            // left half.
            barTransform.localPosition = new Vector3(-localScale.x / 2f, 0);
            barSpriteRenderer = CreateSprite("BarIn", barTransform, new Vector3(localScale.x / 2f, 0), localScale, barColor, sortingOrder + 1);

            SetSize(sizeRatio);
        }

        private static SpriteRenderer CreateSprite(string name, Transform parent, Vector3 localPosition, Vector3 localScale, Color color, int sortingOrder) {
            GameObject spriteGameObject = new GameObject(name, typeof(SpriteRenderer));
            spriteGameObject.transform.SetParent(parent, false);
            spriteGameObject.transform.localPosition = localPosition;
            spriteGameObject.transform.localScale = localScale;
            SpriteRenderer spriteRenderer = spriteGameObject.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = Assets.i.s_White;
            spriteRenderer.color = color;
            spriteRenderer.sortingOrder = sortingOrder;
            return spriteRenderer;
        }

        /// <summary>
        /// 0 is empty, 1 is full.
        /// </summary>
        public void SetSize(float sizeNormalized) {
            // The value is not clamped, so a value above 1 extends the fill past the right edge.
            barTransform.localScale = new Vector3(sizeNormalized, 1f, 1f);
        }

        public void SetColor(Color color) {
            barSpriteRenderer.color = color;
        }

        public void Show() {
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }

        public void DestroySelf() {
            // Unity's null check is true once the object has been destroyed, for instance along
            // with its scene, so a later call does nothing.
            if (gameObject != null) {
                Object.Destroy(gameObject);
            }
        }
    }
}

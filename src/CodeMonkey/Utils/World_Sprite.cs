/*
 * Wraps a GameObject with a SpriteRenderer so callers can place, recolour, flip, sort, click and
 * destroy a sprite through one object. Every Create overload ends in the constructor, which sets
 * the parent and the local transform before computing the sorting order, since that order comes
 * from the world position. Moving the sprite later does not recompute the order, so a caller that
 * moves it calls SetSortingOrderOffset again.
 */
using System;
using UnityEngine;

namespace CodeMonkey.Utils {

    /// <summary>
    /// A GameObject with a SpriteRenderer placed in the world. Sorting orders passed to Create are
    /// offsets from the position based order (UtilsClass.GetSortingOrder).
    /// </summary>
    public class World_Sprite {

        public GameObject gameObject;
        public Transform transform;
        private SpriteRenderer spriteRenderer;

        /// <summary>
        /// A null color becomes white; this is the only overload that takes a parent, so the
        /// position is relative to it.
        /// </summary>
        public static World_Sprite Create(Transform parent, Vector3 localPosition, Vector3 localScale, Sprite sprite = null, Color? color = null, int sortingOrderOffset = 0) {
            return new World_Sprite(parent, localPosition, localScale, sprite, color ?? Color.white, sortingOrderOffset);
        }

        /// <summary>
        /// With no parent, the position stored as local is the world position.
        /// </summary>
        public static World_Sprite Create(Vector3 worldPosition, Vector3 localScale, Sprite sprite, Color color, int sortingOrderOffset = 0) {
            return new World_Sprite(null, worldPosition, localScale, sprite, color, sortingOrderOffset);
        }

        public static World_Sprite Create(Vector3 worldPosition, Vector3 localScale, Color color, int sortingOrderOffset = 0) {
            // The overloads without a sprite draw Assets.i.s_White tinted by the colour.
            return new World_Sprite(null, worldPosition, localScale, Assets.i.s_White, color, sortingOrderOffset);
        }

        public static World_Sprite Create(Vector3 worldPosition, Vector3 localScale, int sortingOrderOffset) {
            return new World_Sprite(null, worldPosition, localScale, Assets.i.s_White, Color.white, sortingOrderOffset);
        }

        public World_Sprite(Transform parent, Vector3 localPosition, Vector3 localScale, Sprite sprite, Color color, int sortingOrderOffset = 0) {
            gameObject = new GameObject("World_Sprite", typeof(SpriteRenderer));
            transform = gameObject.transform;
            // worldPositionStays false keeps the given values local to the parent, unlike
            // SetParent below.
            transform.SetParent(parent, false);
            transform.localPosition = localPosition;
            transform.localScale = localScale;
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            spriteRenderer.color = color;
            SetSortingOrderOffset(sortingOrderOffset);
        }

        public World_Sprite SetSortingOrderOffset(int sortingOrderOffset) {
            // Recomputes from the current world position, so the result follows wherever the
            // sprite is now.
            return SetSortingOrder(UtilsClass.GetSortingOrder(transform.position, sortingOrderOffset));
        }

        public World_Sprite SetSortingOrder(int sortingOrder) {
            spriteRenderer.sortingOrder = sortingOrder;
            // Returned so that calls can be chained, for example straight after Create.
            return this;
        }

        public void SetSprite(Sprite sprite) {
            spriteRenderer.sprite = sprite;
        }

        public void SetColor(Color color) {
            spriteRenderer.color = color;
        }

        public void SetPosition(Vector3 localPosition) {
            transform.localPosition = localPosition;
        }

        public void SetLocalScale(Vector3 localScale) {
            transform.localScale = localScale;
        }

        public void SetRotation(float rotation) {
            // Rotates about the z axis only; any x or y rotation is reset to 0.
            transform.localEulerAngles = new Vector3(0, 0, rotation);
        }

        /// <summary>
        /// Mirrors through the sign of the local scale.
        /// </summary>
        public void SetFlip(bool flipX, bool flipY) {
            Vector3 localScale = transform.localScale;
            // Mathf.Abs keeps the size and only sets the sign, so repeated calls do not toggle:
            // scale (-2, 3) with SetFlip(false, true) becomes (2, -3), and z is untouched.
            localScale.x = Mathf.Abs(localScale.x) * (flipX ? -1 : 1);
            localScale.y = Mathf.Abs(localScale.y) * (flipY ? -1 : 1);
            transform.localScale = localScale;
        }

        public void SetParent(Transform parent) {
            // Uses the default worldPositionStays true, so the world position is kept and the
            // local position changes.
            transform.SetParent(parent);
        }

        public void SetActive(bool active) {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// Makes the sprite clickable through a BoxCollider2D fitted to it and a Button_Sprite.
        /// </summary>
        public Button_Sprite AddButton(Action clickFunc, Action mouseOverOnceFunc = null, Action mouseOutOnceFunc = null) {
            // Added to an object that already has a SpriteRenderer, a BoxCollider2D takes the
            // sprite's bounds as its size.
            gameObject.AddComponent<BoxCollider2D>();
            Button_Sprite buttonSprite = gameObject.AddComponent<Button_Sprite>();
            buttonSprite.ClickFunc = clickFunc;
            buttonSprite.MouseOverOnceFunc = mouseOverOnceFunc;
            buttonSprite.MouseOutOnceFunc = mouseOutOnceFunc;
            return buttonSprite;
        }

        public void DestroySelf() {
            // Qualified because using System makes a bare Object ambiguous with System.Object.
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}

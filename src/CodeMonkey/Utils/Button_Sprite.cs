/*
 * Polls the mouse every frame and tests the mouse world point against the object's BoxCollider2D
 * box. A change between inside and outside fires the over or out callback. A left press while over
 * fires ClickFunc. A right press starts a drag that reports its start point and the current point
 * on each frame. isMouseOver and isRightDragging carry this state from one frame to the next.
 */
using System;
using UnityEngine;

namespace CodeMonkey.Utils {

    /// <summary>
    /// Mouse callbacks for a world object, tested each frame against the mouse world position
    /// inside the object's BoxCollider2D.
    /// </summary>
    public class Button_Sprite : MonoBehaviour {

        public Action ClickFunc = null;
        public Action MouseOverOnceFunc = null;
        public Action MouseOutOnceFunc = null;
        public Action<Vector3, Vector3> MouseRightDragUpdateFunc = null;
        /// <summary>
        /// Also start a right drag when the mouse enters with the right button already held.
        /// </summary>
        public bool triggerMouseRightDragOnEnter = false;

        private bool isMouseOver;
        private bool isRightDragging;
        private Vector3 rightDragStart;

        private void Update() {
            // With no main camera the whole frame is skipped, and the over and drag states stay as
            // they were.
            if (Camera.main == null) return;
            Vector3 mouseWorldPosition = UtilsClass.GetMouseWorldPosition();
            bool over = IsInside(mouseWorldPosition);

            if (over && !isMouseOver) {
                isMouseOver = true;
                if (MouseOverOnceFunc != null) MouseOverOnceFunc();
                if (triggerMouseRightDragOnEnter && Input.GetMouseButton(1) && !isRightDragging) {
                    StartRightDrag(mouseWorldPosition);
                }
            } else if (!over && isMouseOver) {
                isMouseOver = false;
                if (MouseOutOnceFunc != null) MouseOutOnceFunc();
            }

            if (over) {
                if (Input.GetMouseButtonDown(0)) {
                    if (ClickFunc != null) ClickFunc();
                }
                if (Input.GetMouseButtonDown(1)) {
                    StartRightDrag(mouseWorldPosition);
                }
            }

            // Once a drag has started it goes on after the mouse leaves the box. It ends only when
            // the right button is released, and no callback marks that end.
            if (isRightDragging) {
                if (Input.GetMouseButton(1)) {
                    if (MouseRightDragUpdateFunc != null) MouseRightDragUpdateFunc(rightDragStart, mouseWorldPosition);
                } else {
                    isRightDragging = false;
                }
            }
        }

        private void StartRightDrag(Vector3 mouseWorldPosition) {
            isRightDragging = true;
            rightDragStart = mouseWorldPosition;
        }

        private bool IsInside(Vector3 worldPosition) {
            BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
            if (boxCollider == null || !boxCollider.enabled) return false;
            // Testing in local space makes the check follow the object's position, rotation and
            // scale. Example: with size (2, 1) and offset (0, 0), local (0.9, 0.4) is inside and
            // (1.1, 0) is not. A point on the edge counts as inside.
            Vector3 localPosition = transform.InverseTransformPoint(worldPosition);
            Vector2 half = boxCollider.size * .5f;
            return Mathf.Abs(localPosition.x - boxCollider.offset.x) <= half.x && Mathf.Abs(localPosition.y - boxCollider.offset.y) <= half.y;
        }
    }
}

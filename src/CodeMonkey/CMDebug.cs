using System;
using CodeMonkey.Utils;
using UnityEngine;

namespace CodeMonkey {

    /// <summary>
    /// Debug helpers: world-space text buttons and text popups.
    /// </summary>
    public static class CMDebug {

        /// <summary>
        /// A clickable world-space button: text on a grey box padded around it.
        /// </summary>
        public static World_Sprite Button(Transform parent, Vector3 localPosition, string text, Action clickFunc, int fontSize = 30, float paddingX = 5, float paddingY = 5, int sortingOrder = 20000) {
            TextMesh textMesh = UtilsClass.CreateWorldText(text, parent, localPosition, fontSize, Color.black, TextAnchor.MiddleCenter, TextAlignment.Center, sortingOrder + 1);
            Vector3 size = textMesh.GetComponent<MeshRenderer>().bounds.size + new Vector3(paddingX, paddingY) * 2f;
            World_Sprite worldSprite = World_Sprite.Create(parent, localPosition, size, Assets.i.s_White, Color.grey);
            worldSprite.SetSortingOrder(sortingOrder);
            worldSprite.AddButton(clickFunc);
            return worldSprite;
        }

        /// <summary>
        /// Text at the mouse that rises for one second and disappears.
        /// </summary>
        public static void TextPopupMouse(string text) {
            TextMesh textMesh = UtilsClass.CreateWorldText(text, null, UtilsClass.GetMouseWorldPosition(), 40, Color.white, TextAnchor.LowerLeft, TextAlignment.Left, 20000);
            Transform transform = textMesh.transform;
            float timer = 1f;
            FunctionUpdater.Create(() => {
                transform.position += new Vector3(0, 20f) * Time.unscaledDeltaTime;
                timer -= Time.unscaledDeltaTime;
                if (timer <= 0f) {
                    UnityEngine.Object.Destroy(transform.gameObject);
                    return true;
                }
                return false;
            });
        }
    }
}

/*
 * Creates a floating world-space debug panel: a grey background sprite behind text that shows a
 * caller-supplied string. Every frame, a FunctionUpdater moves the panel to a caller-supplied
 * position, refreshes the text and resizes the background to fit it. The panel is removed through
 * its "x" button or through the returned destroy action; a shared null check makes the removal run
 * only once.
 */
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;
using System;

namespace BattleRoyaleTycoon {
    /*
     * Simple debug window in-game
     */
    public static class Inspectors {

        public static void CreateInspector(Func<string> GetDebugString, Vector3 position) {
            // The position is fixed at the given value, and the destroy action is discarded, so
            // the "x" button is the only way to remove this panel.
            CreateInspector(GetDebugString, () => position, out _);
        }

        public static void CreateInspector(Func<string> GetDebugString, Func<Vector3> GetPosition, out Action DestroyInspectorAction) {
            GameObject inspectorGameObject = new GameObject();
            Transform transform = inspectorGameObject.transform;
            transform.position = GetPosition();
            
            // This is only a starting size; updateSizeAction replaces it from the text bounds
            // before the first frame.
            Vector3 backgroundSize = new Vector3(60, 30);
            World_Sprite worldSprite = World_Sprite.Create(transform, backgroundSize * .5f, backgroundSize, CodeMonkey.Assets.i.s_White, MyUtils.GetColorFromString("D0D0D0FF"), 500);
            TextMesh textMesh = UtilsClass.CreateWorldText(GetDebugString(), transform, new Vector3(2, 2), 18, Color.black, TextAnchor.LowerLeft, TextAlignment.Left, 10000);

            Action updateSizeAction = delegate () {
                Bounds textBounds = textMesh.GetComponent<MeshRenderer>().bounds;
                // Uses the renderer's world bounds plus 4 units of padding. The background is
                // placed at half its size so it grows up and right from the origin, which matches
                // the LowerLeft text anchor.
                backgroundSize = textBounds.size + new Vector3(4,4);
                worldSprite.SetLocalScale(backgroundSize);
                worldSprite.SetPosition(backgroundSize * .5f);
            };
            updateSizeAction();


            // Runs every frame until destroyed, re-reading both callbacks each time.
            FunctionUpdater functionUpdater = FunctionUpdater.Create(delegate () {
                transform.position = GetPosition();
                textMesh.text = GetDebugString();
                updateSizeAction();                
            });

            Action DestroySelfAction = delegate () {
                // Setting functionUpdater to null below means a second call, from the button or
                // the returned action, does nothing.
                if (functionUpdater != null) {
                    functionUpdater.DestroySelf();
                    UnityEngine.Object.Destroy(inspectorGameObject);
                    functionUpdater = null;
                }
            };

            DestroyInspectorAction = delegate () {
                DestroySelfAction();
            };

            // The close button is parented to the panel's transform, so it follows the panel and
            // is destroyed along with it.
            CMDebug.Button(transform, new Vector3(3, -2), "x", delegate () {
                DestroySelfAction();
            }, 18, 5f, 2f);
        }
    }
}

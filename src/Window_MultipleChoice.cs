/*
 * Shows one pop-up per scene with a title and a list of text choices, which can be picked with the
 * cursor keys or the mouse. Awake stores the instance in a static field and then hides the window,
 * so the static Show, Hide and IsVisible_Static calls only work after that Awake has run. Each
 * Show rebuilds the rows from a prefab and wires them into a fresh cursor menu linked from top to
 * bottom. Picking a row hides the window and then runs that choice's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window_MultipleChoice : MonoBehaviour {

    /// <summary>
    /// Set by Awake and used by every static method, so a second instance would replace the first.
    /// </summary>
    private static Window_MultipleChoice instance;

    /// <summary>
    /// Pairs a row label with the callback that runs when that row is picked.
    /// </summary>
    public struct Choice {
        public string text;
        public MyUtils.DelVoid clickFunc;
        public Choice(string text, MyUtils.DelVoid clickFunc) {
            this.text = text;
            this.clickFunc = clickFunc;
        }
    }

    private CursorMenu cursorMenu;
    private Transform container;
    public Transform pfWindow_MultipleChoice_Single;

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        container = transform.Find("Container");
        cursorMenu = new CursorMenu();

        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        Hide_Instance();
    }
    
    private MyUtils.DelVoid SetBackgroundVisibility(Transform parent, string transformName, bool visibility) {
        return () => {
            parent.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    private void Update() {
        cursorMenu.Update();
    }
    
    private void Show_Instance(string title, Choice[] choices) {
        gameObject.SetActive(true);
        // A new menu on each Show drops the entries of any earlier Show, in step with the old rows
        // destroyed just below.
        cursorMenu = new CursorMenu();
        transform.Find("Title").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Title").GetComponent<Text>().text = title;

        MyUtils.DestroyChildren(container);
        List<CursorMenu.Single> cursorActionList = new List<CursorMenu.Single>();
        
        for (int i = 0; i < choices.Length; i++) {
            Transform tf = Instantiate(pfWindow_MultipleChoice_Single);
            tf.SetParent(container, false);
            // Rows are stacked 50 units apart going down, so the third choice (i = 2) sits at y =
            // -100.
            tf.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -50 * i);
            tf.Find("Text").GetComponent<Text>().font = Localization.GetFont();
            tf.Find("Text").GetComponent<Text>().text = choices[i].text;
            // Copied into a local so each closure keeps its own choice instead of reading the
            // shared loop index later.
            Choice choice = choices[i];
            var cursorAction = cursorMenu.AddCursorAction(() => {
                tf.Find("Background").gameObject.SetActive(false);
            }, () => {
                tf.Find("Background").gameObject.SetActive(true);
            }, () => {
                // The window is hidden before the callback runs, so a callback that calls Show
                // again leaves the new window open.
                Hide_Instance();
                choice.clickFunc();
            });
            cursorActionList.Add(cursorAction);
            cursorMenu.AddMouseButtonToIndex(cursorAction.index, tf.Find("MouseButton"), false);
        }

        // Links neighbours both ways. With three rows, 0 goes down to 1 and 1 goes down to 2, and
        // 1 and 2 go up to 0 and 1. The last row is not joined back to the first here.
        for (int i = 0; i < cursorActionList.Count - 1; i++) {
            cursorActionList[i].downIndex = cursorActionList[i+1].index;
            cursorActionList[i+1].upIndex = cursorActionList[i].index;
        }

        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(string title, Choice[] choices) {
        instance.Show_Instance(title, choices);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}

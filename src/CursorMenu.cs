/*
 * Builds a navigable menu of entries. Each Single wraps a CursorAction with deselect, select and
 * activate callbacks and with references to four neighbours. Entries come from the AddCursorAction
 * overloads, and neighbours are set as indexes, as names, or by the SetupCursorMatrix helpers.
 * SetupDirections must then run to turn those into direct CursorAction references.
 * SelectCursorAction runs the old entry's deselect before the new one's select and records its
 * position. AddMouseButtonToIndex links a Button_UI's hover and click to an entry, gated by
 * active.
 */
using CodeMonkey.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CursorMenu {

    /// <summary>
    /// A neighbour reference stays null until SetupDirections links it, and a null reference means
    /// there is no move that way.
    /// </summary>
    public class CursorAction {
        public CursorAction left;
        public CursorAction right;
        public CursorAction up;
        public CursorAction down;
        public Action deselectFunc;
        public Action selectFunc;
        public Action activateFunc;
        public Action menuAction_1;
        public Action menuAction_2;
        public CursorAction(Action deselectFunc, Action selectFunc, Action activateFunc, Action menuAction_1, Action menuAction_2) {
            this.deselectFunc = deselectFunc;
            this.selectFunc = selectFunc;
            this.activateFunc = activateFunc;
            this.menuAction_1 = menuAction_1;
            this.menuAction_2 = menuAction_2;
        }

    }

    public bool active = true;
    /// <summary>
    /// Static, so the Update message is printed at most once for all CursorMenu instances together.
    /// </summary>
    private static bool debugMessagePrinted;

    private CursorAction cursorAction;
    /// <summary>
    /// The list position of the current selection, kept by SelectCursorAction. SetCursorActionIndex
    /// changes it without selecting anything.
    /// </summary>
    private int cursorActionIndex;
    private List<Single> singleList;
    public CursorMenu() {
        singleList = new List<Single>();
    }

    /// <summary>
    /// A direction index of -1 means no neighbour. Links are stored as index values but read as
    /// list positions in SetupDirections, so any explicit index must equal the entry's position in
    /// the list.
    /// </summary>
    public class Single {
        public int index;
        public int upIndex;
        public int downIndex;
        public int leftIndex;
        public int rightIndex;

        public string name;
        public string nameUp;
        public string nameDown;
        public string nameLeft;
        public string nameRight;
        public CursorAction cursorAction;

        public Single(int index, int upIndex, int downIndex, int leftIndex, int rightIndex, Action deselectFunc, Action selectFunc, Action activateFunc, Action menuAction_1, Action menuAction_2, string name, string nameUp = null, string nameDown = null, string nameLeft = null, string nameRight = null) {
            this.index = index;
            this.upIndex = upIndex;
            this.downIndex = downIndex;
            this.leftIndex = leftIndex;
            this.rightIndex = rightIndex;
            this.cursorAction = new CursorAction(deselectFunc, selectFunc, activateFunc, menuAction_1, menuAction_2);
            this.name = name;
            this.nameUp = nameUp;
            this.nameDown = nameDown;
            this.nameLeft = nameLeft;
            this.nameRight = nameRight;
        }

        /// <summary>
        /// Only directions that have a name are replaced. A name that matches no entry gives -1,
        /// which overwrites any index given at creation.
        /// </summary>
        public void ConvertNamesToIndexes(List<Single> singleList) {
            if (nameUp != null) {
                upIndex = GetSingleIndexWithName(singleList, nameUp);
            }
            if (nameDown != null) {
                downIndex = GetSingleIndexWithName(singleList, nameDown);
            }
            if (nameLeft != null) {
                leftIndex = GetSingleIndexWithName(singleList, nameLeft);
            }
            if (nameRight != null) {
                rightIndex = GetSingleIndexWithName(singleList, nameRight);
            }
        }

        /// <summary>
        /// Linear search; with duplicate names the first entry in the list wins.
        /// </summary>
        private Single GetSingleWithName(List<Single> singleList, string name) {
            if (name == null) return null;
            foreach (Single single in singleList) {
                if (single.name == name) {
                    return single;
                }
            }
            return null;
        }

        private int GetSingleIndexWithName(List<Single> singleList, string name) {
            Single single = GetSingleWithName(singleList, name);
            if (single == null) {
                return -1;
            }
            return single.index;
        }
    }

    /// <summary>
    /// Run this after all entries and links are added. Indexes at or beyond Count become -1, e.g.
    /// upIndex 5 in a 3-entry menu. Any other index must be -1 or a valid position. A later call
    /// only adds or replaces links; a direction now -1 keeps any reference set earlier.
    /// </summary>
    public void SetupDirections() {
        for (int i = 0; i < singleList.Count; i++) {
            Single single = singleList[i];

            single.ConvertNamesToIndexes(singleList);

            if (single.upIndex >= singleList.Count) single.upIndex = -1;
            if (single.downIndex >= singleList.Count) single.downIndex = -1;
            if (single.leftIndex >= singleList.Count) single.leftIndex = -1;
            if (single.rightIndex >= singleList.Count) single.rightIndex = -1;

            if (single.upIndex != -1) {
                single.cursorAction.up = singleList[single.upIndex].cursorAction;
            }
            if (single.downIndex != -1) {
                single.cursorAction.down = singleList[single.downIndex].cursorAction;
            }
            if (single.leftIndex != -1) {
                single.cursorAction.left = singleList[single.leftIndex].cursorAction;
            }
            if (single.rightIndex != -1) {
                single.cursorAction.right = singleList[single.rightIndex].cursorAction;
            }
        }
    }

    /// <summary>
    /// On an empty menu nothing is selected, and cursorAction stays null.
    /// </summary>
    public void SelectFirstAction() {
        if (singleList.Count > 0) {
            SelectCursorAction(singleList[0].cursorAction);
        }
    }

    public int GetCursorActionIndex() {
        return cursorActionIndex;
    }

    public void SetCursorActionIndex(int set) {
        cursorActionIndex = set;
    }

    /// <summary>
    /// cursorActionIndex must still be a valid position, so this needs care after the list has
    /// changed.
    /// </summary>
    public void SelectPreviouslySelectedIndex() {
        SelectCursorAction(singleList[cursorActionIndex].cursorAction);
    }

    public void SelectActionIndex(int index) {
        SelectCursorAction(singleList[index].cursorAction);
    }

    /// <summary>
    /// The selection is not cleared, so the next SelectCursorAction runs this deselectFunc again.
    /// </summary>
    public void TriggerDeselectFunc() {
        if (cursorAction != null) {
            if (cursorAction.deselectFunc != null) cursorAction.deselectFunc();
        }
    }

    /// <summary>
    /// The first dimension is horizontal and the second vertical: matrix[r,c] links right to
    /// matrix[r+1,c] and down to matrix[r,c+1]. In a 2x2 matrix, [0,0] gets right=[1,0].index and
    /// down=[0,1].index, and those get the reverse links. A null cell breaks the chain rather than
    /// being skipped over. Only indexes are written, so SetupDirections must follow.
    /// </summary>
    public static void SetupCursorMatrix(Single[,] matrix) {
        // Each step looks at r + 1; the last row of the first dimension has no right neighbour,
        // so null avoids reading past the array.
        for (int r = 0; r < matrix.GetLength(0); r++) {
            for (int c = 0; c < matrix.GetLength(1); c++) {
                Single prevNode = matrix[r, c];
                Single rightNode = r + 1 < matrix.GetLength(0) ? matrix[r + 1, c] : null;
                // The second index increasing is treated as downward.
                Single lowerNode = c + 1 < matrix.GetLength(1) ? matrix[r, c + 1] : null;
                if (prevNode != null) {
                    if (rightNode != null) {
                        prevNode.rightIndex = rightNode.index;
                        rightNode.leftIndex = prevNode.index;
                    }
                    if (lowerNode != null) {
                        prevNode.downIndex = lowerNode.index;
                        lowerNode.upIndex = prevNode.index;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chains the entries top to bottom in list order. With 3 entries, 0↓1↓2; rollOver also links
    /// 0↑2 and 2↓0 so the cursor wraps.
    /// </summary>
    public void SetupCursorMatrix_UpDown(bool rollOver) {
        for (int i = 0; i < singleList.Count - 1; i++) {
            singleList[i].downIndex = singleList[i + 1].index;
            singleList[i + 1].upIndex = singleList[i].index;
        }

        if (rollOver) {
            singleList[0].upIndex = singleList[singleList.Count - 1].index;
            singleList[singleList.Count - 1].downIndex = singleList[0].index;
        }
    }

    /// <summary>
    /// Chains the entries left to right in list order; rollOver links the first and last entries
    /// left and right.
    /// </summary>
    public void SetupCursorMatrix_LeftDown(bool rollOver) {
        for (int i = 0; i < singleList.Count - 1; i++) {
            singleList[i].rightIndex = singleList[i + 1].index;
            singleList[i + 1].leftIndex = singleList[i].index;
        }

        if (rollOver) {
            singleList[0].leftIndex = singleList[singleList.Count - 1].index;
            singleList[singleList.Count - 1].rightIndex = singleList[0].index;
        }
    }

    /// <summary>
    /// The same lookup as in Single, over this menu's list; GetSingleIndexWithName gives -1 for a
    /// missing name.
    /// </summary>
    private Single GetSingleWithName(string name) {
        if (name == null) return null;
        foreach (Single single in singleList) {
            if (single.name == name) {
                return single;
            }
        }
        return null;
    }

    private int GetSingleIndexWithName(string name) {
        Single single = GetSingleWithName(name);
        if (single == null) {
            return -1;
        }
        return single.index;
    }

    /// <summary>
    /// This and the next overload store the given index as is. The overloads without an index use
    /// singleList.Count, which always matches the position.
    /// </summary>
    public Single AddCursorAction(int index, int upIndex, int downIndex, int leftIndex, int rightIndex, Action deselectFunc, Action selectFunc, Action activateFunc, Action menuAction_1, Action menuAction_2 = null) {
        Single single = new Single(index, upIndex, downIndex, leftIndex, rightIndex, deselectFunc, selectFunc, activateFunc, menuAction_1, menuAction_2, null);
        singleList.Add(single);
        return single;
    }

    public Single AddCursorAction(int index, int upIndex, int downIndex, int leftIndex, int rightIndex, Action deselectFunc, Action selectFunc, Action activateFunc) {
        Single single = new Single(index, upIndex, downIndex, leftIndex, rightIndex, deselectFunc, selectFunc, activateFunc, null, null, null);
        singleList.Add(single);
        return single;
    }

    /// <summary>
    /// All indexes start at -1 and are filled from the names in SetupDirections, so a neighbour
    /// named here can be added after this entry.
    /// </summary>
    public Single AddCursorAction(string name, string nameUp, string nameDown, string nameLeft, string nameRight, Action deselectFunc, Action selectFunc, Action activateFunc) {
        Single single = new Single(singleList.Count, -1, -1, -1, -1, deselectFunc, selectFunc, activateFunc, null, null, name, nameUp, nameDown, nameLeft, nameRight);
        singleList.Add(single);
        return single;
    }

    public Single AddCursorAction(int upIndex, int downIndex, int leftIndex, int rightIndex, Action deselectFunc, Action selectFunc, Action activateFunc) {
        Single single = new Single(singleList.Count, upIndex, downIndex, leftIndex, rightIndex, deselectFunc, selectFunc, activateFunc, null, null, null);
        singleList.Add(single);
        return single;
    }

    public Single AddCursorAction(Action deselectFunc, Action selectFunc, Action activateFunc) {
        Single single = new Single(singleList.Count, -1, -1, -1, -1, deselectFunc, selectFunc, activateFunc, null, null, null);
        singleList.Add(single);
        return single;
    }

    public Single AddCursorAction(Action deselectFunc, Action selectFunc, Action activateFunc, Action menuAction_1, Action menuAction_2) {
        Single single = new Single(singleList.Count, -1, -1, -1, -1, deselectFunc, selectFunc, activateFunc, menuAction_1, menuAction_2, null);
        singleList.Add(single);
        return single;
    }

    /// <summary>
    /// The callbacks can be set later through the returned Single's public cursorAction fields.
    /// </summary>
    public Single AddCursorAction() {
        Single single = new Single(singleList.Count, -1, -1, -1, -1, null, null, null, null, null, null);
        singleList.Add(single);
        return single;
    }

    /// <summary>
    /// index is a list position. Hover selects the entry and click runs its activateFunc.
    /// clearClickFunc replaces the button's existing hover and click callbacks instead of adding to
    /// them. A Button_UI is added if the object lacks one.
    /// </summary>
    public Single AddMouseButtonToIndex(int index, Transform buttonTransform, bool clearClickFunc = false) {
        Single single = singleList[index];
        Button_UI buttonUI = buttonTransform.GetComponent<Button_UI>();
        if (buttonUI == null) {
            buttonUI = buttonTransform.gameObject.AddComponent<Button_UI>();
        }
        // Hover is ignored while the menu is inactive or the system cursor is hidden.
        Action actionMouseOver = () => {
            if (!active) return;
            if (!Cursor.visible) return;

            Sound_Manager.PlaySound(Sound_Manager.Sound.UI_Move);
            SelectCursorAction(single.cursorAction);
        };
        if (clearClickFunc) {
            buttonUI.MouseOverOnceFunc = actionMouseOver;
        } else {
            buttonUI.MouseOverOnceFunc += actionMouseOver;
        }
        // Clicks follow the same active and Cursor.visible gates as hover.
        Action actionClick = () => {
            if (!active) return;
            if (!Cursor.visible) return;

            Sound_Manager.PlaySound(Sound_Manager.Sound.UI_ButtonClick);
            if (single.cursorAction != null) {
                // An entry made without activateFunc does nothing when clicked.
                if (single.cursorAction.activateFunc != null) single.cursorAction.activateFunc();
            }
        };
        if (clearClickFunc) {
            buttonUI.ClickFunc = actionClick;
        } else {
            buttonUI.ClickFunc += actionClick;
        }
        return single;
    }

    /// <summary>
    /// The only work is one log message the first time Update runs on an active menu.
    /// </summary>
    public void Update() {
        if (active) {
            if (!debugMessagePrinted) {
                debugMessagePrinted = true;
                Debug.Log("##### CursorMenu Keys Disabled");
            }
        }
    }

    /// <summary>
    /// Order matters: the old entry's deselect runs before the new entry's select. Picking the
    /// current entry again runs both on it. The argument must not be null. The index comes from a
    /// search by reference, and stays unchanged if the entry is not in the list.
    /// </summary>
    private void SelectCursorAction(CursorAction cursorAction) {
        if (this.cursorAction != null) {
            if (this.cursorAction.deselectFunc != null) this.cursorAction.deselectFunc();
        }
        this.cursorAction = cursorAction;
        if (this.cursorAction.selectFunc != null) this.cursorAction.selectFunc();

        for (int i = 0; i < singleList.Count; i++) {
            if (singleList[i].cursorAction == cursorAction) {
                cursorActionIndex = i;
                break;
            }
        }
    }

    private enum Dir {
        Left,
        Right,
        Up,
        Down
    }
    /// <summary>
    /// The move sound plays even when there is no neighbour in that direction.
    /// </summary>
    private void MoveCursor(Dir dir) {
        if (cursorAction == null) return;

        Sound_Manager.PlaySound(Sound_Manager.Sound.UI_Move);

        switch (dir) {
            case Dir.Left: if (cursorAction.left != null) SelectCursorAction(cursorAction.left); break;
            case Dir.Right: if (cursorAction.right != null) SelectCursorAction(cursorAction.right); break;
            case Dir.Up: if (cursorAction.up != null) SelectCursorAction(cursorAction.up); break;
            case Dir.Down: if (cursorAction.down != null) SelectCursorAction(cursorAction.down); break;
        }
    }
}

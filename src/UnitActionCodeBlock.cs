/*
 * Holds an ordered list of single steps and local variables, saves them as one delimited string,
 * and runs the steps against a unit. Setup binds the block to the unit's variable container and
 * lets each step prepare. Execute then runs the steps in list order. Both calls hand each step
 * this block's GetVariable, so a name is looked up in the local container first and then in a
 * secondary lookup or the unit's variables. Per-unit copies come from Clone, which saves the block
 * and loads the result back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using CodeHelpers;

/*
 * Code block can be transfered to GameManager logic or to Unit logic 
 * Gives the logic from GameManager (default) or a Unit a List of actions to perform when Execute() is called 
 * */
public class UnitActionCodeBlock {

    public const string VALID_NAME_DIC = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_ ";

    public string nameReadable;

    /// <summary>
    /// A new value is drawn whenever an instance is built, including by Load and Clone, because
    /// Save does not store it. The int overload of Random.Range excludes the upper bound, so values
    /// run from 100000 to 999998.
    /// </summary>
    public int id = UnityEngine.Random.Range(100000, 999999);

    /// <summary>
    /// Local variables owned by this block. They are saved, and GetVariable searches them first.
    /// </summary>
    public VariableObjectContainer variableContainer;
    public List<UnitActionCodeBlockSingle> actionSingleList;

    /// <summary>
    /// Set by Setup from the unit's variable logic and not saved. A loaded or cloned block
    /// therefore has none until Setup runs.
    /// </summary>
    public VariableObjectContainer unitVariableContainer;

    /// <summary>
    /// Optional hooks called at the start of Setup and Execute with this block and the unit. Clone
    /// copies them to the new block by hand.
    /// </summary>
    public Action<UnitActionCodeBlock, V_Object> DebugSetup;
    public Action<UnitActionCodeBlock, V_Object> DebugExecute;

    /// <summary>
    /// When set, GetVariable uses this instead of unitVariableContainer for names not found
    /// locally. It is neither saved nor copied by Clone.
    /// </summary>
    public Func<string, VariableObject> GetVariableFuncSecondary;


    public UnitActionCodeBlock() {
        variableContainer = new VariableObjectContainer();
        actionSingleList = new List<UnitActionCodeBlockSingle>();
    }

    /// <summary>
    /// Reads the three fields in the order Save writes them: variable container, step list,
    /// readable name.
    /// </summary>
    public UnitActionCodeBlock(string save) {
        string[] saveSplit = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCK");
        variableContainer = VariableObjectContainer.Load(saveSplit[0]);
        actionSingleList = MyUtils.Load_ListEndPoints(saveSplit[1], UnitActionCodeBlockSingle.Load, "ACTIONSINGLELIST");
        nameReadable = saveSplit[2];
    }

    public override string ToString() {
        return nameReadable;
    }

    // Update references
    public void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        // This block holds no links of its own, so it only forwards the lists to each step.
        for (int i = 0; i < actionSingleList.Count; i++) {
            UnitActionCodeBlockSingle itemSingle = actionSingleList[i];
            itemSingle.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        }
    }

    public virtual bool IsValid(out string message) {
        message = string.Empty;
        return true;
    }

    public virtual string[] GetSoundNamesInUse() {
        List<string> soundNamesList = new List<string>();
        // Null results from steps are skipped and duplicates are kept, so the returned array may
        // repeat a sound name.
        for (int i = 0; i < actionSingleList.Count; i++) {
            UnitActionCodeBlockSingle itemSingle = actionSingleList[i];
            string[] soundNamesArr = itemSingle.GetSoundNamesInUse();
            if (soundNamesArr != null) {
                soundNamesList.AddRange(soundNamesArr);
            }
        }
        return soundNamesList.ToArray();
    }

    public void SetUnitVariableContainer(VariableObjectContainer unitVariableContainer) {
        this.unitVariableContainer = unitVariableContainer;
    }

    public void AddActionSingle(UnitActionCodeBlockSingle actionSingle) {
        actionSingleList.Add(actionSingle);
    }

    public void MoveUpActionSingleIndex(int index) {
        // Swaps the entry with the one above it; for example, index 2 trades places with index 1.
        // Index 0 or below leaves the list unchanged.
        if (index <= 0) return; // Top

        int secondIndex = index - 1;
        UnitActionCodeBlockSingle tempSingle = actionSingleList[secondIndex];
        actionSingleList[secondIndex] = actionSingleList[index];
        actionSingleList[index] = tempSingle;
    }

    public void MoveDownActionSingleIndex(int index) {
        // Mirror of the upward move: in a three-item list, index 1 trades places with index 2. The
        // last index or beyond does nothing, and the index must not be negative.
        if (index >= actionSingleList.Count - 1) return; // Bottom

        int secondIndex = index + 1;
        UnitActionCodeBlockSingle tempSingle = actionSingleList[secondIndex];
        actionSingleList[secondIndex] = actionSingleList[index];
        actionSingleList[index] = tempSingle;
    }

    public void RemoveActionSingleIndex(int index) {
        actionSingleList.RemoveAt(index);
    }

    // Add a local variable
    public void AddVariable(VariableObject varObject) {
        variableContainer.AddVariable(varObject);
    }

    // Setup all actions 
    public void Setup(V_Object unitObject) {
        if (DebugSetup != null) DebugSetup(this, unitObject);
        // Requires the unit to carry V_ObjectLogic_UnitVariables. Its container becomes the
        // fallback for names this block does not define.
        SetUnitVariableContainer(unitObject.GetLogic<V_ObjectLogic_UnitVariables>().GetUnitVariableObjectContainer());
        for (int i = 0; i < actionSingleList.Count; i++) {
            UnitActionCodeBlockSingle itemSingle = actionSingleList[i];
            // GetVariable is passed as a method group, so every step resolves names through this
            // block's lookup chain.
            itemSingle.Setup(unitObject, GetVariable);
        }
    }

    public void Execute(V_Object unitObject) {
        if (DebugExecute != null) DebugExecute(this, unitObject);
        // Steps run strictly in list order, so reordering them with the Move methods changes the
        // order of their effects.
        for (int i = 0; i < actionSingleList.Count; i++) {
            UnitActionCodeBlockSingle itemSingle = actionSingleList[i];
            itemSingle.Execute(unitObject, GetVariable);
        }
    }

    public virtual List<ParamInfo> GetParamInfoList() {
        // Do not Save
        List<ParamInfo> list = new List<ParamInfo>();

        for (int i = 0; i < actionSingleList.Count; i++) {
            UnitActionCodeBlockSingle itemSingle = actionSingleList[i];
            list.AddRange(itemSingle.GetParamInfoList());
        }

        return list;
    }

    public string GetStringActionSingleList() {
        // Builds a debug summary such as "[2] Dash; Heal; " from the count and each step's
        // ToString.
        string text = "[" + actionSingleList.Count + "] ";
        foreach (UnitActionCodeBlockSingle item in actionSingleList) {
            text += item + "; ";
        }
        return text;
    }

    // First look in this instance, then look at the unitVariables
    public VariableObject GetVariable(string variableName) {
        // Lookup order is the local container, then the secondary function if set, then the unit
        // container. A set secondary function answers alone, even when it returns null, so the
        // unit container is then never consulted. With neither fallback set, an unknown name
        // yields null.
        VariableObject variableObject = variableContainer.GetVariable(variableName);
        if (variableObject != null) {
            return variableObject;
        } else {
            if (GetVariableFuncSecondary != null) {
                return GetVariableFuncSecondary(variableName);
            }

            if (unitVariableContainer != null) {
                return unitVariableContainer.GetVariable(variableName);
            }

            return null;
        }
    }

    public UnitActionCodeBlock Clone() {
        // Makes a deep copy by saving and reloading. The copy gets new containers and steps and a
        // new id, and it has no unit container or secondary lookup until those are set again. Only
        // the debug hooks are carried over by hand.
        UnitActionCodeBlock newCodeBlock = UnitActionCodeBlock.Load(Save());
        newCodeBlock.DebugSetup = this.DebugSetup;
        newCodeBlock.DebugExecute = this.DebugExecute;
        return newCodeBlock;
    }

    public static string Save_Static(UnitActionCodeBlock single) {
        return single.Save();
    }
    public string Save() {
        // The field order here must match the indices read by the string constructor.
        string[] saveSplit = new string[3] {
            variableContainer.Save(),
            MyUtils.Save_ListEndPoints(actionSingleList, UnitActionCodeBlockSingle.Save_Static, "ACTIONSINGLELIST"),
            nameReadable,
        };
        return MyUtils.SaveStringWithEndpoints(saveSplit, "CODEBLOCK");
    }
    public static UnitActionCodeBlock Load(string save) {
        // An empty string stands for no block, which lets optional blocks be saved as empty fields
        // and load back as null.
        if (save == string.Empty) return null;
        return new UnitActionCodeBlock(save);
    }
}

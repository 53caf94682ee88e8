/*
 * Represents a named unit action whose concrete behaviour lives in subclasses found by reflection
 * as "UnitAction_" plus the enum name, for example UnitAction_ActionAnimated. CreateAction builds
 * a fresh subclass through its parameterless constructor and then applies defaults. Load reads the
 * saved type number and rebuilds the matching subclass through its string constructor. Save writes
 * the type number and the readable name between "UNITACTION" endpoints, which the string
 * constructor and Load read back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitAction
{
    public enum Type
    {
        NULL,
        Attack,
        Action,
        ActionAnimated,
        ActionPeriodic,
        UnitVariables,
    }

    public const string VALID_NAME_DIC = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_ ";

    public string nameReadable;
    public Type type;



    public UnitAction()
    {
        type = Type.NULL;
    }
    /// <summary>
    /// The saved name is read from index 1; the type is left as NULL here whatever value the string
    /// holds.
    /// </summary>
    public UnitAction(string save)
    {
        string[] wholeSave = MyUtils.LoadStringWithEndpoints(save, "UNITACTION");

        type = Type.NULL;
        nameReadable = wholeSave[1];
    }

    public override string ToString()
    {
        return nameReadable + " (" + type + ")";
    }

    public virtual bool IsValid(out string message)
    {
        message = string.Empty;
        return true;
    }

    public virtual void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) { }

    public virtual string[] GetSoundNamesInUse()
    {
        return null;
    }

    /// <summary>
    /// The subclass must have a public parameterless constructor, or GetConstructor returns null
    /// and Invoke throws; SetupDefaultValues runs only after construction.
    /// </summary>
    public static UnitAction CreateAction(Type type)
    {
        var action = (UnitAction)System.Type.GetType("UnitAction_" + type).GetConstructor(new System.Type[] { }).Invoke(null);
        action.SetupDefaultValues();
        return action;
    }

    /// <summary>
    /// Starts from every enum value and removes NULL, Attack and UnitVariables, leaving Action,
    /// ActionAnimated and ActionPeriodic in declaration order.
    /// </summary>
    public static List<Type> GetUserTypeList()
    {
        var list = new List<Type>();
        foreach (Type item in System.Enum.GetValues(typeof(Type)))
        {
            list.Add(item);
        }
        list.Remove(Type.NULL);
        list.Remove(Type.Attack);
        list.Remove(Type.UnitVariables);
        return list;
    }

    public static string GetTypeString(Type type)
    {
        switch (type)
        {
            // NULL and UnitVariables have no own case and fall through to the Attack label.
            default:
            case Type.Attack:
                return Localization.GetString(Localization.Key.Controls_Attack);
            case Type.Action:
                return Localization.GetString(Localization.Key.Action);
            case Type.ActionAnimated:
                return Localization.GetString(Localization.Key.AnimatedAction);
            case Type.ActionPeriodic:
                return Localization.GetString(Localization.Key.PeriodicAction);
        }
    }

    public string GetTypeString()
    {
        return GetTypeString(type);
    }
    public virtual List<ParamInfo> GetParamInfoList()
    {
        List<ParamInfo> fullParamInfoList = new List<ParamInfo>();
        return fullParamInfoList;
    }
    public virtual void SetupDefaultValues() { }


    public virtual void AddAction(V_Object unitObject)
    {

    }


    public static string Save_Static(UnitAction single)
    {
        return single.Save();
    }

    public virtual string Save()
    {
        // Index 0 holds the enum as a number and index 1 holds the name, the layout the string
        // constructor and Load expect.
        string[] toBeSaved = new string[] {
            "" + ( (int) type ),
            nameReadable
        };
        return MyUtils.SaveStringWithEndpoints(toBeSaved, "UNITACTION");
    }

    public static UnitAction Load(string save)
    {
        string[] wholeSave = MyUtils.LoadStringWithEndpoints(save, "UNITACTION");

        // An unparsable type falls back to 0, which is NULL, so that save becomes a plain base
        // UnitAction.
        Type type = (Type)MyUtils.Parse_Int(wholeSave[0], 0);

        switch (type)
        {
            case Type.NULL:
                return new UnitAction(save);

            default:
                {
                    // For example, a saved type of ActionPeriodic resolves
                    // "UnitAction_ActionPeriodic" and passes the whole save string to that class's
                    // string constructor.
                    var toReturn = (UnitAction)System.Type.GetType("UnitAction_" + type).GetConstructor(new System.Type[] { typeof(string) }).Invoke(new object[] { save });
                    return toReturn;
                }
        }
    }
}

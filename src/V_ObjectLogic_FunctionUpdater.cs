/*
 * Runs a set of per-frame callbacks for a V_Object: each callback receives deltaTime and is
 * removed from the list the first time it returns true. The extension methods reuse the
 * V_ObjectLogic_FunctionUpdater already attached to the object through GetLogic, or create one and
 * register it with AddActiveLogic. Callbacks run on a direct Update or as active super logic; the
 * inactive path leaves them untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

/*
 * Lets a single object run several updater functions, each running every update until it returns true
 * */
public class V_ObjectLogic_FunctionUpdater : V_IObjectActiveLogic {

    private V_Object parentObject;
    private List<Func<float,bool>> functionUpdaterList;


    public V_ObjectLogic_FunctionUpdater(V_Object parentObject) {
        this.parentObject = parentObject;
        functionUpdaterList = new List<Func<float,bool>>();
    }

    public void Update(float deltaTime) {
        if (functionUpdaterList.Count > 0) {
            // Looping over a ToArray copy lets callbacks be removed during the loop without
            // breaking the enumeration; a callback added during the loop first runs on the next
            // update.
            foreach (Func<float,bool> fu in functionUpdaterList.ToArray()) {
                if (fu(deltaTime)) {
                    functionUpdaterList.Remove(fu);
                }
            }
        }
        
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }


    public void CreateUpdater(Func<float, bool> func) {
        functionUpdaterList.Add(func);
    }
}

public static class V_ObjectLogic_FunctionUpdater_Static {

    public static void CreateFunctionUpdater(this V_Object parentObject, Action<float> action) {
        // The Action is wrapped to always return false, so the updater never removes itself.
        parentObject.CreateFunctionUpdater((float deltaTime) => {
            action(deltaTime);
            return false;
        });
    }

    public static void CreateFunctionUpdater(this V_Object parentObject, Func<float,bool> func) {
        V_ObjectLogic_FunctionUpdater functionUpdater = parentObject.GetLogic<V_ObjectLogic_FunctionUpdater>();
        if (functionUpdater == null) {
            functionUpdater = new V_ObjectLogic_FunctionUpdater(parentObject);
            parentObject.AddActiveLogic(functionUpdater);
        }
        functionUpdater.CreateUpdater(func);
    }
}

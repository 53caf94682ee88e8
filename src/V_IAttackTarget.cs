using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// To keep track of what an Attacker is attacking
/// </summary>
public class V_IAttackTarget {

    public V_Object targetObject;
    public List<V_Object> targetObjectList;

    /// <summary>
    /// A single-target attack; targetObjectList stays null.
    /// </summary>
    public V_IAttackTarget(V_Object targetObject) {
        this.targetObject = targetObject;
        this.targetObjectList = null;
    }

    /// <summary>
    /// Create attack that hits many objects
    /// </summary>
    public V_IAttackTarget(List<V_Object> targetObjectList) {
        // A multi-target attack; with targetObject null, IsSingleTarget returns false.
        this.targetObjectList = targetObjectList;
        this.targetObject = null;
    }

    /// <summary>
    /// Does this attack focus on a single target, or many objects?
    /// </summary>
    public bool IsSingleTarget() {
        return targetObject != null;
    }

    /// <summary>
    /// Get random target from Target List
    /// </summary>
    public V_Object GetRandomTargetFromList() {
        // Throws when the list is empty, and fails when this target was built for a single object.
        return targetObjectList[Random.Range(0, targetObjectList.Count)];
    }

}

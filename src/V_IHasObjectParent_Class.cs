/*
 * Holds the parent object given at construction and returns it unchanged to anything that asks for
 * its owner.
 */
using UnityEngine;

/// <summary>
/// Hold Object Parent
/// </summary>
public class V_IHasObjectParent_Class : V_IHasObjectParent {

    private V_Object objectParent;

    public V_IHasObjectParent_Class(V_Object objectParent) {
        this.objectParent = objectParent;
    }

    public V_Object GetParentObject() {
        return objectParent;
    }
}

/*
 * Stores one string at construction and returns it on request.
 */
using UnityEngine;

/// <summary>
/// Has String
/// </summary>
public class V_IHasString_Class : V_IHasString {

    string str;

    public V_IHasString_Class(string str) {
        this.str = str;
    }

    public string GetString() {
        return str;
    }
}

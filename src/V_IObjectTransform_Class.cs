/*
 * An empty class that implements no interface and adds nothing.
 */
using UnityEngine;

public class V_IObjectTransform_Class {
}

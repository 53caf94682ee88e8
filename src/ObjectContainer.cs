/*
 * Attaches an arbitrary object reference to a GameObject through the untyped obj field.
 */
using UnityEngine;

public class ObjectContainer : MonoBehaviour {

    public object obj;

}

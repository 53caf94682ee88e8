/*
 * Plain data pairing a position with a map area; the constructor sets nothing.
 */
using UnityEngine;

public class V_ObjectInfo_InkMapAreas {

    public Vector3 position;
    public InkMapAreas.Single mapArea;

    public V_ObjectInfo_InkMapAreas() {
    }

}

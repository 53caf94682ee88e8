/*
 * Holds one public UnitInfo reference as a plain data holder.
 */
using UnityEngine;

public class V_ObjectInfo_UnitInfo {
    public UnitInfo unitInfo;
}

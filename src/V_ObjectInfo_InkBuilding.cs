/*
 * Record for a building that adds itself to a static list when constructed, so GetBuildingNearby
 * can search every record by distance. Init must create the list before any record is built.
 */
using System.Collections.Generic;
using UnityEngine;

public class V_ObjectInfo_InkBuilding {

    public static List<V_ObjectInfo_InkBuilding> instanceList;
    public V_Object vObject;
    public InkMapAreas.Single mapArea;
    public Inklings.BuildingType buildingType;
    public Inklings.PaintColor paintColor;
    public V_IGarrison garrison;
    public Inklings.BuildingUpgradeInfo upgradeInfo;

    public V_ObjectInfo_InkBuilding() {
        instanceList.Add(this);
    }

    public static void Init() {
        instanceList = new List<V_ObjectInfo_InkBuilding>();
    }

    /// <summary>
    /// Returns the first record in creation order that is strictly closer than maxDistance, not
    /// necessarily the nearest, or null if none is; every record's vObject must be set.
    /// </summary>
    public static V_ObjectInfo_InkBuilding GetBuildingNearby(Vector3 position, float maxDistance = 30) {

        foreach (V_ObjectInfo_InkBuilding instance in instanceList) {
            if (Vector3.Distance(position, instance.vObject.GetPosition()) < maxDistance) {
                return instance;
            }
        }

        return null;
        
    }


}

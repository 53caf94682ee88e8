using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A storage building of a team that units drop their items into.
/// </summary>
public class V_ObjectLogic_BuildingStorage : V_IObjectActiveLogic {

    /// <summary>
    /// The closest storage of the team within range with room for one item of the inventory, or
    /// null.
    /// </summary>
    public static V_ObjectLogic_BuildingStorage GetClosestStorageThatCanFitASingleItem(Vector3 position, float range, Team team, V_Inventory inventory) {
        V_ObjectLogic_BuildingStorage closest = null;
        foreach (V_Object vObject in V_Object.GetList(position, range)) {
            V_ObjectLogic_BuildingStorage storage = vObject.GetLogic<V_ObjectLogic_BuildingStorage>();
            if (storage == null || !storage.team.IsTeam(team) || !storage.inventory.CanAddAnySingleItemFromInventory(inventory)) continue;
            if (closest == null || Vector3.Distance(position, storage.position) < Vector3.Distance(position, closest.position)) {
                closest = storage;
            }
        }
        return closest;
    }



    private V_Inventory inventory;
    private Vector3 position;
    private Team team;

    public V_ObjectLogic_BuildingStorage(V_Inventory inventory, Vector3 position, Team team) {
        this.inventory = inventory;
        this.position = position;
        this.team = team;
    }

    public void Update(float deltaTime) {
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

    public Vector3 GetPosition() {
        return position;
    }

    public V_Inventory GetInventory() {
        return inventory;
    }

    /// <summary>
    /// Where a unit stands to drop items off.
    /// </summary>
    public List<Vector3> GetValidStorePositionList() {
        return new List<Vector3> { position };
    }

    public V_ItemBundle AddAnySingleItemFromInventory(V_Inventory fromInventory) {
        return inventory.AddAnySingleItemFromInventory(fromInventory);
    }
}

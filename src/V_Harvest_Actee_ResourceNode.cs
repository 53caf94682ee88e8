/*
 * Tracks harvesting of a resource node that holds a set number of payloads. Each HarvestUpdate
 * adds the elapsed time. Once progress reaches harvestProgressTotal, the node resets progress,
 * decrements the count and hands its payload item array to the caller's callback.
 */
using UnityEngine;

/*
 * Harvest System - Actee for Resource Nodes
 * */
public class V_Harvest_Actee_ResourceNode: V_IHarvest_Actee {

    public event System.EventHandler OnPayloadDepleted;

    private float harvestProgress;
    private float harvestProgressTotal;
    private V_ItemType[] payload;
    private int payloadAmount;
    private System.Func<Vector3> GetPositionFunc;

    public V_Harvest_Actee_ResourceNode(int payloadAmountTotal, V_ItemType[] payload, float harvestProgressTotal, System.Func<Vector3> GetPositionFunc) {
        this.payload = payload;
        this.harvestProgressTotal = harvestProgressTotal;
        this.GetPositionFunc = GetPositionFunc;
        payloadAmount = payloadAmountTotal;
        harvestProgress = 0f;
    }
    public void HarvestUpdate(V_IHarvest_Actor actor, float deltaTime, System.Action<V_ItemType[]> OnHarvestComplete) {
        if (IsDepleted()) return;
        harvestProgress += deltaTime;
        // Time beyond the total is discarded; e.g. with a total of 2 and progress at 1.9, a 0.3
        // step yields a payload and restarts at 0, not 0.2.
        if (harvestProgress >= harvestProgressTotal) {
            harvestProgress = 0f;
            payloadAmount--;
            OnHarvestComplete(payload);
            // Raised after the completion callback, on the harvest that brings the count to zero
            // or below.
            if (payloadAmount <= 0 && OnPayloadDepleted != null) OnPayloadDepleted(this, System.EventArgs.Empty);
        }
    }
    /// <summary>
    /// Fraction of the current harvest; e.g. 1.5 of 3 seconds gives 0.5.
    /// </summary>
    public float GetHarvestProgress() {
        return harvestProgress / harvestProgressTotal;
    }

    public bool IsDepleted() {
        return payloadAmount == 0;
    }

    public int GetPayloadAmount() {
        return payloadAmount;
    }

    public Vector3 GetPosition() {
        return GetPositionFunc();
    }
    
}

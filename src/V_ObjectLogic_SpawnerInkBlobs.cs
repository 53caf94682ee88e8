using System;
using UnityEngine;
using CodeMonkey.Utils;

/*
 * Sends Ink Blobs from a building to its target, one every spawn cooldown while the cost can be paid
 * The target is set by right-dragging from the building onto a map area or another building
 * */
public class V_ObjectLogic_SpawnerInkBlobs : V_IObjectActiveLogic {

    public enum TargetType {
        None,
        MapArea,
        Building,
    }

    public event EventHandler<OnSetTargetEventArgs> OnSetTarget;
    public class OnSetTargetEventArgs : EventArgs {
        public TargetType targetType;
        public InkMapAreas.Single targetMapArea;
        public V_ObjectInfo_InkBuilding targetInkBuilding;
    }

    private Vector3 position;
    private float spawnCooldownMax;
    private float spawnCooldown;
    private Func<bool> TrySpendSpawnCost;
    private Func<Vector3, V_Object> SpawnBlob;
    private Inklings.PaintColor paintColor;

    private TargetType targetType;
    private InkMapAreas.Single targetMapArea;
    private V_ObjectInfo_InkBuilding targetInkBuilding;

    private V_ObjectInfo_InkBuilding inkBuilding;
    private bool dragging;
    private Vector3 dragEndPosition;

    public V_ObjectLogic_SpawnerInkBlobs(Vector3 position, float spawnCooldownMax, Func<bool> TrySpendSpawnCost, Func<Vector3, V_Object> SpawnBlob, Inklings.PaintColor paintColor) {
        this.position = position;
        this.spawnCooldownMax = spawnCooldownMax;
        this.TrySpendSpawnCost = TrySpendSpawnCost;
        this.SpawnBlob = SpawnBlob;
        this.paintColor = paintColor;
        targetType = TargetType.None;
    }

    /// <summary>
    /// A right drag from the button sets the target where the drag is released.
    /// </summary>
    public void AddDragSpawn(Button_Sprite button, V_ObjectInfo_InkBuilding inkBuilding) {
        this.inkBuilding = inkBuilding;
        button.MouseRightDragUpdateFunc += (Vector3 startDrag, Vector3 endDrag) => {
            dragging = true;
            dragEndPosition = endDrag;
        };
    }

    public float GetSpawnCooldownMax() {
        return spawnCooldownMax;
    }

    public void SetSpawnCooldownTimer(float spawnCooldownMax) {
        this.spawnCooldownMax = spawnCooldownMax;
    }

    /// <summary>
    /// Another building of the same colour with a garrison is sent reinforcements; an area this
    /// colour can capture, in or next to the building's own area, is painted; anything else clears
    /// the target.
    /// </summary>
    private void SetTargetPosition(Vector3 targetPosition) {
        V_ObjectInfo_InkBuilding nearbyBuilding = V_ObjectInfo_InkBuilding.GetBuildingNearby(targetPosition);
        if (nearbyBuilding != null && nearbyBuilding != inkBuilding && nearbyBuilding.paintColor == paintColor && nearbyBuilding.garrison != null) {
            SetTarget(TargetType.Building, null, nearbyBuilding);
            return;
        }
        InkMapAreas.Single mapArea = InkMapAreas.GetSingleAt(targetPosition);
        if (mapArea.CanCapture(paintColor) && InkMapAreas.AreSameOrNeighbours(inkBuilding.mapArea, mapArea)) {
            SetTarget(TargetType.MapArea, mapArea, null);
        } else {
            SetTarget(TargetType.None, null, null);
        }
    }

    private void SetTarget(TargetType targetType, InkMapAreas.Single targetMapArea, V_ObjectInfo_InkBuilding targetInkBuilding) {
        this.targetType = targetType;
        this.targetMapArea = targetMapArea;
        this.targetInkBuilding = targetInkBuilding;
        OnSetTarget?.Invoke(this, new OnSetTargetEventArgs { targetType = targetType, targetMapArea = targetMapArea, targetInkBuilding = targetInkBuilding });
    }

    public void Update(float deltaTime) {
        if (dragging && !Input.GetMouseButton(1)) {
            dragging = false;
            SetTargetPosition(dragEndPosition);
        }

        if (targetType == TargetType.MapArea && !targetMapArea.CanCapture(paintColor)) {
            // Area captured
            SetTarget(TargetType.None, null, null);
        }

        spawnCooldown -= deltaTime;
        if (spawnCooldown <= 0f && targetType != TargetType.None) {
            spawnCooldown = spawnCooldownMax;
            if (TrySpendSpawnCost()) {
                V_ObjectLogic_PaintBlob paintBlob = SpawnBlob(position).GetLogic<V_ObjectLogic_PaintBlob>();
                if (targetType == TargetType.MapArea) {
                    paintBlob.SetTargetMapArea(targetMapArea);
                } else {
                    paintBlob.SetTargetBuilding(targetInkBuilding);
                }
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }
}

using System;
using UnityEngine;

/*
 * Ink Blob sent out by a building
 * Walks into a map area and paints it, or walks to a building and joins its garrison
 * Calls DestroySelf once its ink is used
 * */
public class V_ObjectLogic_PaintBlob : V_IObjectActiveLogic {

    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private Inklings.PaintColor paintColor;
    private Action DestroySelf;

    public V_ObjectLogic_PaintBlob(V_Object vObject, V_ObjectWalkerAnimated objectWalkerAnimated, Inklings.PaintColor paintColor, Action DestroySelf) {
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.paintColor = paintColor;
        this.DestroySelf = DestroySelf;
    }

    /// <summary>
    /// Goes to the first quadrant of the area that is not yet this colour and paints around it; with
    /// none left the blob is used up.
    /// </summary>
    public void SetTargetMapArea(InkMapAreas.Single mapArea) {
        foreach (Inklings.PaintColor testPaintColor in Inklings.GetPaintColorArr()) {
            if (testPaintColor == paintColor || testPaintColor == Inklings.PaintColor.NULL) continue;
            if (mapArea.TryGetPositionWithColor(testPaintColor, out MyUtils.PosXY_Int posXY)) {
                Vector3 paintPosition = PaintQuadrantSystem.GetSingle(posXY).GetCenterPosition();
                objectWalkerAnimated.MoveTo(paintPosition, 5f, null, position => {
                    PaintQuadrantSystem.PaintQuadrant(paintPosition, paintColor, InkMapAreas.GetDifficultyPaintSize(paintPosition));
                    DestroySelf();
                }, position => DestroySelf());
                return;
            }
        }
        DestroySelf();
    }

    /// <summary>
    /// Joins the building's garrison on arrival if it has room.
    /// </summary>
    public void SetTargetBuilding(V_ObjectInfo_InkBuilding inkBuilding) {
        objectWalkerAnimated.MoveTo(inkBuilding.vObject.GetPosition(), 10f, null, position => {
            if (inkBuilding.garrison.CanAddAmount()) {
                inkBuilding.garrison.ForceAddAmount();
            }
            DestroySelf();
        }, position => DestroySelf());
    }

    public void Update(float deltaTime) {
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }
}

using UnityEngine;
using CodeMonkey.Utils;

/// <summary>
/// Asks the OverlapSystem whether a spot is free, so OverlapSystem.Init must have run.
/// </summary>
public class V_IUnitOverlapHandler_Class : V_IUnitOverlapHandler {

    public V_IUnitOverlapHandler_Class() {
    }

    public bool CanStopMoving(Vector3 position) {
        return OverlapSystem.IsPositionEmpty(position);
    }

    public bool TryGetValidPositionAround(Vector3 position, Vector3 startingDir, V_IObjectWalker_Class.AlternativePositions alternativePositions, out Vector3 retPosition) {
        return TryGetValidPositionAround(position, startingDir, alternativePositions.distanceArr, alternativePositions.angleArr, out retPosition);
    }

    /// <summary>
    /// Candidates are tried distance by distance, and for each distance angle by angle.
    /// </summary>
    public bool TryGetValidPositionAround(Vector3 position, Vector3 startingDir, float[] possibleDistances, int[] possibleAngles, out Vector3 retPosition) {
        foreach (float distance in possibleDistances) {
            foreach (int angle in possibleAngles) {
                Vector3 testPosition = position + UtilsClass.ApplyRotationToVector(startingDir, angle) * distance;
                if (CanStopMoving(testPosition)) {
                    retPosition = testPosition;
                    return true;
                }
            }
        }
        retPosition = position;
        return false;
    }
}

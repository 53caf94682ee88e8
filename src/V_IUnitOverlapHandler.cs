/*
 * Tells whether a unit may stop at a point, and searches around a point for a valid one.
 */
using UnityEngine;

public interface V_IUnitOverlapHandler {

    bool CanStopMoving(Vector3 position);

    bool TryGetValidPositionAround(Vector3 position, Vector3 startingDir, V_IObjectWalker_Class.AlternativePositions alternativePositions, out Vector3 retPosition);

    /// <summary>
    /// Same search, taking explicit arrays of distances and angles instead of AlternativePositions.
    /// </summary>
    bool TryGetValidPositionAround(Vector3 position, Vector3 startingDir, float[] possibleDistances, int[] possibleAngles, out Vector3 retPosition);
}

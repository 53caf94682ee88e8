using UnityEngine;

/// <summary>
/// The playable rectangle of the loaded map. Init centres this object on it.
/// </summary>
public class V_MapAreas : MonoBehaviour {

    private Vector3 minPosition;
    private Vector3 maxPosition;

    public void SetMinMax(float minX, float minY, float maxX, float maxY) {
        minPosition = new Vector3(minX, minY);
        maxPosition = new Vector3(maxX, maxY);
    }

    public void Init() {
        transform.position = (minPosition + maxPosition) * .5f;
    }
}

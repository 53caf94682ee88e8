/*
 * Teleports an object to a given position; no result is returned.
 */
using UnityEngine;

public interface V_ITeleport {
    void Teleport(Vector3 position);
}

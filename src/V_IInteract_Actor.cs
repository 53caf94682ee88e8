/*
 * An interface declaring no members, so implementing it costs nothing.
 */
using UnityEngine;

public interface V_IInteract_Actor {
}

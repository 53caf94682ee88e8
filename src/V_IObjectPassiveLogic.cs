using UnityEngine;

/// <summary>
/// Logic that only reacts to events and is never updated.
/// </summary>
public interface V_IObjectPassiveLogic {
}

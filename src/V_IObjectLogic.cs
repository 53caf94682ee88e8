using UnityEngine;

/// <summary>
/// Marks a class as logic held by a V_Object.
/// </summary>
public interface V_IObjectLogic {
}

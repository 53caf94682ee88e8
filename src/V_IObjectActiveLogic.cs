/*
 * Updatable object logic with separate updates for active or inactive super-logic state.
 */
using UnityEngine;

public interface V_IObjectActiveLogic : V_IObjectLogic {
    void Update(float deltaTime);

    void UpdateAsSuperLogicActive(float deltaTime);
    void UpdateAsSuperLogicInactive(float deltaTime);
}

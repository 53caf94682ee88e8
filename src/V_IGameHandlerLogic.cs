/*
 * Game logic with setup, start and first-update stages, then deltaTime updates.
 */
using UnityEngine;

public interface V_IGameHandlerLogic {
    void Setup();
    void Start();
    void FirstUpdate();
    void Update(float deltaTime);
}

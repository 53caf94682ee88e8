/*
 * Swaps a SpriteRenderer's sprite when conditions become true, and each condition fires only once.
 * Every Update tests all remaining conditions, applies the sprite of each one that holds and
 * removes that entry. If several hold in the same frame, the one tested last wins, following the
 * dictionary's key order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BattleLib;

public class V_ObjectLogic_ConditionSpriteChanger : V_IObjectActiveLogic {

    private SpriteRenderer spriteRenderer;
    private Dictionary<Func<bool>, Sprite> conditionSpriteDic;

    public V_ObjectLogic_ConditionSpriteChanger(SpriteRenderer spriteRenderer, Dictionary<Func<bool>, Sprite> conditionSpriteDic) {
        this.spriteRenderer = spriteRenderer;
        this.conditionSpriteDic = conditionSpriteDic;
    }

    public void Update(float deltaTime) {
        // The keys are copied first, because removing entries while enumerating Keys would throw.
        Func<bool>[] conditionSpriteDicArray = new Func<bool>[conditionSpriteDic.Keys.Count];
        conditionSpriteDic.Keys.CopyTo(conditionSpriteDicArray, 0);
        
        foreach (Func<bool> testCondition in conditionSpriteDicArray) {
            if (testCondition()) {
                spriteRenderer.sprite = conditionSpriteDic[testCondition];
                conditionSpriteDic.Remove(testCondition);
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }
}

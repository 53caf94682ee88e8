/*
 * Plays an expanding-circle effect. The outer sprite is scaled to a diameter of maxSize × 2 with
 * the given color at full alpha. An inner circle grows from scale 0.01 toward 1, where it fills
 * the outer one, at a rate of 1 / time per second. Once its size is within 0.01 of 1, the inner
 * circle fades and DestroySelf runs when its alpha reaches zero.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_Effect_Circle : V_IObjectActiveLogic {

    private V_IObjectTransform objectTransform;
    private Transform transform;
    private float size;
    private Vector3 sizeVec;

    private Color color;
    private float colorA;
    
    private SpriteRenderer spriteRenderer;
    private Transform insideCircle;
    private Action DestroySelf;
    private float addTimeModifier;

    public V_ObjectLogic_Effect_Circle(V_IObjectTransform objectTransform, float maxSize, Color color, float time, Action DestroySelf) {
        this.objectTransform = objectTransform;
        this.transform = objectTransform.GetTransform();
        
        this.DestroySelf = DestroySelf;
        // The inner circle starts almost invisible.
        size = .01f;
        
        sizeVec.x = sizeVec.y;
        
        // A time of 0.5 gives a growth rate of 2 per second, so the circle reaches 0.99 after
        // about 0.49 s. A time of 0 gives infinity, so the size jumps past 1 on the first frame
        // and fading starts on the next.
        addTimeModifier = 1f / time;

        colorA = color.a;
        this.color = color;

        spriteRenderer = transform.GetComponent<SpriteRenderer>();
        spriteRenderer.color = new Color(color.r, color.g, color.b, 1);

        insideCircle = transform.Find("InsideCircle");
        insideCircle.localScale = sizeVec;
        insideCircle.GetComponent<SpriteRenderer>().color = color;
        
        transform.localScale = new Vector3(maxSize * 2f, maxSize * 2f);
    }

    public void Update(float deltaTime) {
        
        float difference = 1f - size;

        float increaseSizeAmount = deltaTime * addTimeModifier;
        
        // Alpha drops by 100 per second, so an alpha of 1 is gone within 0.01 s, in practice one
        // frame.
        if (difference < 0.01f) {
            // Fade
            colorA -= deltaTime * 100f;
            color.a = colorA;
            insideCircle.GetComponent<SpriteRenderer>().color = color;
        }
        
        
        // Growth continues during the fade.
        size += increaseSizeAmount;

        sizeVec.x = sizeVec.y = size;

        insideCircle.localScale = sizeVec;

        if (colorA <= 0) {
            DestroySelf();
        }
    }

    /// <summary>
    /// Both super-logic updates do nothing, so the effect freezes while driven that way.
    /// </summary>
    public void UpdateAsSuperLogicActive(float deltaTime) {
        
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        
    }
}

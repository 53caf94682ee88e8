/*
 * Flashes a material red and fades it back to white: a FunctionUpdater raises green and blue by 2
 * per second and finishes after about half a second.
 */
using UnityEngine;
using CodeMonkey.Utils;

public class V_ObjectTransform_BodyFlash {

    private Material bodyMaterial;

    public V_ObjectTransform_BodyFlash(Material bodyMaterial) {
        this.bodyMaterial = bodyMaterial;
    }


    public void BodyFlashRed() {
        float otherColor = 0f;
        Color color = new Color(1, 0, 0);

        FunctionUpdater.Create(() => {
            otherColor += 2f * Time.deltaTime;
            color.g = otherColor;
            color.b = otherColor;
            bodyMaterial.color = color;
            // Returning true once the colour reaches white ends the updater, so each call runs one
            // independent fade.
            return otherColor >= 1f;
        });
    }

}

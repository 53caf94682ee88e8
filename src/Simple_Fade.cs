using UnityEngine;

/// <summary>
/// Fades its renderer's material in from transparent to opaque over fadeTime seconds, each time
/// reset is called.
/// </summary>
public class Simple_Fade : MonoBehaviour {

    public float fadeTime = 1f;

    private float timer = -1f;

    public void reset() {
        timer = 0f;
    }

    private void Update() {
        if (timer < 0f) return;
        timer += Time.deltaTime;
        Material material = GetComponent<Renderer>().material;
        Color color = material.color;
        color.a = Mathf.Clamp01(timer / fadeTime);
        material.color = color;
        if (timer >= fadeTime) timer = -1f;
    }
}

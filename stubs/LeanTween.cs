// Stand-in for LeanTween: value and scale tweens, stepped each frame by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only these three eases exist here; real LeanTween offers many more curves.
/// </summary>
public enum LeanTweenType { linear, easeOutQuart, easeOutQuint }

public static class LeanTween {
    private static LeanTweenRunner runner;

    public static LTDescr value(GameObject gameObject, float from, float to, float time) {
        return Add(new LTDescr(gameObject, time, null, ratio => from + (to - from) * ratio));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) {
        Vector3 from = Vector3.zero;
        return Add(new LTDescr(gameObject, time, () => from = gameObject.transform.localScale, ratio => {
            gameObject.transform.localScale = from + (to - from) * ratio;
            return ratio;
        }));
    }

    /// <summary>
    /// The tween list here has no size limit, unlike real LeanTween's fixed maximum of simultaneous
    /// tweens.
    /// </summary>
    private static LTDescr Add(LTDescr tween) {
        if (runner == null) {
            var go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        runner.tweens.Add(tween);
        return tween;
    }
}

public class LTDescr {
    private readonly GameObject gameObject;
    private readonly float time;
    private readonly Action begin;
    private readonly Func<float, float> apply;
    private LeanTweenType ease = LeanTweenType.linear;
    private Action<float> onUpdate;
    private float delay, passed;
    private bool ignoreTimeScale, begun;

    internal LTDescr(GameObject gameObject, float time, Action begin, Func<float, float> apply) {
        this.gameObject = gameObject;
        this.time = time;
        this.begin = begin;
        this.apply = apply;
    }

    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setIgnoreTimeScale(bool ignoreTimeScale) { this.ignoreTimeScale = ignoreTimeScale; return this; }

    /// <summary>Advances by one frame; false once finished or its object is gone.</summary>
    internal bool Step() {
        if (gameObject == null) return false;
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f) {
            delay -= dt;
            if (delay > 0f) return true;
            dt = -delay;
        }
        if (!begun) {
            begun = true;
            begin?.Invoke();
        }
        passed += dt;
        float t = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        float eased = ease == LeanTweenType.easeOutQuart ? 1f - MathF.Pow(1f - t, 4f)
            : ease == LeanTweenType.easeOutQuint ? 1f - MathF.Pow(1f - t, 5f) : t;
        float value = apply(eased);
        onUpdate?.Invoke(value);
        return t < 1f;
    }
}

internal sealed class LeanTweenRunner : MonoBehaviour {
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    private void Update() {
        foreach (LTDescr tween in tweens.ToArray()) {
            if (!tween.Step()) tweens.Remove(tween);
        }
    }
}

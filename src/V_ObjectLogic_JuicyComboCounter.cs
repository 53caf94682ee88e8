/*
 * Shows a combo number as a bitmap-font label, built from a prefab under an object's transform.
 * AddCounter raises the count and, from the count capped at 100, sets text size, a pop in scale,
 * shake intensity, colour and an alpha above 1. Update then decays the pop, shake and alpha every
 * frame so the label settles. ResetCounter zeroes the count and hides the label. Each constructor
 * stores itself in the static instance, so only the most recently created counter is reachable
 * that way.
 */
using System;
using UnityEngine;
using CodeMonkey.Utils;

/*
 * Creates the combo text for when player deals 
 * damage and the counters are going up.
 * */
public class V_ObjectLogic_JuicyComboCounter : V_IObjectActiveLogic {

    /// <summary>
    /// Overwritten by every constructor call.
    /// </summary>
    public static V_ObjectLogic_JuicyComboCounter instance;

    public event EventHandler<OnAddCounterEventArgs> OnAddCounter;
    public class OnAddCounterEventArgs : EventArgs {
        public int add;
        public int counter;
    }
    public event EventHandler OnResetCounter;


    private V_IObjectTransform objectTransformParent;
    private Transform transformContainer;
    private Transform transform;
    private Vector3 scaleNorm;
    private Vector3 scale;
    private int counter;
    private int fontSize;
    private float intensity;
    private float intensityDrop;
    private Vector3 originalPosition;
    private Vector3 basePosition;
    private Color color;
    private float colorA;
    private bool b_RandomMovement;
    private int textScaleBase;


    private BitmapFontLabel bitmapFontLabel;

    public V_ObjectLogic_JuicyComboCounter(V_IObjectTransform objectTransformParent, int textScaleBase) {
        instance = this;
        this.objectTransformParent = objectTransformParent;
        // The prefab is loaded by name, and its child "ComboCounter" must carry a BitmapFontLabel;
        // if the child is missing, Find returns null and later calls on transform throw.
        transformContainer = GameObject.Instantiate(Resource_Loader.Load<GameObject>("pfJuicyComboCounter"), Vector3.zero, Quaternion.identity).transform;
        transformContainer.SetParent(objectTransformParent.GetTransform());
        transformContainer.localPosition = new Vector3(0, 0);
        transformContainer.localScale = new Vector3(1, 1);
        transform = transformContainer.Find("ComboCounter");
        scale = new Vector3(1f, 1f);
        scaleNorm = new Vector3(1f, 1f);
        originalPosition = transform.localPosition;
        basePosition = originalPosition;
        intensityDrop = 5f;
        colorA = 1;
        color = new Color(1, 1, 1);

        bitmapFontLabel = transform.GetComponent<BitmapFontLabel>();
        bitmapFontLabel.SetText("0");
        // This starting scale is replaced on the first AddCounter by textScaleBase plus the capped
        // count divided by 25.
        bitmapFontLabel.SetScale(10f);
        bitmapFontLabel.SetColor(color);
        this.textScaleBase = textScaleBase;
        Hide();
    }


    public void Update(float deltaTime) {
        if (b_RandomMovement) {
            // Intensity drops by intensityDrop, 5 per second: at counter 60 it starts at 1.2 and
            // reaches 0 after 0.24 s. From then on the label holds basePosition.
            intensity -= intensityDrop * deltaTime;
            if (intensity < 0) {
                intensity = 0;
            }
            transform.localPosition = basePosition + MyUtils.GetRandomDir() * intensity;
        }


        // Each frame removes a 5·deltaTime fraction of the extra scale: at 60 fps that is about 8%
        // per frame, so the pop fades quickly toward scaleNorm.
        scale.x -= scale.x * 5f * deltaTime;
        scale.y -= scale.y * 5f * deltaTime;
        transform.localScale = scaleNorm + scale;

        // Alpha falls by 1 per second and bottoms out at 0.2, so a faded counter stays faintly
        // visible. Starting from 2.5, it takes 2.3 s to reach the floor.
        colorA -= 1 * deltaTime;
        if (colorA < .2f) {
            colorA = .2f;
        }
        color.a = colorA;
        bitmapFontLabel.SetColor(color);
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }


    public void AddCounter(int amt) {
        // A zero amount changes nothing and raises no event. Negative amounts are applied like any
        // other.
        if (amt == 0) {
            return;
        }
        transform.gameObject.SetActive(true);
        counter += amt;
        bitmapFontLabel.SetText(counter.ToString());

        int cRef = counter;
        // Visual effects use the count capped at 100, so size, pop and shake stop growing past 100
        // while the text keeps counting.
        if (cRef > 100) {
            cRef = 100;
        }

        // Example: textScaleBase 10 and counter 50 give a scale of 12.
        bitmapFontLabel.SetScale(textScaleBase + (float)cRef / 25f);

        b_RandomMovement = false;
        intensity = cRef / 50f;
        // The shake threshold uses the uncapped counter and is rechecked on every add, so shaking
        // starts at 60 and is switched off while the counter is below 60.
        if (counter >= 60) {
            b_RandomMovement = true;
        }

        // Example: counter 35 adds 0.5 to scaleNorm, so the label pops to 1.5 and then shrinks in
        // Update.
        scale.x = cRef / 70f;
        scale.y = cRef / 70f;
        transform.localScale = scaleNorm + scale;

        colorA = 1;
        color = MyUtils.GetColor255(255, 255, 255);
        // The thresholds are checked in rising order, and each later match overrides the earlier
        // one. Example: counter 45 ends with alpha 1.6 and colour (36, 225, 0).
        if (counter >= 20) { colorA = 1.3f; }
        if (counter >= 40) { colorA = 1.6f; }
        if (counter >= 60) { colorA = 2f; }
        if (counter >= 80) { colorA = 2.5f; }

        if (counter >= 20) {
            color = MyUtils.GetColor255(0, 160, 255);
        }
        if (counter >= 40) {
            color = MyUtils.GetColor255(36, 225, 0);
        }
        if (counter >= 60) {
            color = MyUtils.GetColor255(255, 227, 0);
        }
        if (counter >= 80) {
            color = MyUtils.GetColor255(255, 127, 28);
        }
        if (counter >= 100) {
            color = MyUtils.GetColor255(255, 58, 242);
        }
        color.a = colorA;
        bitmapFontLabel.SetColor(color);

        OnAddCounter?.Invoke(this, new OnAddCounterEventArgs {
            add = amt,
            counter = counter
        });
    }

    public int GetCounter() {
        return counter;
    }

    /// <summary>
    /// Colour, scale and shake are left as they are; the next AddCounter recomputes all of them
    /// from the new count.
    /// </summary>
    public void ResetCounter() {
        counter = 0;
        Hide();
        OnResetCounter?.Invoke(this, EventArgs.Empty);
    }

    private void Hide() {
        transform.gameObject.SetActive(false);
    }
}

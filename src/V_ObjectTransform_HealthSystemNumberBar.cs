/*
 * Builds a health bar under the parent object at a given offset, with a grey back and a red fill.
 * Construction, damage and heal events each scale the fill by the health system's current ratio.
 * With hideBarWhenFull set, the bar is shown only while health is below full. DestroySelf
 * unsubscribes from the health system.
 */
using UnityEngine;


public class V_ObjectTransform_HealthSystemNumberBar : V_IDestroySelf {

    private V_IObjectTransform objectTransformParent;
    private Transform transform;
    private V_IHealthSystemNumber healthSystemNumber;
    /// <summary>
    /// When true, UpdateVisualHealthNumber deactivates the whole bar at a ratio of 1 or more.
    /// </summary>
    private bool hideBarWhenFull;

    public V_ObjectTransform_HealthSystemNumberBar(V_IObjectTransform objectTransformParent, V_IHealthSystemNumber healthSystemNumber, Vector3 offset, Vector3 healthBarSize, bool hideBarWhenFull) {
        this.objectTransformParent = objectTransformParent;
        this.healthSystemNumber = healthSystemNumber;
        this.hideBarWhenFull = hideBarWhenFull;

        GameObject go = new GameObject("V_ObjectTransform_HealthNumberBar");
        transform = go.transform;
        transform.SetParent(objectTransformParent.GetTransform());
        transform.localPosition = offset;
        // The visuals must be built before the first UpdateVisualHealthNumber call below, because
        // that call scales healthBarIn.
        SetupVisualHealthNumber(healthBarSize);

        healthSystemNumber.OnDead += HealthSystemNumber_OnDead;
        healthSystemNumber.OnDamaged += HealthSystemNumber_OnDamaged;
        healthSystemNumber.OnDamagedStillAlive += HealthSystemNumber_OnDamagedStillAlive;
        healthSystemNumber.OnHeal += HealthSystemNumber_OnHeal;

        UpdateVisualHealthNumber(healthSystemNumber.GetHealthRatio());
    }

    private void HealthSystemNumber_OnDead(object sender, V_IHealthSystemNumber_Class.OnDeadEventArgs e) {
    }

    private void HealthSystemNumber_OnDamaged(object sender, V_IHealthSystemNumber_Class.OnDamagedEventArgs e) {
        UpdateVisualHealthNumber(healthSystemNumber.GetHealthRatio());
    }

    private void HealthSystemNumber_OnDamagedStillAlive(object sender, V_IHealthSystemNumber_Class.OnDamagedEventArgs e) {
    }

    private void HealthSystemNumber_OnHeal(object sender, V_IHealthSystemNumber_Class.OnHealEventArgs e) {
        UpdateVisualHealthNumber(healthSystemNumber.GetHealthRatio());
    }

    #region Visual
    /// <summary>
    /// Pivot transform whose x scale is set to the health ratio; the red fill is its child.
    /// </summary>
    private Transform healthBarIn;
    private void SetupVisualHealthNumber(Vector3 healthBarSize) {
        // HealthNumber
        GameObject goHealthBar = new GameObject("HealthNumber", typeof(SpriteRenderer));
        goHealthBar.transform.parent = transform;
        // healthBarSize scales the whole bar; the parts below use unit sizes relative to it.
        goHealthBar.transform.localScale = healthBarSize;
        goHealthBar.transform.localPosition = new Vector3(0, 0, 0);


        GameObject goBar = new GameObject("Bar", typeof(SpriteRenderer));
        goBar.transform.SetParent(goHealthBar.transform);
        goBar.transform.localScale = new Vector3(1, 1);
        // Bar sits at the left edge and BarIn is offset +0.5 inside it, so scaling Bar's x keeps
        // the fill's left edge fixed. At a ratio of 0.25 the fill's center is at -0.5 + 0.5 * 0.25
        // = -0.375 and its width is 0.25, so it spans -0.5 to -0.25.
        goBar.transform.localPosition = new Vector3(-.5f, 0, 0);
        healthBarIn = goBar.transform;

        GameObject goBarIn = new GameObject("BarIn", typeof(SpriteRenderer));
        goBarIn.transform.SetParent(healthBarIn);
        goBarIn.transform.localScale = new Vector3(1, 1);
        goBarIn.transform.localPosition = new Vector3(.5f, 0, 0);
        SpriteRenderer spriteRenderer = goBarIn.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = GeneralAssets.i.s_White;
        // 10155 draws the red fill above the grey back, which uses 10150.
        spriteRenderer.sortingOrder = 10155;
        spriteRenderer.color = MyUtils.GetColor255(255, 0, 0, 255);

        GameObject goBarBack = new GameObject("BarBack", typeof(SpriteRenderer));
        goBarBack.transform.SetParent(goHealthBar.transform);
        goBarBack.transform.localScale = new Vector3(1, 1);
        goBarBack.transform.localPosition = new Vector3(0, 0, 0);
        SpriteRenderer spriteRenderer1 = goBarBack.GetComponent<SpriteRenderer>();
        spriteRenderer1.sprite = GeneralAssets.i.s_White;
        spriteRenderer1.sortingOrder = 10150;
        spriteRenderer1.color = MyUtils.GetColor255(50, 50, 50, 255);
    }

    private void UpdateVisualHealthNumber(float healthRatio) {
        healthBarIn.localScale = new Vector3(healthRatio, 1, 1);
        if (hideBarWhenFull) {
            // A ratio of exactly 1 hides the bar and 0.99 shows it; a ratio of 0 still shows it.
            transform.gameObject.SetActive(healthRatio < 1);
        }
    }
    #endregion

    public void DestroySelf() {
        healthSystemNumber.OnDead -= HealthSystemNumber_OnDead;
        healthSystemNumber.OnDamaged -= HealthSystemNumber_OnDamaged;
        healthSystemNumber.OnDamagedStillAlive -= HealthSystemNumber_OnDamagedStillAlive;
        healthSystemNumber.OnHeal -= HealthSystemNumber_OnHeal;
    }
}

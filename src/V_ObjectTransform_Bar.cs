/*
 * Builds a world-space progress bar under a parent transform from white sprites: a dark grey back
 * and a coloured fill. The fill hangs from a pivot object placed at the bar's left edge, so
 * UpdateVisualBar scales only the pivot's x by the ratio and the fill shrinks toward the left. The
 * bar starts empty.
 */
using UnityEngine;
using V_AnimationSystem;
using static V_IObjectTransform_Class;

public class V_ObjectTransform_Bar : V_IDestroySelf {

    private V_IObjectTransform objectTransformParent;
    private Transform transform;
    private Transform barIn;

    public V_ObjectTransform_Bar(V_IObjectTransform objectTransformParent, Color color, Vector3 offset, Vector3 barSize) {
        this.objectTransformParent = objectTransformParent;
        GameObject gameObject = new GameObject("V_ObjectTransform_Bar");
        transform = gameObject.transform;
        transform.SetParent(objectTransformParent.GetTransform());
        transform.localPosition = offset;
        SetupVisualBar(color, barSize);
        UpdateVisualBar(0);
    }


    private void SetupVisualBar(Color color, Vector3 barSize) {
        // The container is scaled to barSize, so its children can be laid out in a unit square
        // from -0.5 to +0.5.
        GameObject barContainerGO = new GameObject("Bar", typeof(SpriteRenderer));
        barContainerGO.transform.parent = transform;
        barContainerGO.transform.localScale = barSize;
        barContainerGO.transform.localPosition = new Vector3(0, 0, 0);

        GameObject barGO = new GameObject("Bar", typeof(SpriteRenderer));
        barGO.transform.SetParent(barContainerGO.transform);
        barGO.transform.localScale = new Vector3(1, 1);
        // The pivot sits at the container's left edge, -0.5 in unit space; scaling it in x
        // stretches the fill out from that edge.
        barGO.transform.localPosition = new Vector3(-.5f, 0, 0);
        barIn = barGO.transform;

        GameObject barInGO = new GameObject("BarIn", typeof(SpriteRenderer));
        barInGO.transform.SetParent(barIn);
        barInGO.transform.localScale = new Vector3(1, 1);
        // The +0.5 offset lines the fill's left edge up with the pivot. Example: a ratio of 0.25
        // covers the container from -0.5 to -0.25.
        barInGO.transform.localPosition = new Vector3(+.5f, 0, 0);
        SpriteRenderer barInSprite = barInGO.GetComponent<SpriteRenderer>();
        barInSprite.sprite = GeneralAssets.i.s_White;
        // A sorting order above the back's 10150 draws the fill on top of the back.
        barInSprite.sortingOrder = 10155;
        barInSprite.color = color;

        GameObject barBackGO = new GameObject("BarBack", typeof(SpriteRenderer));
        barBackGO.transform.SetParent(barContainerGO.transform);
        barBackGO.transform.localScale = new Vector3(1, 1);
        barBackGO.transform.localPosition = new Vector3(0, 0, 0);
        SpriteRenderer barBackSprite = barBackGO.GetComponent<SpriteRenderer>();
        barBackSprite.sprite = GeneralAssets.i.s_White;
        barBackSprite.sortingOrder = 10150;
        barBackSprite.color = MyUtils.GetColor255(50, 50, 50);
    }


    public void UpdateVisualBar(float ratio) {
        // The ratio is not clamped: values above 1 overrun the right edge, and negative values
        // flip the fill to the left.
        barIn.localScale = new Vector3(ratio, 1f, 1f);
    }

    public void DestroySelf() {
    }

}

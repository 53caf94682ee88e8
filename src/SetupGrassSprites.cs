/*
 * Scatters foliage sprites over the rectangle between mapAreasMin and mapAreasMax on a jittered
 * grid, either in Awake when runOnAwake is set or when MyAwake is called. Each object gets a
 * PositionSpriteSorter that sets its sorting order once and then removes itself. When addHitboxes
 * is set, it also gets a box collider sized by sprite name. With testMapAreas the same walk runs
 * but no objects are created.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetupGrassSprites : MonoBehaviour {

    public List<Sprite> grassSprites = new List<Sprite>();
    public float distanceModifier = 1f;
    public int offset = -9000;
    public bool testMapAreas;
    public string testMapAreasName;
    public bool addHitboxes;
    public bool runOnAwake;
    public Vector3 mapAreasMin;
    public Vector3 mapAreasMax;

    private void Awake() {
        if(runOnAwake) {
            MyAwake();
        }
    }

    public void MyAwake() {
        // These defaults are overwritten below by mapAreasMin and mapAreasMax.
        float startX = -600;
        float startY = -400;
        float lastSpriteX = 0;
        float lastSpriteY = 0;

        float endX = 1200;
        float endY = 2000;

        startX = mapAreasMin.x;
        startY = mapAreasMin.y;
        endX = mapAreasMax.x;
        endY = mapAreasMax.y;


        while (startY + lastSpriteY < endY) {

            // Each spot is offset by up to 5 units times distanceModifier on both axes.
            Vector3 pos = new Vector3(startX + lastSpriteX + Random.Range(-5f, 5f) * distanceModifier, startY + lastSpriteY + Random.Range(-5f, 5f) * distanceModifier);

            if (!testMapAreas) {
                Sprite sprite = GetRandomSprite();

                GameObject go = new GameObject("Tree", typeof(SpriteRenderer), typeof(PositionSpriteSorter));
                go.name = "Tree";
                go.GetComponent<SpriteRenderer>().sprite = sprite;
                go.GetComponent<PositionSpriteSorter>().SetOffset(offset);
                go.GetComponent<PositionSpriteSorter>().runOnlyOnce = true;

                if(addHitboxes) {
                    BoxCollider2D bc = go.AddComponent<BoxCollider2D>();
                    go.layer = 12;

                    SetupHitboxSize(bc, sprite);
                }

                go.transform.position = pos;
            }

            // Steps are 8 to 20 units scaled by distanceModifier, which must be positive for the
            // loop to end. Example: with modifier 1, startX 0 and endX 30, steps of 12, 13 and 9
            // give spots near 0, 12 and 25; x then reaches 34 and the row restarts higher.
            lastSpriteX = lastSpriteX + Random.Range(8f, 20f) * distanceModifier;
            if (startX + lastSpriteX >= endX) {
                lastSpriteX = 0;
                lastSpriteY = lastSpriteY + Random.Range(8f, 20f) * distanceModifier;
            }

        }

    }

    private Sprite GetRandomSprite() {
        return grassSprites[Random.Range(0, grassSprites.Count)];
    }

    /// <summary>
    /// Only three sprite names get explicit sizes and offsets; any other sprite keeps the size the
    /// collider had when it was added.
    /// </summary>
    private void SetupHitboxSize(BoxCollider2D collider, Sprite sprite) {
        switch (sprite.name) {
            case "GSS_Foliage_Forest_big_cypress_01_M":
                collider.size = new Vector2(8, 15);
                collider.offset = new Vector2(0, 3.9f);
                break;
            case "GSS_Foliage_Forest_big_tree_leaf_01_M":
                collider.size = new Vector2(14, 18);
                collider.offset = new Vector2(0, 4.9f);
                break;
            case "GSS_Foliage_Forest_big_tree_needle_04_M":
                collider.size = new Vector2(11.2f, 15.5f);
                collider.offset = new Vector2(-0.5f, 2.6f);
                break;
        }
    }
}

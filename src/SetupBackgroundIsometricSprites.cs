/*
 * Fills a rectangle with randomly chosen background tiles for an environment and parents every
 * tile under one container GameObject. Awake creates an empty container so GetContainer has a
 * target before Setup runs. Each Setup destroys the previous container and rebuilds the whole grid
 * row by row.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetupBackgroundIsometricSprites : MonoBehaviour {

    public List<Sprite> backgroundTileSpriteList;
    public List<Sprite> backgroundTileSpriteDesertList;
    public List<Sprite> backgroundTileSpriteVolcanoList;

    public int sortingOrder;

    private GameObject container;
    private List<GameObject> gameObjectList;

    private void Awake() {
        if (container != null) return;

        container = new GameObject();
        container.transform.position = Vector3.zero;
        container.name = "BackgroundTileSprite";
        

    }

    public Transform GetContainer() {
        return container.transform;
    }

    /// <summary>
    /// Grass and Random (through default) use the grass list; the chosen list must not be empty, or
    /// the index throws.
    /// </summary>
    private Sprite GetRandomSprite(OvermapNode.Environment environment) {
        switch (environment) {
            default:
            case OvermapNode.Environment.Grass:
                return backgroundTileSpriteList[Random.Range(0, backgroundTileSpriteList.Count)];
            case OvermapNode.Environment.Desert:
                return backgroundTileSpriteDesertList[Random.Range(0, backgroundTileSpriteDesertList.Count)];
            case OvermapNode.Environment.Volcano:
                return backgroundTileSpriteVolcanoList[Random.Range(0, backgroundTileSpriteVolcanoList.Count)];

        }
    }

    public void Setup(float startX, float startY, float endX, float endY, OvermapNode.Environment environment) {
        if (container != null) {
            // Container exists, destroy it
            Destroy(container);
        }

        container = new GameObject();
        container.transform.position = Vector3.zero;
        container.name = "BackgroundTileSprite";

        Vector3 pos = new Vector3(startX, startY);
        // Tiles are placed left to right, and each step moves by the width of the sprite just
        // placed. A row wraps once x passes endX and moves up by the height of the last sprite in
        // that row.
        while (pos.y < endY) {

            Sprite sprite = GetRandomSprite( environment);
            
            GameObject go = new GameObject("BackgroundTileSprite", typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = sprite;
            go.GetComponent<SpriteRenderer>().sortingOrder = this.sortingOrder;
            go.transform.position = pos;
            go.transform.parent = container.transform;

            pos.x += sprite.bounds.size.x ;
            // Example: startX 0, endX 10 and width 4 place tiles at 0, 4 and 8; x then reaches 12,
            // so the last tile can overhang endX.
            if(pos.x > endX) {
                pos.x = startX;
                pos.y += sprite.bounds.size.y;
            }

        }

    }


}

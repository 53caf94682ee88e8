/*
 * Inspector test version of the background tiler. At Awake it fills the rectangle from
 * startX,startY to endX,endY with random tiles from a single list, under a new container.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetupBackgroundIsometricSprites_ArtistTester : MonoBehaviour {

    public List<Sprite> backgroundTileSpriteList;

    public float startX;
    public float startY;
    public float endX;
    public float endY;

    public int sortingOrder;

    private void Awake() {
        GameObject container = new GameObject();
        container.transform.position = Vector3.zero;
        container.name = "BackgroundTileSprite";
        

        Vector3 pos = new Vector3(startX, startY);
        // Uses the same walk as the main tiler: step by each sprite's width, wrap after passing
        // endX and rise by the last sprite's height. The list must not be empty.
        while(pos.y < endY) {

            Sprite sprite = GetRandomSprite();
            
            GameObject go = new GameObject("BackgroundTileSprite", typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = sprite;
            go.GetComponent<SpriteRenderer>().sortingOrder = this.sortingOrder;
            go.transform.position = pos;
            go.transform.parent = container.transform;

            pos.x += sprite.bounds.size.x ;
            if(pos.x > endX) {
                pos.x = startX;
                pos.y += sprite.bounds.size.y;
            }

        }


    }

    private Sprite GetRandomSprite() {
        return backgroundTileSpriteList[Random.Range(0, backgroundTileSpriteList.Count)];
    }



}

/*
 * Sets the SpriteRenderer sorting order from world y every tenth of a second, so lower sprites
 * draw in front. The first update happens on the first LateUpdate because the timer starts at
 * zero. With runOnlyOnce it fires the callback and removes only this component.
 */
using UnityEngine;
          
public class PositionSpriteSorter : MonoBehaviour {
    
    public int offset;

    private const int sortingOrderBase = 5000;
    private SpriteRenderer spriteRenderer;
    public bool runOnlyOnce;
    public MyUtils.DelVoid onSetSortingOrderOnce;
    private float timer;
    private const float timerMax = .1f;

    private void Awake() {
        spriteRenderer = transform.GetComponent<SpriteRenderer>();
    }

    public void SetOffset(int offset) {
        this.offset = offset;
    }

	private void LateUpdate () {
        timer -= Time.deltaTime;
        if (timer <= 0f) {
            timer = timerMax;
            // Example: y 12.7 gives (int)4987.3 = 4987, and an offset of -9000 then gives -4013.
            spriteRenderer.sortingOrder = (int)(sortingOrderBase - transform.position.y) + offset;
            if (runOnlyOnce) {
                if (onSetSortingOrderOnce != null) onSetSortingOrderOnce();
                Destroy(this);
            }
        }
	}
}

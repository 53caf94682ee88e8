/*
 * Spawns a burst of flying debris sprites. Spawn makes a holder object and the emitter, which
 * loads the debris sprites once, creates the pieces as children and registers itself with
 * FunctionUpdater. Each frame the emitter's Update moves every Single and drops those that report
 * they are finished. Once the list is empty it marks itself fully destroyed, which is the value
 * its updater lambda returns.
 */
using System.Collections.Generic;
using UnityEngine;

using CodeMonkey.Utils;

public class Emiter_DebrisFlying {
    /// <summary>
    /// Loaded on first use and shared by all emitters.
    /// </summary>
    private static Sprite[] spriteList;

    private SpriteRenderer spriteRenderer;
    private List<Single> singleList;
    private float timer;
    private bool bDestroySelf;
    private bool bIsFullyDestroyed;

    private Emiter_DebrisFlying(Transform parent, Vector3 dir, int debrisCount) {
        if (spriteList == null) {
            spriteList = Resources.LoadAll<Sprite>("DebrisSmall");
        }

        singleList = new List<Single>();
        for (int i = 0; i < debrisCount; i++) {
            singleList.Add(new Single(parent, dir));
        }

        // Called right away, so the emitter drives itself through FunctionUpdater without any
        // outside reference to it.
        DestroySelf();
    }

    public static void Spawn(Vector3 position, Vector3 dir, int debrisCount=20) {
        var gameObject = new GameObject();
        gameObject.transform.position = position;
        gameObject.transform.localScale = Vector3.one;

        new Emiter_DebrisFlying(gameObject.transform, dir, debrisCount);
    }

    public void Update() {
        for (int i=0; i<singleList.Count; i++) {
            if (singleList[i].Update()) {
                // i-- keeps the loop from skipping the element that shifts into the removed slot.
                singleList.RemoveAt(i);
                i--;
            }
        }

        if (bDestroySelf) {
            if (singleList.Count <= 0) {
                bIsFullyDestroyed = true;
            }
        }
    }

    public void DestroySelf() {
        bDestroySelf = true;
        FunctionUpdater.Create(()=> {
            Update();
            return bIsFullyDestroyed;
        });
    }

    public class Single {
        private Transform transform;
        private SpriteRenderer spriteRenderer;
        private Vector3 pos;
        private Vector3 dir;
        private Vector3 eulerAngles;
        private float scale;
        private Vector3 localScale;
        private float speed;
        private float timer;

        public Single(Transform parent, Vector3 dir) {
            // dir is passed to UtilsClass.ApplyRotationToVector with a random whole number from
            // -30 to 29, since the int overload of Range excludes its maximum.
            this.dir = UtilsClass.ApplyRotationToVector(dir, UnityEngine.Random.Range(-30, 30));

            var gameObject = new GameObject("DebrisSingle", typeof(SpriteRenderer));
            gameObject.transform.parent = parent;
            this.transform = gameObject.transform;
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = 20000;
            spriteRenderer.sprite = spriteList[UnityEngine.Random.Range(0, spriteList.Length)];

            // Pieces start scattered within 10 units of the holder and sort with order 20000.
            pos = new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f));
            transform.localPosition = pos;

            speed = UnityEngine.Random.Range(150f, 300f);
            scale = UnityEngine.Random.Range(0.5f, 1.6f);
            localScale = new Vector3(scale, scale);
            eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));

            transform.localScale = localScale;
            transform.localEulerAngles = eulerAngles;
        }

        public bool Update() {
            timer += Time.deltaTime;

            pos += dir * speed * Time.deltaTime;
            // Speed decays by three times itself per second, roughly e^(-3t): a piece at 300 drops
            // to 150 after about 0.23 s. Spin follows speed.
            speed -= speed * 3f * Time.deltaTime;
            eulerAngles.z += speed * 10f * Time.deltaTime;

            // Once speed is 150 or less, the piece shrinks by 2 per second. x and y start equal
            // and shrink together, so checking x clamps both to zero; for example, scale 1.6 is
            // gone 0.8 s later.
            if (speed <= 150f) {
                localScale.x -= 2f * Time.deltaTime;
                localScale.y -= 2f * Time.deltaTime;
                if (localScale.x <= 0f) {
                    localScale.x = 0f;
                    localScale.y = 0f;
                }
            }

            transform.localPosition = pos;
            transform.localEulerAngles = eulerAngles;
            transform.localScale = localScale;

            // Each piece lives 2 s, then destroys its object and returns true so the emitter
            // removes it.
            if (timer >= 2f) {
                DestroySelf();
                return true;
            }
            else {
                return false;
            }
        }

        private void DestroySelf() {
            UnityEngine.Object.Destroy(transform.gameObject);
        }
    }
}

/*
 * Tells Loader that the target scene has started by calling LevelLoaded from this scene's Start.
 */
using UnityEngine;

public class Loader_Callback : MonoBehaviour{
    private void Start() {
        Loader.LevelLoaded();
    }
}

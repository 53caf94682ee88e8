/*
 * On Awake, applies the stored resolution and fullscreen setting once, then clears the flag so
 * later loads skip it.
 */
using UnityEngine;

public class OptionsRefreshResolution : MonoBehaviour {
    
    private void Awake() {
        if (Options.forceRefreshResolution) {
            Screen.SetResolution(Options.ResolutionWidth, Options.ResolutionHeight, Options.Fullscreen);
            Options.forceRefreshResolution = false;
        }
    }

}

using UnityEngine;

/// <summary>
/// Keeps its object alive across scene loads.
/// </summary>
public class Dont_Destroy_On_Load : MonoBehaviour {

    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }
}

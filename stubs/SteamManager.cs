// Stand-in for the Steamworks.NET SteamManager component: SteamAPI.Init fails here, so Initialized stays false.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour {
    public static bool Initialized { get; private set; }

    private void Awake() {
        Initialized = SteamAPI.Init();
        if (!Initialized) Debug.Log("[Steamworks.NET] SteamAPI.Init() failed: Steam is not running.");
    }

    private void Update() {
        if (Initialized) SteamAPI.RunCallbacks();
    }

    /// <summary>Opens the workshop, or one item of it, in the Steam overlay.</summary>
    public static void ShowWorkshop(string workshopId = null) {
        SteamFriends.ActivateGameOverlayToWebPage(workshopId == null
            ? "http://steamcommunity.com/app/YOUR_STEAM_APP_ID/workshop/"
            : "http://steamcommunity.com/sharedfiles/filedetails/?id=" + workshopId);
    }
}

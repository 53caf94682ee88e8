/*
 * Loads scenes in two steps through an intermediate "LoadingScreen" scene. Load or LoadAsync
 * stores the target and callbacks in static fields, which survive the scene change, and opens the
 * loading screen. A Loader there either loads the target at once from LateUpdate, or starts an
 * async load in Start. The async load is held back until progress reaches 0.9 and
 * canCompleteAsyncLevelLoad returns true. A Loader_Callback in the target scene then calls
 * LevelLoaded, which fires loadDelegate once.
 */
using CodeMonkey.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour {
    public delegate bool DelCanCompleteAsyncLevelLoad();
    public delegate void DelOnAsyncLevelLoadReadyToComplete();
    public delegate void LoadDelegate(string level);
    public static LoadDelegate loadDelegate;
    public static bool loadAsync;

    public static string loadLevel = null;

    private static DelOnAsyncLevelLoadReadyToComplete onAsyncLevelLoadReadyToComplete;
    private static DelCanCompleteAsyncLevelLoad canCompleteAsyncLevelLoad;
    private static AsyncOperation asyncOperation;

    private static string activeScene;

    private static float loadStartTime;

    private void Start() {
        if (loadAsync) {
            StartCoroutine(Coroutine_LoadAsync());
        }
    }
    private void Update() {
        if (asyncOperation != null) {
            // While activation is held back, Unity stops progress at 0.9, so this is the earliest
            // point at which the scene can be switched.
            if (asyncOperation.progress >= 0.9f) {//Load mostly done
                // The ready callback runs only once, because it is cleared right after.
                if (onAsyncLevelLoadReadyToComplete != null) {
                    onAsyncLevelLoadReadyToComplete();
                    onAsyncLevelLoadReadyToComplete = null;
                }
                //Can we complete the load?
                if (canCompleteAsyncLevelLoad()) {
                    // The gate is polled every frame from 0.9 on, until it returns true.
                    asyncOperation.allowSceneActivation = true;
                }
            }
        }
    }

    private void LateUpdate() {
        if (!loadAsync) {
            Debug.Log($"Loading: {Loader.loadLevel}");
            // Used by LevelLoaded. Example: a start at 12.0 s and LevelLoaded at 12.35 s log
            // 350ms.
            Loader.loadStartTime = Time.realtimeSinceStartup;

            Loader.activeScene = null;

            Localization.ClearChangeLanguageFuncs();

            Window_Options.CleanUp();

            SceneManager.LoadScene(loadLevel);
        }
    }

    /// <summary>
    /// Cached, and reset to null on each load, so the first call after a scene change reads the new
    /// name.
    /// </summary>
    public static string GetActiveScene() {
        if (activeScene == null) activeScene = SceneManager.GetActiveScene().name;
        return activeScene;
    }

    public static bool IsMainMenu() {
        return SceneManager.GetActiveScene().name == "MainMenu"
            || SceneManager.GetActiveScene().name == "Battles_MainMenu"
            || SceneManager.GetActiveScene().name == "NinjaTycoon_MainMenu"
            || SceneManager.GetActiveScene().name == "BattleRoyaleTycoon_MainMenu";
    }

    /// <summary>
    /// Gives 0 when there is no async operation, which includes every synchronous load.
    /// </summary>
    public static float GetLoadingProgress() {
        if (asyncOperation != null) {
            return asyncOperation.progress;
        } else {
            return 0f;
        }
    }

    private IEnumerator Coroutine_LoadAsync() {
        //Start loading
        asyncOperation = SceneManager.LoadSceneAsync(loadLevel);
        // Activation is held back so that Update, not Unity, decides when the new scene replaces
        // the loading screen.
        asyncOperation.allowSceneActivation = false;
        yield return asyncOperation;
    }

    public static void LoadMainMenu() {
        // File_Save drops writes within 30 s of the last, so the game being left writes its last stats now.
        GameState_Stats.File_Save_Forced();
        // The main menu scene name is built by appending the suffix to the built game's name.
        Load(GameHandler.game + "_MainMenu");
    }

    public static void Load(string level) {
        Load(level, null);
    }

    //Load Scene
    public static void Load(string level, LoadDelegate _loadDelegate) {
        // Callbacks registered by the current scene are cleared before it unloads. The async
        // fields are reset, so the loading screen's Loader takes the synchronous path.
        InputHandler.ClearChangeInputFuncs();
        Localization.ClearChangeLanguageFuncs();
        loadLevel = level;
        loadDelegate = _loadDelegate;
        loadAsync = false;
        asyncOperation = null;
        canCompleteAsyncLevelLoad = null;
        onAsyncLevelLoadReadyToComplete = null;
        Loader.activeScene = null;
        SceneManager.LoadScene("LoadingScreen");
    }

    /// <summary>
    /// Called from Loader_Callback in the target scene. loadDelegate fires once and is cleared, and
    /// activeScene is reset so GetActiveScene reads the new scene.
    /// </summary>
    public static void LevelLoaded() {
        Debug.Log($"Level Loaded: {Loader.loadLevel} " + Mathf.Round((Time.realtimeSinceStartup - Loader.loadStartTime) * 1000f) + "ms");
        if (Loader.loadDelegate != null) {
            Loader.loadDelegate(loadLevel);
            Loader.loadDelegate = null;
            Loader.activeScene = null;
        }
    }
    public static void LoadAsync(string level, DelOnAsyncLevelLoadReadyToComplete onAsyncLevelLoadReadyToComplete, DelCanCompleteAsyncLevelLoad canCompleteAsyncLevelLoad, LoadDelegate _loadDelegate) {
        InputHandler.ClearChangeInputFuncs();
        Localization.ClearChangeLanguageFuncs();
        loadLevel = level;
        loadDelegate = _loadDelegate;
        // The loading screen's Loader sees this in Start and begins the coroutine, and its
        // LateUpdate skips the synchronous load.
        loadAsync = true;
        asyncOperation = null;
        Loader.canCompleteAsyncLevelLoad = canCompleteAsyncLevelLoad;
        Loader.onAsyncLevelLoadReadyToComplete = onAsyncLevelLoadReadyToComplete;
        Loader.activeScene = null;

        SceneManager.LoadScene("LoadingScreen", LoadSceneMode.Single);
    }
}

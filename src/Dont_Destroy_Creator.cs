/*
 * Bootstraps the game once. The first instance sets global runtime settings, logs system info,
 * runs the subsystem Init calls in order, adds persistent components and a Music_Player object,
 * then marks itself created; later instances destroy themselves. After that, its Update and
 * LateUpdate run the static updateFunc and lateUpdateFunc hooks each frame, and Update runs a
 * pending mainThreadCaller once.
 */
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using Rewired;

public class Dont_Destroy_Creator : MonoBehaviour
{
    public static Dont_Destroy_Creator instance = null;
    public static bool created = false;

    public static GameObject bitmapFont_20000;

    public static System.Action updateFunc;
    public static System.Action lateUpdateFunc;

    public static System.Action mainThreadCaller;

    private void Awake()
    {
        // created is static, so a copy in a later loaded scene is destroyed and only the first
        // instance keeps running.
        if (created)
        {
            Destroy(gameObject);
        }
        else
        {
            // -1 leaves the frame rate to the platform default.
            Application.targetFrameRate = -1;

            Time.timeScale = 1f;
            Cursor.visible = false;

            // Fixes the thread culture so number and date formatting and parsing on this thread
            // follow "en-US" rules, such as '.' as the decimal separator, whatever the system
            // locale.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

            Debug.Log("Dont_Destroy_Creator.Init();");
            Debug.Log("GAME: " + GameHandler.game);
            Debug.Log("OS:" + Application.platform + "; RAM: " + SystemInfo.systemMemorySize + "; Version: " + GameHandler.version);
            Debug.Log("GPU: " + SystemInfo.graphicsDeviceVendor + "; " + SystemInfo.graphicsDeviceName + "; VRAM: " + SystemInfo.graphicsMemorySize);

            Debug.Log("#### STEAMWORKS DISABLED");
            Debug.Log("#### ANALYTICS DISABLED");

            instance = this;
            gameObject.AddComponent<Dont_Destroy_On_Load>();

            GameHandler.InitFolders();

            Localization.Init();

            Sound_Manager.Init(Options.GetAudio);
            Music_Player.Init(Resource_Loader.Load);

            CustomSound.Init(GameHandler.LOC_CUSTOMSOUNDS, GameHandler.fileExtention_CustomSound, Workshop.LoadAudioFullPath);

            V_AnimationSystem.V_Animation.Init();
            UnitAnimDefault.Init();
            UnitAnimTypeDefault.Init();

            UnitInfo.Init();

            InputHandler.Init();
            Options.Init();

            // Devices reporting under 1000 MB of video memory get low memory mode switched on and
            // saved.
            if (SystemInfo.graphicsMemorySize < 1000)
            {
                Debug.Log("Forcing Low Memory Mode");

                Options.LowMemoryMode = true;
                Options.Save(false);

                SpriteHolder.CompressLowMemory();
            }
            SpriteHolder.CompressLowMemory();

            V_TimeScaleManager.Init();
            GameSettings.Global_Init();

            gameObject.AddComponent<SteamManager>();
            gameObject.AddComponent<Steamworks_Stats>();
            gameObject.AddComponent<TwitchIrc>();

            // Workshop content (the custom ninjas under Workshop/) and the game's web service.
            Workshop.Init();
            Workshop.LoadAll();
            WebAPI.Init();
            WebAPI.BeginSubscribeToCuratedWorkshopList(delegate (bool success) { });

            //Music
            GameObject music = new GameObject();
            music.name = "Music_Player";
            music.AddComponent<Dont_Destroy_On_Load>();
            music.AddComponent<Music_Player>();

            // created is set only after all the steps above have run.
            created = true;

            GameState_Stats.Init();
            GameState_Stats.File_Load();

            Button_UI_Passthrough.Init(UICanvas.GetUICamera);
            Button_Drag.Init(UICanvas.GetUICanvas);
        }
    }

    private void Update()
    {
        if (updateFunc != null)
        {
            updateFunc();
        }

        if (mainThreadCaller != null)
        {
            // The delegate is copied and cleared before it is invoked, so a callback that sets a
            // new mainThreadCaller queues it for the next frame instead of having it wiped.
            var iMainThreadCaller = mainThreadCaller;
            mainThreadCaller = null;
            iMainThreadCaller();
        }
    }

    private void LateUpdate()
    {
        if (lateUpdateFunc != null)
        {
            lateUpdateFunc();
        }
    }
}

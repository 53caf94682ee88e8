using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's settings, kept in Data/Options.txt as "Name=Value" lines (and in the Steam cloud
/// when it is available). The keyboard keys are the fixed bindings the control hints show.
/// </summary>
public static class Options {

    private const string CLOUD_FILE_NAME = "Options.txt";
    private static readonly string FILE_OPTIONS = GameHandler.LOC_DATA + CLOUD_FILE_NAME;

    public static float SoundVolume = 1f;
    public static float MusicVolume = .5f;
    public static float AmbientVolume = 1f;
    public static bool LowMemoryMode = false;
    public static bool EdgeScrolling = true;
    public static bool PathfindingUseMultithreading = false;
    public static int ResolutionWidth = 1280;
    public static int ResolutionHeight = 720;
    public static bool Fullscreen = true;
    public static bool ArcadeModeUnlocked = false;
    /// <summary>
    /// Set when the resolution should be applied; OptionsRefreshResolution applies it and clears it.
    /// </summary>
    public static bool forceRefreshResolution = false;

    private static Localization.Language? language;

    public static KeyCode K_Attack_X = KeyCode.J;
    public static KeyCode K_Attack_Y = KeyCode.K;
    public static KeyCode K_Counter = KeyCode.L;
    public static KeyCode K_Dash = KeyCode.Space;
    public static KeyCode K_ComboWindow = KeyCode.C;
    public static KeyCode K_ZoomIn = KeyCode.Period;
    public static KeyCode K_ZoomOut = KeyCode.Minus;
    public static KeyCode K_HideUI = KeyCode.H;
    public static KeyCode K_Move_Down = KeyCode.S;
    public static KeyCode K_Move_Up = KeyCode.W;
    public static KeyCode K_Move_Left = KeyCode.A;
    public static KeyCode K_Move_Right = KeyCode.D;
    public static KeyCode K_Menu_Select = KeyCode.Return;
    public static KeyCode K_Menu_Back = KeyCode.Escape;
    public static KeyCode K_Menu_Next = KeyCode.E;
    public static KeyCode K_Menu_Prev = KeyCode.Q;
    public static KeyCode K_StartButton = KeyCode.Escape;
    public static KeyCode K_SelectButton = KeyCode.Tab;
    public static KeyCode K_RunOvermapSim = KeyCode.F;
    public static KeyCode K_Menu_Action_1 = KeyCode.Z;
    public static KeyCode K_Menu_Action_2 = KeyCode.X;
    public static KeyCode K_Time_Paused = KeyCode.Alpha1;
    public static KeyCode K_Time_Normal = KeyCode.Alpha2;
    public static KeyCode K_Time_Fast = KeyCode.Alpha3;
    public static KeyCode K_Time_SuperFast = KeyCode.Alpha4;
    public static KeyCode K_Rotate = KeyCode.R;

    /// <summary>
    /// Reads the settings file, applies its language and asks for its resolution to be applied.
    /// </summary>
    public static void Init() {
        if (File.Exists(FILE_OPTIONS)) Load(File.ReadAllText(FILE_OPTIONS));
        forceRefreshResolution = true;
    }

    public static float GetAudio(Sound_Manager.AudioType audioType) {
        switch (audioType) {
            default:
            case Sound_Manager.AudioType.Sound:     return SoundVolume;
            case Sound_Manager.AudioType.Music:     return MusicVolume;
            case Sound_Manager.AudioType.Ambient:   return AmbientVolume;
        }
    }

    /// <summary>
    /// True until a language has been chosen.
    /// </summary>
    public static bool ShowChooseLanguage() {
        return language == null;
    }

    public static void SetLanguage(Localization.Language language) {
        Options.language = language;
        Localization.SetLanguage(language);
        Save(true);
    }

    public static void UnlockArcadeMode() {
        ArcadeModeUnlocked = true;
        Save(true);
    }

    /// <summary>
    /// Writes the settings file; with saveToCloud also the Steam cloud copy, which settings that
    /// belong to this machine leave out.
    /// </summary>
    public static void Save(bool saveToCloud) {
        string save = string.Join("\n", new string[] {
            "Language=" + language,
            "SoundVolume=" + SoundVolume.ToString(CultureInfo.InvariantCulture),
            "MusicVolume=" + MusicVolume.ToString(CultureInfo.InvariantCulture),
            "AmbientVolume=" + AmbientVolume.ToString(CultureInfo.InvariantCulture),
            "LowMemoryMode=" + LowMemoryMode,
            "EdgeScrolling=" + EdgeScrolling,
            "PathfindingUseMultithreading=" + PathfindingUseMultithreading,
            "ResolutionWidth=" + ResolutionWidth,
            "ResolutionHeight=" + ResolutionHeight,
            "Fullscreen=" + Fullscreen,
            "ArcadeModeUnlocked=" + ArcadeModeUnlocked,
        });
        Directory.CreateDirectory(GameHandler.LOC_DATA);
        File.WriteAllText(FILE_OPTIONS, save);
        if (saveToCloud) Steamworks_Cloud.Save(CLOUD_FILE_NAME, save);
    }

    /// <summary>
    /// Takes the cloud copy of the settings when Steam has one, and keeps it locally.
    /// </summary>
    public static void Cloud_Load() {
        string save = Steamworks_Cloud.Load(CLOUD_FILE_NAME);
        if (save == "-1") return;
        Load(save);
        Save(false);
    }

    /// <summary>
    /// A setting missing from the text keeps its current value.
    /// </summary>
    private static void Load(string save) {
        Dictionary<string, string> dic = save.Split('\n').Select(line => line.Trim().Split(new[] { '=' }, 2))
            .Where(pair => pair.Length == 2).ToDictionary(pair => pair[0], pair => pair[1]);
        void Read<T>(string name, ref T value, Func<string, T> parse) {
            if (dic.TryGetValue(name, out string text) && text != "") value = parse(text);
        }
        Func<string, float> parseFloat = text => float.Parse(text, CultureInfo.InvariantCulture);
        Read("SoundVolume", ref SoundVolume, parseFloat);
        Read("MusicVolume", ref MusicVolume, parseFloat);
        Read("AmbientVolume", ref AmbientVolume, parseFloat);
        Read("LowMemoryMode", ref LowMemoryMode, bool.Parse);
        Read("EdgeScrolling", ref EdgeScrolling, bool.Parse);
        Read("PathfindingUseMultithreading", ref PathfindingUseMultithreading, bool.Parse);
        Read("ResolutionWidth", ref ResolutionWidth, int.Parse);
        Read("ResolutionHeight", ref ResolutionHeight, int.Parse);
        Read("Fullscreen", ref Fullscreen, bool.Parse);
        Read("ArcadeModeUnlocked", ref ArcadeModeUnlocked, bool.Parse);
        Read("Language", ref language, text => Enum.Parse<Localization.Language>(text));
        if (language != null) Localization.SetLanguage(language.Value);
    }
}

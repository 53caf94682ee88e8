using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// A sound a unit can play: one of the game's default sounds, or a sound file from the custom
/// sounds folder or from a unit's own folder.
/// </summary>
public class CustomSound {

    public static readonly CustomSound Sword = new CustomSound("Sword", null, null);

    // Old unit saves stored the sound as this enum's index.
    private static readonly string[] oldEnumNames = { "None", "Sword" };
    private static readonly List<CustomSound> defaultSoundList = new List<CustomSound> { Sword };
    private static List<CustomSound> customSoundList = new List<CustomSound>();
    private static string extension;
    private static Func<string, AudioClip> loadAudio;

    public readonly string filePath;
    private readonly string name;
    private AudioClip clip;

    private CustomSound(string name, string filePath, AudioClip clip) {
        this.name = name;
        this.filePath = filePath;
        this.clip = clip;
    }

    /// <summary>
    /// Loads every sound file with the extension in the folder through loadAudio.
    /// </summary>
    public static void Init(string folderPath, string extension, Func<string, AudioClip> loadAudio) {
        CustomSound.extension = extension;
        CustomSound.loadAudio = loadAudio;
        customSoundList = Directory.GetFiles(folderPath, "*." + extension)
            .Select(path => new CustomSound(Path.GetFileNameWithoutExtension(path), path, loadAudio(path))).ToList();
    }

    /// <summary>
    /// The sound file "name" inside the unit's folder, or null when there is none.
    /// </summary>
    public static CustomSound TryCreateCustomSoundInsideFolder(string folderPath, string name) {
        string path = Path.Combine(folderPath, name + "." + extension);
        return File.Exists(path) ? new CustomSound(name, path, loadAudio(path)) : null;
    }

    /// <summary>
    /// The default or custom sound with this name, or null when there is none.
    /// </summary>
    public static CustomSound GetUnitSound(string name) {
        return GetUserUnitSoundList().Find(sound => sound.name == name);
    }

    public static List<CustomSound> GetUserUnitSoundList() {
        return defaultSoundList.Concat(customSoundList).ToList();
    }

    public static string GetUnitSoundNameFromOldEnumInt(int oldEnumInt) {
        return oldEnumInt >= 0 && oldEnumInt < oldEnumNames.Length ? oldEnumNames[oldEnumInt] : oldEnumNames[0];
    }

    public AudioClip audioClip {
        get {
            if (clip == null && IsDefaultSound()) clip = Resource_Loader.Load<AudioClip>("Sounds/" + name);
            return clip;
        }
    }

    public bool IsDefaultSound() {
        return defaultSoundList.Contains(this);
    }

    public string GetName() {
        return name;
    }

    public string GetNameInternal() {
        return name;
    }
}

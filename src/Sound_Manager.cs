/*
 * Plays sound effects by enum value. PlaySound loads each clip from Resources on first use and
 * caches it, then Play sends it to the given AudioSource or to one shared source created on
 * demand. Init supplies the volume function; until it is called every sound plays at full volume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects at the volume Options gives for their audio type. The clips
/// are loaded from Resources/Sounds/&lt;Sound&gt;.
/// </summary>
public static class Sound_Manager {

    public enum AudioType {
        Sound,
        Music,
        Ambient,
    }

    public enum Sound {
        Arena_GuestHit, BR_WeaponEquip_Pistol, BR_WeaponEquip_Rifle, BR_WeaponEquip_Shotgun, BR_WeaponLoad,
        BuildingPlacement_Reset, ChACheeng, ComboButtonPress, ComboTimeSlow, ComboTimeSlowCancel, CrateHit,
        GoBeginMission, Hit_Counter, Hit_HardHit, Hit_SparkHit, Hit_WrongButton, LumberjackPlonk, MinerPing,
        NinjaRecruit, Raid_Victory, Reward, UI_ButtonClick, UI_Click, UI_Confetti, UI_Move, UI_OpenWindow,
        UI_RecruitNinjaShow, Voice_Tap, Window_Open,
    }

    private static Func<AudioType, float> getVolume;
    private static AudioSource sharedAudioSource;
    private static readonly Dictionary<Sound, AudioClip> clipDic = new Dictionary<Sound, AudioClip>();

    public static void Init(Func<AudioType, float> getVolume) {
        Sound_Manager.getVolume = getVolume;
    }

    public static void PlaySound(Sound sound) {
        PlaySound(sound, Vector3.zero);
    }

    /// <summary>
    /// Plays on the given audio source, or on the shared one moved to the position when it is null.
    /// </summary>
    public static void PlaySound(Sound sound, Vector3 position, AudioSource audioSource = null) {
        if (!clipDic.TryGetValue(sound, out AudioClip clip)) {
            clip = Resource_Loader.Load<AudioClip>("Sounds/" + sound);
            // A missing clip is cached as null too, so Resources is searched only once per sound.
            clipDic[sound] = clip;
        }
        Play(clip, position, audioSource);
    }

    public static void PlaySound(CustomSound customSound, Vector3 position) {
        Play(customSound.audioClip, position, null);
    }

    private static void Play(AudioClip clip, Vector3 position, AudioSource audioSource) {
        if (audioSource == null) {
            if (sharedAudioSource == null) {
                GameObject gameObject = new GameObject("Sound_Manager");
                UnityEngine.Object.DontDestroyOnLoad(gameObject);
                // Created once and kept across scene loads, so every sound without its own source
                // shares it. Unity's null check also catches a destroyed source, which is then
                // rebuilt.
                sharedAudioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource = sharedAudioSource;
            audioSource.transform.position = position;
        }
        // The volume is always the Sound type's, even for CustomSound clips. It is 1 when Init was
        // never called.
        audioSource.PlayOneShot(clip, getVolume != null ? getVolume(AudioType.Sound) : 1f);
    }
}

namespace Sound {
}

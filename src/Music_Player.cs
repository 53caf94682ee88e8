using System;
using UnityEngine;

/// <summary>
/// Plays one looping music track, loaded from Music/&lt;Music&gt; through the loader given to Init,
/// at the music volume from Options.
/// </summary>
public class Music_Player : MonoBehaviour {

    public enum Music {
        MainMenu,
    }

    private static Func<string, UnityEngine.Object> load;
    private static Music_Player instance;

    private AudioSource audioSource;

    public static void Init(Func<string, UnityEngine.Object> load) {
        Music_Player.load = load;
    }

    private void Awake() {
        instance = this;
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.loop = true;
    }

    private void Update() {
        audioSource.volume = Options.GetAudio(Sound_Manager.AudioType.Music);
    }

    public static void Play(Music music) {
        AudioClip clip = load("Music/" + music) as AudioClip;
        if (instance.audioSource.clip == clip && instance.audioSource.isPlaying) return;
        instance.audioSource.clip = clip;
        instance.audioSource.volume = Options.GetAudio(Sound_Manager.AudioType.Music);
        instance.audioSource.Play();
    }
}

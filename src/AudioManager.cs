/*
 * Plays one clip per effect type through a single AudioSource added to the singleton in Awake, so
 * the static calls need Awake to have run. The muted flag is kept in PlayerPrefs and also drives
 * the global listener volume, so it silences every sound, not only these effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sound effects, unless muted; the muted state is kept in PlayerPrefs.
/// </summary>
public class AudioManager : Singleton<AudioManager> {
    public enum SoundEffectType { Click, Cancel, Feedback }

    const string mutedKey = "Muted";

    AudioSource audioSource;
    readonly Dictionary<SoundEffectType, AudioClip> clips = new Dictionary<SoundEffectType, AudioClip>();

    protected override void Awake() {
        base.Awake();
        audioSource = gameObject.AddComponent<AudioSource>();
        // Blank placeholder clips, one per effect.
        foreach (SoundEffectType type in Enum.GetValues(typeof(SoundEffectType))) {
            clips[type] = AudioClip.Create(type.ToString(), 1, 1, 44100, false);
        }
        // An absent key reads as 0, so a first run starts unmuted at full volume.
        AudioListener.volume = IsMuted() ? 0 : 1;
    }

    public static void PlaySoundEffect(SoundEffectType type) {
        if (!IsMuted()) {
            // When muted, playback is skipped outright, on top of the listener volume already
            // being 0.
            instance.audioSource.PlayOneShot(instance.clips[type]);
        }
    }

    public static bool IsMuted() {
        return PlayerPrefs.GetInt(mutedKey) == 1;
    }

    public static void Mute() {
        SetMuted(true);
    }

    public static void Unmute() {
        SetMuted(false);
    }

    static void SetMuted(bool muted) {
        PlayerPrefs.SetInt(mutedKey, muted ? 1 : 0);
        PlayerPrefs.Save();
        AudioListener.volume = muted ? 0 : 1;
    }
}

/*
 * Plays a sound once and forgets it. Each call makes a new object with its own AudioSource, so
 * overlapping sounds don't cut each other off. It also schedules that object's destruction for
 * when the clip ends at the given pitch.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace com.belvaro
{
    public static class QualeniaSoundAnim
    {
        // plays the clip on an audio source of its own, gone when the clip ends
        public static void PlaySound(AudioClip clip, float volume, AudioMixerGroup mixer, float pitch, bool dontDestroyOnLoad)
        {
            // A null clip still gets an object, named just "Sound ".
            var go = new GameObject("Sound " + (clip == null ? string.Empty : clip.name));
            if (dontDestroyOnLoad)
            {
                Object.DontDestroyOnLoad(go);
            }
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.pitch = pitch;
            source.outputAudioMixerGroup = mixer;
            source.Play();
            // Pitch scales playback speed, so a 2 s clip at pitch 2 lives 1 s; Abs keeps a
            // negative pitch from giving a negative delay. A null clip's object is destroyed at
            // once.
            Object.Destroy(go, clip == null ? 0f : clip.length / Mathf.Abs(pitch));
        }
    }
}

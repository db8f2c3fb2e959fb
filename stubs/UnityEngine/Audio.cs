// Stand-in for Unity's audio: a source "plays" its clip for the clip's length, and nothing is heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine {
    public class AudioSource : Behaviour {
        float mStarted = -1f;
        bool mPaused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying {
            get { return mStarted >= 0f && !mPaused && clip != null && Time.time < mStarted + clip.length; }
        }

        public void Play() {
            mStarted = Time.time;
            mPaused = false;
        }

        public void Stop() {
            mStarted = -1f;
        }

        /// <summary>
        /// Unlike Unity, pausing keeps the clip's end time running.
        /// </summary>
        public void Pause() {
            mPaused = true;
        }

        public void UnPause() {
            mPaused = false;
        }
    }
}

namespace UnityEngine.Audio {
    public class AudioMixerGroup : Object {
    }

    public class AudioMixer : Object {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Takes any name; Unity returns false for unexposed ones.
        /// </summary>
        public bool SetFloat(string name, float value) {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) {
            return values.TryGetValue(name, out value);
        }
    }
}

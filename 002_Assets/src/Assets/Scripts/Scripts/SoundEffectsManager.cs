/*
 * Plays named sound effects. Each SoundEffectManager component placed in a scene describes one
 * effect: clip, mixer group, volume and pitch. SoundEffectsController collects these on first use
 * and hands the matching one's settings to QualeniaSoundAnim.PlaySound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace com.belvaro
{
    public class SoundEffectManager: MonoBehaviour
    {
        public SoundEffectName effectName;
        public AudioClip audioClip;
        public AudioMixerGroup mixer;
        public float volume = 1.0f;
        public float pitch = 1.0f;
    }

    public class SoundEffectsController : MonoBehaviour
    {
        private static SoundEffectsController _instance;
        private Dictionary<SoundEffectName, SoundEffectManager> _effects;
        readonly QualeniaLog mLogger = QualeniaLogger.GetLog("SoundEffectsController");

        public static SoundEffectsController Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Found lazily among loaded objects, so the property yields null when no
                    // controller exists.
                    _instance = FindObjectOfType<SoundEffectsController>();
                }

                return _instance;
            }
        }

        public void PlayEffect(SoundEffectName name, bool dontDestroyOnLoad=true)
        {
            mLogger.Log("[PlayEffect] " + name);
            
            // NONE is logged but never looked up, so it plays nothing and raises no warning.
            if (name == SoundEffectName.NONE)
            {
                return;
            }

            var effect = GetEffect(name);
            if (effect != null)
            {
                QualeniaSoundAnim.PlaySound(effect.audioClip, effect.volume, effect.mixer, effect.pitch, dontDestroyOnLoad);
            }
        }
        
        private SoundEffectManager GetEffect(SoundEffectName name)
        {
            // The table is built on the first lookup, so effect components loaded after that are
            // never found.
            if (_effects == null) InitEffects();

            if (_effects.ContainsKey(name)) return _effects[name];
            
            mLogger.LogWarning("Effect [" + name + "] is not found in SoundEffectsController");

            return null;
        }

        private void InitEffects()
        {
            _effects = new Dictionary<SoundEffectName, SoundEffectManager>();
            
            var effectClips = FindObjectsOfType<SoundEffectManager>();

            for (var i = 0; i < effectClips.Length; i++)
            {
                // Add throws if two components share an effectName.
                _effects.Add(effectClips[i].effectName, effectClips[i]);
            }
        }
    }
}

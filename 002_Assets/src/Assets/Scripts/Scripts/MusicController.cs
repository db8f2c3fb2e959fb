/*
 * Plays background music through one AudioSource: an optional intro first, then clips picked at
 * random from musicClips. Each PlayMusic coroutine starts the next one through PlayNext once its
 * clip ends. A persisted pause flag holds playback back between tracks. Music and effect volumes
 * are persisted and pushed to the AudioMixer as exposed parameters.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

namespace com.belvaro
{
	[System.Serializable]
	public class MusicInfo
	{
		public string id;
		public AudioClip clip;
		public float volume = 1.0f;
	}

	public class MusicController : MonoBehaviour
	{
 
		public MusicInfo introMusic;
		public MusicInfo[] musicClips;
		public AudioSource source;

		public AudioMixer mixer;

		private static MusicController _instance;
		public static MusicController Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<MusicController>();
				}

				return _instance;
			}
		}

		private readonly PrefBool _mPaused = new PrefBool("sound.musicPaused");
		private readonly PrefFloat _musicVolume = new PrefFloat("sound.musicVolume", false, 0.0f);
		private readonly PrefFloat _sfxVolume = new PrefFloat("sound.sfxVolume", false, 0.0f);
		
		public float MusicVolume {
			get { return _musicVolume.Value; }
			set {
				_musicVolume.Value = value;
				this.mixer.SetFloat("musicVolume", value);
			}
		}

		public float SfxVolume {
			get { return _sfxVolume.Value; }
			set {
				_sfxVolume.Value = value;
				this.mixer.SetFloat("sfxVolume", value);
			}
		}

		public void Start ()
		{
			// Assigning through the properties pushes the stored values into the mixer, which
			// reading the prefs alone would not do.
			MusicVolume = _musicVolume.Value;
			SfxVolume = _sfxVolume.Value;
			
			if (introMusic != null)
			{
				StartCoroutine (PlayMusic (introMusic));
			}
			else if (musicClips.Length > 0)
			{
				PlayNext ();
			}
		}
		
		public void PlayOverride(AudioClip clip) {
			this.PlayOverride (clip, 1f);
		}
		
		public void PlayOverride(AudioClip inclip, float invol) {
			// Stopping every coroutine ends the running playlist chain, so it cannot start another
			// clip over the override. Once the override ends, PlayNext resumes the random
			// playlist.
			StopAllCoroutines ();
			StartCoroutine (PlayMusic (new MusicInfo(){id = "override", clip = inclip, volume = invol }));
		}

		private void PlayNext ()
		{
			if (musicClips.Length == 1)
			{
				StartCoroutine(PlayMusic(musicClips [0]));
			}
			else if (musicClips.Length > 1)
			{
				// prevClip is null when the current clip is not in the list, as after the intro or
				// an override, so any pick is accepted. Otherwise the loop keeps picking until it
				// gets a clip that differs from the one just played.
				var prevClip = musicClips.FirstOrDefault(x => x.clip == source.clip);
				while (true)
				{
					var clip = musicClips [Random.Range (0, musicClips.Length)];
					if (clip != prevClip)
					{
						StartCoroutine (PlayMusic (clip));
						break;
					}
				}
			}
		}

		private IEnumerator PlayMusic (MusicInfo music)
		{
			while (_mPaused.Value)
			{
				yield return null;
			}
			source.Stop ();
			source.clip = music.clip;
			source.volume = music.volume;
			source.Play ();
			
			//explicit length of intro music to not confuse it with source.isPlaying
			if (music.clip != null)
			{
				yield return new WaitForSeconds(music.clip.length);
			}
			// The loop also waits while paused, because a paused source reports isPlaying as false
			// and would otherwise move on to the next track.
			while (source.isPlaying || _mPaused.Value)
			{
				yield return null;
			}
			PlayNext ();
		}

		public void Pause ()
		{
			source.Pause ();
			_mPaused.Value = true;
		}

		public void UnPause ()
		{
			_mPaused.Value = false;
			source.UnPause ();
		}
	}
}

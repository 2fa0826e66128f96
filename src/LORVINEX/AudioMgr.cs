using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Music and sound effects on AudioSources added to the GameMgr object. The music and effect
	/// switches are saved data (BGMusicMute, SFXMute: 1 = off), so they come back after a restart
	/// and are on again after a data reset.
	/// </summary>
	public class AudioMgr
	{
		private const int SFX_SOURCES = 4;

		private GameObject owner;
		private AudioSource musicSource;
		private AudioSource[] sfxSources;
		private int sfxIndex;
		private AudioSource[] coinSources;
		private int coinIndex;

		private AudioClip bgMusic;
		private bool bgLoop = true;

		public void Init(GameObject owner)
		{
			this.owner = owner;
			musicSource = owner.AddComponent<AudioSource>();
			sfxSources = new AudioSource[SFX_SOURCES];
			for (int i = 0; i < SFX_SOURCES; i++)
			{
				sfxSources[i] = owner.AddComponent<AudioSource>();
			}
		}

		public bool IsBGMusicEnabled()
		{
			return GetSavedInt(PrefsTypes.BGMusicMute) == 0;
		}

		public bool IsSfxEnabled()
		{
			return GetSavedInt(PrefsTypes.SFXMute) == 0;
		}

		public void SetEnableBGMusic(bool enable)
		{
			SetSavedInt(PrefsTypes.BGMusicMute, enable ? 0 : 1);
			RestartBGMusic();
		}

		public void SetEnableSfx(bool enable)
		{
			SetSavedInt(PrefsTypes.SFXMute, enable ? 0 : 1);
		}

		/// <summary>
		/// Switches the music; the same looping music already set keeps playing.
		/// </summary>
		public void SetBGMusic(AudioClip clip, bool loop)
		{
			if (clip == bgMusic && loop && bgLoop && musicSource != null && musicSource.isPlaying)
			{
				return;
			}
			bgMusic = clip;
			bgLoop = loop;
			RestartBGMusic();
		}

		/// <summary>
		/// Plays the current music from the start, or silences it when music is off.
		/// </summary>
		public void RestartBGMusic()
		{
			if (musicSource == null)
			{
				return;
			}
			// A source given no clip stops.
			musicSource.clip = IsBGMusicEnabled() ? bgMusic : null;
			musicSource.loop = bgLoop;
			musicSource.Play();
		}

		public void PlaySFX(AudioClip clip)
		{
			PlaySFX(clip, 1f);
		}

		public void PlaySFX(InfoClip clip)
		{
			if (clip == null)
			{
				return;
			}
			PlaySFX(clip.clip, clip.volume);
		}

		public void PlaySFX(AudioClip clip, float volume)
		{
			if (clip == null || sfxSources == null || !IsSfxEnabled())
			{
				return;
			}
			AudioSource source = sfxSources[sfxIndex];
			sfxIndex = (sfxIndex + 1) % sfxSources.Length;
			source.clip = clip;
			source.loop = false;
			source.volume = volume;
			source.Play();
		}

		/// <summary>
		/// The coin sound of DataConstants, taking turns over its coinCollectSourceCount sources so
		/// quick pickups overlap.
		/// </summary>
		public void PlayCoinCollect()
		{
			if (owner == null || GameMgr.Instance == null || !IsSfxEnabled())
			{
				return;
			}
			DataConstants dc = GameMgr.Instance.GetDataConstants();
			if (dc == null || dc.coinCollect == null)
			{
				return;
			}
			if (coinSources == null)
			{
				coinSources = new AudioSource[System.Math.Max(1, dc.coinCollectSourceCount)];
				for (int i = 0; i < coinSources.Length; i++)
				{
					coinSources[i] = owner.AddComponent<AudioSource>();
				}
			}
			AudioSource source = coinSources[coinIndex];
			coinIndex = (coinIndex + 1) % coinSources.Length;
			source.clip = dc.coinCollect;
			source.Play();
		}

		private int GetSavedInt(string key)
		{
			if (GameMgr.Instance == null || GameMgr.GetUDM() == null)
			{
				return 0;
			}
			return GameMgr.GetUDM().GetInt(key, 0);
		}

		private void SetSavedInt(string key, int value)
		{
			if (GameMgr.Instance == null || GameMgr.GetUDM() == null)
			{
				return;
			}
			GameMgr.GetUDM().SetInt(key, value);
			GameMgr.GetUDM().Save();
		}
	}
}

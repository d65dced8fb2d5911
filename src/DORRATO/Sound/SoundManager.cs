/*
 * Plays background music on one AudioSource with optional fades, and plays sound effects on pooled
 * AudioSources. Initialize builds a table of UI clips keyed by lowercase name and creates
 * m_maxFxBuffer inactive effect sources. It then takes the mute flag from the options and keeps
 * following option changes. PlayFx groups busy sources by clip name, so a play mode can restart or
 * skip a source that is already playing that clip. LateUpdate returns finished sources to the pool
 * and drops groups that have become empty. Each music change runs as a coroutine, and every new
 * request stops the one still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DORRATO.Sound
{
	public class SoundManager : DORRATO.Generic.SystemBehaviour<SoundManager>
	{
		private const int                               MAX_AUDIO_EFFECT_BUFFER   = 100;

		public Transform m_fxGroupRoot;
		public AudioSource m_bgmAudioSource;
		public AudioSource m_uiAudioSource;

		public UISfx[] m_uiSfx;
		public float m_bgmVolume = 1f;
		public float m_fxVolume = 1f;

		Dictionary<string, UISfx> m_uiSfxTable = new Dictionary<string, UISfx>();
		AudioClip m_bgmCurrent;
		public int m_maxFxBuffer = 50;
		public float m_toleranceTime = 0.1f;
		/// <summary>
		/// Set by Mute and OnOptionChanged. Only the music source is muted; calls for effects and
		/// UI sounds are skipped while this is true, and effects already playing go on.
		/// </summary>
		public bool IsMuted { get; private set; }

		/// <summary>
		/// Inactive sources that belong to no group; PlayFx takes from here and LateUpdate and
		/// StopAll put sources back.
		/// </summary>
		private List<AudioSource> m_poolList = new List<AudioSource>();
		/// <summary>
		/// Keyed by clip name, so all clips with the same name share one group.
		/// </summary>
		private Dictionary<string, FxGroup> m_groupTable = new Dictionary<string, FxGroup>();

		public enum FadeType
		{
			NONE,
			FADE_IN,
			FADE_OUT,
		}

		public override void Initialize(System.Action<bool> callback)
		{
			PrepareSfx();

			// Called once before the listener is added, so the first mute state comes from the
			// current options.
			OnOptionChanged();
			BBreaker.EventMessenger.AddListener( BBreaker.Message.OptionChanged, OnOptionChanged );
		}

		protected override void OnDestroySingleton()
		{
			BBreaker.EventMessenger.RemoveListener( BBreaker.Message.OptionChanged, OnOptionChanged );
			base.OnDestroySingleton();
		}

		public void Mute(bool mute)
		{
			this.IsMuted = mute;

			m_bgmAudioSource.mute = mute;
		}

		/// <summary>
		/// Fades the current clip from its present volume down to 0 over fadeTime, then fades the
		/// new clip from 0 up to m_bgmVolume over fadeTime. For example, a 1 s fade while music is
		/// playing takes about 2 s in all. Mathf.Lerp clamps t, so the last frame lands exactly on
		/// the target even when curFadeTime passes fadeTime.
		/// </summary>
		private IEnumerator _playMusic( AudioClip audioClip, float fadeTime )
		{
			var curFadeTime = 0f;
			// 사운드 페이드 아웃.
			if( null != m_bgmCurrent )
			{
				if( 0f < fadeTime )
				{
					var defVolume = m_bgmAudioSource.volume;	// 기존 플레이된 사운드 볼륨

					while( curFadeTime < fadeTime )
					{
						curFadeTime += Time.deltaTime;
						m_bgmAudioSource.volume = Mathf.Lerp( defVolume, 0f, curFadeTime / fadeTime );
						// Waits one frame between volume steps.
						yield return true;
					}
				}

				m_bgmAudioSource.volume = 0f;
				m_bgmAudioSource.Stop();
				m_bgmAudioSource.clip = null;
			}

			// A null clip stops here with silence, which is how StopMusic works.
			m_bgmCurrent = audioClip;
			m_bgmAudioSource.clip = m_bgmCurrent;

			// 새로운 사운드.
			if( null != m_bgmCurrent )
			{
				m_bgmAudioSource.mute = IsMuted;

				if( 0f < fadeTime )
				{
					m_bgmAudioSource.volume = 0f;
					m_bgmAudioSource.Play();

					curFadeTime = 0f;
					while( curFadeTime < fadeTime )
					{
						curFadeTime += Time.deltaTime;
						m_bgmAudioSource.volume = Mathf.Lerp( 0f, m_bgmVolume, curFadeTime / fadeTime );
						yield return true;
					}
				}
				else
				{
					m_bgmAudioSource.volume = m_bgmVolume;
					m_bgmAudioSource.Play();
				}
			}
		}

		public void PlayMusic( AudioClip audioClip, float fadeTime )
		{
			// 같은 bgm 재생 요청시 return.
			if( audioClip
			&&	null != m_bgmCurrent
			&&	m_bgmCurrent.name.Equals( audioClip.name ) )
				return;

			// A fade still running for an earlier request is stopped, so only one writes the source.
			StopAllCoroutines();
			StartCoroutine( _playMusic( audioClip, fadeTime ) );
		}

		public void StopMusic( float fadeTime = 0f )
		{
			StopAllCoroutines();
			StartCoroutine( _playMusic( null, fadeTime ) );
		}

		private void PrepareSfx()
		{
			m_uiSfxTable.Clear();

			for( int i = 0; i < m_uiSfx.Length; ++i )
			{
				// Dictionary.Add throws on a duplicate, and names differing only in case collide
				// after ToLower.
				m_uiSfxTable.Add( m_uiSfx[i].m_name.ToLower(), m_uiSfx[i] );
			}

			for( int i = 0; i < m_maxFxBuffer; ++i )
			{
				// The {0:00} format pads to two digits, e.g. 7 gives "Fx Clip - 07" and 123 gives
				// "Fx Clip - 123".
				var gameObject = new GameObject( string.Format( "Fx Clip - {0:00}", m_poolCount ) );
				gameObject.transform.parent = m_fxGroupRoot;
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localRotation = Quaternion.identity;

				var audioSource = gameObject.AddComponent<AudioSource>();
				audioSource.clip = null;
				audioSource.playOnAwake = false;

				m_poolList.Add( audioSource );
				gameObject.SetActive( false );

				m_poolCount++;
			}
		}

		/// <summary>
		/// Counts every effect source ever created and is used only to name it.
		/// </summary>
		private int m_poolCount = 0;
		public class FxGroup
		{
			public string m_name;
			public List<AudioSource> m_list = new List<AudioSource>();

			public FxGroup( string name )
			{
				m_name = name;
			}

			/// <summary>
			/// Scans from newest to oldest and returns a source that is idle or has played for no
			/// more than toleranceTime seconds. With tolerance 0.1, a source at time 0.05 is
			/// returned and gets restarted, so a quickly repeated clip restarts instead of
			/// stacking.
			/// </summary>
			public AudioSource GetAvailable( float toleranceTime )
			{
				AudioSource source = null;

				for( int i = m_list.Count - 1; 0 <= i; --i )
				{
					source = m_list[i];
					if( false == source.isPlaying
					||	toleranceTime >= source.time )
						return source;
				}

				return null;
			}

			public void Stop()
			{
				for( int i = 0; i < m_list.Count; ++i )
				{
					m_list[i].Stop();
				}
			}
		}

		public void PlayFx( AudioClip clip, float volume, Sfx.PlayMode playMode, float overrapTime, Vector3 position )
		{
			if( null == clip || IsMuted ) return;

			FxGroup fxGroup = null;
			if( false == m_groupTable.TryGetValue( clip.name, out fxGroup ) )
			{
				fxGroup = new FxGroup( clip.name );
				m_groupTable.Add( clip.name, fxGroup );
			}

			// NewObject always takes a fresh source; the other modes first try the clip's group.
			var available = playMode == Sfx.PlayMode.NewObject ? null : fxGroup.GetAvailable( overrapTime );
			if( null == available )
			{
				// The pool is used from its end; when it is empty a new source is created, with no
				// upper limit.
				if( 0 < m_poolList.Count )
				{
					available = m_poolList[m_poolList.Count - 1];
					m_poolList.RemoveAt( m_poolList.Count - 1 );
					
					available.gameObject.SetActive( true );
				}
				else
				{
					var gameObject = new GameObject( string.Format( "Fx Clip - {0:00}", m_poolCount ) );
					gameObject.transform.parent = m_fxGroupRoot;
					gameObject.transform.localPosition = Vector3.zero;
					gameObject.transform.localScale = Vector3.one;
					gameObject.transform.localRotation = Quaternion.identity;

					available = gameObject.AddComponent<AudioSource>();
					available.clip = null;
					available.playOnAwake = false;

					m_poolCount++;
				}

				// Joining the group is what lets LateUpdate recycle this source once it stops.
				fxGroup.m_list.Add( available );
			}
			else
			{
				// With Ignore, a reusable source in the group means the request is dropped; other
				// modes restart that source with this clip.
				if( playMode == Sfx.PlayMode.Ignore )
					return;
			}

			available.volume = volume;
			available.clip = clip;
			available.Play();
		}

		public void PlayFx( AudioClip clip, float volume = 1f, Sfx.PlayMode playMode = Sfx.PlayMode.None, float overrapTime = 0f )
		{
			PlayFx( clip, volume, playMode, overrapTime, Vector3.zero );
		}

		public void PlayFx( Sfx sfx )
		{
			// A random clip is chosen only when the array has more than one entry; int
			// Random.Range excludes its upper bound, so the index stays valid.
			if( null != sfx.m_randomAudipClip && 1 < sfx.m_randomAudipClip.Length )
			{
				PlayFx( sfx.m_randomAudipClip[Random.Range( 0, sfx.m_randomAudipClip.Length )], sfx.m_volume, sfx.m_playMode, sfx.m_overrapTime, Vector3.zero );
			}
			else
			{
				PlayFx( sfx.m_audipClip, sfx.m_volume, sfx.m_playMode, sfx.m_overrapTime, Vector3.zero );
			}
		}

		public void PlayEffect( AudioSource source, AudioClip clip )
		{
			if( !source || !clip || IsMuted ) return;

			source.PlayOneShot( clip );
		}

		public void PlayUISfx( AudioClip clip )
		{
			if( !clip || IsMuted ) return;

			// Uses the shared m_fxVolume, while PlayOneShot takes the volume from the caller.
			m_uiAudioSource.PlayOneShot( clip, m_fxVolume );
		}

		public void PlayOneShot( AudioClip clip, float volume = 1f )
		{
			if( !clip || IsMuted ) return;

			m_uiAudioSource.PlayOneShot( clip, volume );
		}

		public void PlayUISfx( string sfxName )
		{
			if( string.IsNullOrEmpty( sfxName ) || IsMuted )
				return;

			// The lowercase lookup makes names case-insensitive, and unknown names are ignored.
			if( m_uiSfxTable.ContainsKey( sfxName.ToLower() ) )
			{
				var uiSfx = m_uiSfxTable[sfxName.ToLower()];
				PlayUISfx( uiSfx.m_clip );
			}
		}

		/// <summary>
		/// Stops and deactivates every grouped source, returns them all to the pool and empties the
		/// table.
		/// </summary>
		public void StopAll()
		{
			foreach( var pair in m_groupTable )
			{
				var fxGroup = pair.Value;

				fxGroup.Stop();

				for( int i = 0; i < fxGroup.m_list.Count; ++i )
				{
					fxGroup.m_list[i].gameObject.SetActive( false );
				}

				m_poolList.AddRange( fxGroup.m_list );
				fxGroup.m_list.Clear();
			}
			m_groupTable.Clear();
		}

		private List<FxGroup> m_invalidGroupList = new List<FxGroup>();
		private void LateUpdate()
		{
			m_invalidGroupList.Clear();
			foreach( var pair in m_groupTable )
			{
				var fxGroup = pair.Value;

				// Runs backwards so RemoveAt does not skip the entry after the one removed.
				for( int i = fxGroup.m_list.Count - 1; 0 <= i; --i )
				{
					var source = fxGroup.m_list[i];
					if( false == source.isPlaying )
					{
						source.gameObject.SetActive( false );
						m_poolList.Add( source );
						fxGroup.m_list.RemoveAt( i );
					}
				}

				if( 0 == fxGroup.m_list.Count )
				{
					m_invalidGroupList.Add( fxGroup );
				}
			}

			// Empty groups are removed after the loop, because changing a Dictionary while
			// enumerating it throws.
			foreach( var fxGroup in m_invalidGroupList )
			{
				m_groupTable.Remove( fxGroup.m_name );
			}
			m_invalidGroupList.Clear();
		}

		private void OnOptionChanged()
		{
			IsMuted = !BBreaker.Options.SoundOn;
			m_bgmAudioSource.mute = IsMuted;
		}
	}
}

// Stand-in for Unity's UnityEngine.AudioSource (no sound): holds its settings and playing state.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_audioClip;
		[SerializeField] private float m_Volume = 1f;
		[SerializeField] private bool m_Mute;
		[SerializeField] private bool m_Loop;
		[SerializeField] private bool m_PlayOnAwake = true;

		private bool m_isPlaying;
		private int m_playFrame;

		public AudioClip clip
		{
			get { return m_audioClip; }
			set { m_audioClip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = value; }
		}

		public bool mute
		{
			get { return m_Mute; }
			set { m_Mute = value; }
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		public bool isPlaying
		{
			get { return m_isPlaying; }
		}

		/// <summary>Always 0: a placeholder clip has no length.</summary>
		public float time
		{
			get { return 0f; }
		}

		public void Play()
		{
			// As in Unity, a disabled source cannot play.
			m_isPlaying = null != m_audioClip && isActiveAndEnabled;
			m_playFrame = Time.frameCount;
		}

		public void Stop()
		{
			m_isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			// One-shots leave the source's own clip and state alone; there is nothing to hear.
		}

		private void OnEnable()
		{
			if (m_PlayOnAwake && null != m_audioClip)
			{
				Play();
			}
		}

		private void OnDisable()
		{
			Stop();
		}

		private void Update()
		{
			// A placeholder clip has no samples: a looping source keeps playing, any other ends on
			// the frame after Play.
			if (m_isPlaying && !m_Loop && Time.frameCount > m_playFrame)
			{
				Stop();
			}
		}
	}
}

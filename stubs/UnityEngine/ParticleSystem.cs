// Stand-in for Unity's UnityEngine.ParticleSystem (no particles): holds its main settings and playing state.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[SerializeField] private bool m_Looping = true;
		[SerializeField] private float m_Duration = 5f;
		[SerializeField] private Color m_StartColor = Color.white;

		private bool m_playing;
		private float m_playStartTime;

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		/// <summary>
		/// A non-looping system stops by itself once its duration has passed on scaled time; an
		/// inactive object plays nothing.
		/// </summary>
		public bool isPlaying
		{
			get
			{
				return m_playing && gameObject.activeInHierarchy
					&& (m_Looping || Time.time - m_playStartTime < m_Duration);
			}
		}

		/// <summary>Plays this system and the ones below it, as Unity's default does.</summary>
		public void Play()
		{
			ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>(true);
			for (int i = 0; i < systems.Length; ++i)
			{
				systems[i].m_playing = true;
				systems[i].m_playStartTime = Time.time;
			}
		}

		public void Stop(bool withChildren = true)
		{
			if (!withChildren)
			{
				m_playing = false;
				return;
			}
			ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>(true);
			for (int i = 0; i < systems.Length; ++i)
			{
				systems[i].m_playing = false;
			}
		}

		public void Emit(int count)
		{
			// No particles to emit.
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_owner;

			internal MainModule(ParticleSystem owner)
			{
				m_owner = owner;
			}

			public bool loop
			{
				get { return m_owner.m_Looping; }
			}

			public float duration
			{
				get { return m_owner.m_Duration; }
			}

			public MinMaxGradient startColor
			{
				get { return m_owner.m_StartColor; }
				set { m_owner.m_StartColor = value.color; }
			}
		}

		public struct MinMaxGradient
		{
			private Color m_Color;

			public MinMaxGradient(Color color)
			{
				m_Color = color;
			}

			public Color color
			{
				get { return m_Color; }
				set { m_Color = value; }
			}

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}
		}
	}
}

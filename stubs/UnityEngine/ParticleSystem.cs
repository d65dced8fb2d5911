// Stand-in for Unity's UnityEngine.ParticleSystem (no particles): holds its main settings.
namespace UnityEngine
{
	/// <summary>
	/// Holds only loop, duration and start colour, which MainModule reads through its owner; loop
	/// and duration have no setters here, unlike Unity.
	/// </summary>
	public class ParticleSystem : Component
	{
		[SerializeField] private bool m_Looping = true;
		[SerializeField] private float m_Duration = 5f;
		[SerializeField] private Color m_StartColor = Color.white;

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public void Play()
		{
			// No particles to play.
		}

		public void Stop(bool withChildren = true)
		{
			// No particles to stop.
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
			}

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}
		}
	}
}

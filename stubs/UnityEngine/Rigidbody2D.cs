// Stand-in for Unity's UnityEngine.Rigidbody2D: a body's velocity and sleep state (the 2D physics step moves it).
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		private Vector2 m_velocity;
		private bool m_sleeping;

		/// <summary>As in Box2D, a non-zero velocity wakes the body.</summary>
		public Vector2 velocity
		{
			get { return m_velocity; }
			set
			{
				m_velocity = value;
				if (value.sqrMagnitude > 0f)
				{
					m_sleeping = false;
				}
			}
		}

		/// <summary>As in Box2D, a sleeping body loses its velocity.</summary>
		public void Sleep()
		{
			m_sleeping = true;
			m_velocity = Vector2.zero;
		}

		public void WakeUp()
		{
			m_sleeping = false;
		}

		public bool IsSleeping()
		{
			return m_sleeping;
		}
	}
}

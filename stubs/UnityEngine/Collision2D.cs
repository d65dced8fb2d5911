// Stand-in for Unity's UnityEngine.Collision2D and ContactPoint2D: what OnCollisionEnter2D is told.
namespace UnityEngine
{
	public class Collision2D
	{
		private readonly Collider2D m_collider;
		private readonly ContactPoint2D[] m_contacts;

		internal Collision2D(Collider2D collider, ContactPoint2D[] contacts)
		{
			m_collider = collider;
			m_contacts = contacts;
		}

		/// <summary>The other object's collider.</summary>
		public Collider2D collider
		{
			get { return m_collider; }
		}

		/// <summary>The other object: the one with its collider's body, else the collider's own.</summary>
		public GameObject gameObject
		{
			get
			{
				Rigidbody2D body = m_collider.GetComponentInParent<Rigidbody2D>();
				return body != null ? body.gameObject : m_collider.gameObject;
			}
		}

		public ContactPoint2D[] contacts
		{
			get { return m_contacts; }
		}
	}

	public struct ContactPoint2D
	{
		private Vector2 m_point;

		internal ContactPoint2D(Vector2 point)
		{
			m_point = point;
		}

		public Vector2 point
		{
			get { return m_point; }
		}
	}
}

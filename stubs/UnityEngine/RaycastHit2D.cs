// Stand-in for Unity's UnityEngine.RaycastHit2D: what a 2D ray or shape cast hit.
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's RaycastHit2D, this has no point, fraction or conversion to bool.
	/// </summary>
	public struct RaycastHit2D
	{
		private Collider2D m_collider;
		private Vector2 m_centroid;
		private Vector2 m_normal;
		private float m_distance;

		internal RaycastHit2D(Collider2D collider, Vector2 centroid, Vector2 normal, float distance)
		{
			m_collider = collider;
			m_centroid = centroid;
			m_normal = normal;
			m_distance = distance;
		}

		public Collider2D collider { get { return m_collider; } }
		public Vector2 centroid { get { return m_centroid; } }
		public Vector2 normal { get { return m_normal; } }
		public float distance { get { return m_distance; } }
	}
}

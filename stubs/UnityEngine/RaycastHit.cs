// Stand-in for Unity's UnityEngine.RaycastHit (3D): what a Physics.Raycast hit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		private BoxCollider m_Collider;
		private Vector3 m_Point;
		private Vector3 m_Normal;
		private float m_Distance;

		internal RaycastHit(BoxCollider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
		}

		public BoxCollider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
	}
}

// Stand-in for Unity's UnityEngine.BoxCollider (3D): a box shape that Physics.Raycast tests against.
namespace UnityEngine
{
	public class BoxCollider : Component
	{
		[SerializeField] private Vector3 m_Center;
		[SerializeField] private Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
		}

		public Vector3 size
		{
			get { return m_Size; }
		}
	}
}

// Stand-in for Unity's UnityEngine.LineRenderer (no drawing): holds its points and useWorldSpace.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		[SerializeField] private Vector3[] m_Positions = new Vector3[] { Vector3.zero, new Vector3(0f, 0f, 1f) };
		[SerializeField] private bool m_UseWorldSpace = true;

		public bool useWorldSpace
		{
			get { return m_UseWorldSpace; }
			set { m_UseWorldSpace = value; }
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}
	}
}

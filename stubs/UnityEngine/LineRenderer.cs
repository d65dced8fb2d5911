// Stand-in for Unity's UnityEngine.LineRenderer (no drawing): holds useWorldSpace.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		[SerializeField] private bool m_UseWorldSpace = true;

		public bool useWorldSpace
		{
			get { return m_UseWorldSpace; }
			set { m_UseWorldSpace = value; }
		}

		public void SetPosition(int index, Vector3 position)
		{
			// No line to draw.
		}
	}
}

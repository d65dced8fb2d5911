// Stand-in for Unity's UnityEngine.UI.CanvasScaler (no layout): holds the reference resolution and the width/height match.
namespace UnityEngine.UI
{
	public class CanvasScaler : MonoBehaviour
	{
		[SerializeField] private Vector2 m_ReferenceResolution = new Vector2(1080f, 1920f);
		[SerializeField] private float m_MatchWidthOrHeight;

		public Vector2 referenceResolution
		{
			get { return m_ReferenceResolution; }
		}

		public float matchWidthOrHeight
		{
			get { return m_MatchWidthOrHeight; }
			set { m_MatchWidthOrHeight = value; }
		}
	}
}

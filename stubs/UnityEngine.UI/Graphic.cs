// Stand-in for Unity's UnityEngine.UI.Graphic (no drawing): the colour and raycast target of a UI element.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public bool raycastTarget
		{
			get { return m_RaycastTarget; }
		}

		/// <summary>Nothing is drawn, so the fade is applied at once to the colour's alpha.</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			m_Color.a = alpha;
		}
	}
}

// Stand-in for Unity's UnityEngine.CanvasGroup (no drawing): holds alpha.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		[SerializeField] private float m_Alpha = 1f;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = value; }
		}
	}
}

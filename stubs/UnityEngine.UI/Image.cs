// Stand-in for Unity's UnityEngine.UI.Image (no drawing): holds its sprite, colour and fill amount.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
		}

		public void SetNativeSize()
		{
			// There is no layout to resize.
		}
	}
}

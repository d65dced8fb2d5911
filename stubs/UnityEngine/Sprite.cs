// Stand-in for Unity's UnityEngine.Sprite (no art): a blank placeholder with a name and a pixel size.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);

		private Sprite()
		{
		}

		public Rect textureRect
		{
			get { return m_Rect; }
		}
	}
}

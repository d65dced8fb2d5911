// Stand-in for Unity's UnityEngine.Sprite (no art): a blank placeholder with a name and a pixel size.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		// Placeholders made without a size get this one.
		private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);

		private Sprite()
		{
		}

		/// <summary>Makes a blank placeholder sprite of the given size in pixels.</summary>
		public static Sprite Create(string name, float width = 100f, float height = 100f)
		{
			Sprite sprite = new Sprite();
			sprite.name = name;
			sprite.m_Rect = new Rect(0f, 0f, width, height);
			return sprite;
		}

		public Rect rect
		{
			get { return m_Rect; }
		}

		public Rect textureRect
		{
			get { return m_Rect; }
		}
	}
}

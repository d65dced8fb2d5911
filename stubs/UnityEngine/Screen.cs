// Stand-in for Unity's UnityEngine.Screen: a fixed 1080x1920 portrait phone screen with no notch.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 1080; }
		}

		public static int height
		{
			get { return 1920; }
		}

		public static float dpi
		{
			get { return 420f; }
		}

		public static Rect safeArea
		{
			get { return new Rect(0f, 0f, width, height); }
		}
	}
}

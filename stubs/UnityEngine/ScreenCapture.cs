// Stand-in for Unity's UnityEngine.ScreenCapture (nothing is drawn): writes a blank 1x1 PNG as the screenshot.
using System;
using System.IO;

namespace UnityEngine
{
	public static class ScreenCapture
	{
		// A valid 1x1 transparent RGBA PNG.
		private const string BLANK_PNG = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";

		/// <summary>As on a phone, a relative name is placed under Application.persistentDataPath.</summary>
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.Combine(Application.persistentDataPath, filename);
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllBytes(path, Convert.FromBase64String(BLANK_PNG));
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

namespace DORRATO.Table
{
	/// <summary>
	/// English texts by key, read once from the text asset Resources/Table/Text: one "key = text"
	/// a line, '#' starts a comment line, "\n" in a text is a line break.
	/// </summary>
	public static class TextTable
	{
		private const string RESOURCE_PATH = "Table/Text";

		private static Dictionary<string, string> s_texts = null;

		/// <summary>
		/// A missing key gives the key itself.
		/// </summary>
		public static string Localize(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return key;
			}

			if (null == s_texts)
			{
				Load();
			}

			string text;
			return s_texts.TryGetValue(key, out text) ? text : key;
		}

		public static string FormattedLocalize(string key, params object[] args)
		{
			return string.Format(Localize(key), args);
		}

		private static void Load()
		{
			s_texts = new Dictionary<string, string>();

			var asset = Resources.Load<TextAsset>(RESOURCE_PATH);
			if (null == asset)
			{
				Log.Error("Could not find text table - " + RESOURCE_PATH);
				return;
			}

			var lines = asset.text.Split('\n');
			for (int i = 0; i < lines.Length; ++i)
			{
				var line = lines[i].Trim();
				if (0 == line.Length || line.StartsWith("#"))
				{
					continue;
				}

				int separator = line.IndexOf('=');
				if (separator <= 0)
				{
					Log.Warning("Invalid text table line " + (i + 1) + ": " + line);
					continue;
				}

				var key = line.Substring(0, separator).Trim();
				s_texts[key] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
			}
		}
	}
}

using System.Collections.Generic;
using UnityEngine;
using DORRATO.Generic;

namespace DORRATO.Table
{
	/// <summary>
	/// Icon sprites listed in the settings, looked up by sprite name ignoring case.
	/// </summary>
	public class IconTable : SystemBehaviour<IconTable>
	{
		public enum Category
		{
			Icon,
			Shop,
		}

		public Sprite[] m_icons;
		public Sprite[] m_shopIcons;

		private Dictionary<string, Sprite> m_iconMap = new Dictionary<string, Sprite>(System.StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, Sprite> m_shopIconMap = new Dictionary<string, Sprite>(System.StringComparer.OrdinalIgnoreCase);

		protected override void OnAwakeSingleton()
		{
			base.OnAwakeSingleton();

			Fill(m_iconMap, m_icons);
			Fill(m_shopIconMap, m_shopIcons);
		}

		private static void Fill(Dictionary<string, Sprite> map, Sprite[] sprites)
		{
			for (int i = 0; i < sprites.Length; ++i)
			{
				if (null != sprites[i])
				{
					map[sprites[i].name] = sprites[i];
				}
			}
		}

		/// <summary>
		/// Null when the name is not listed in the category.
		/// </summary>
		public Sprite GetIcon(string name, Category category)
		{
			var map = Category.Shop == category ? m_shopIconMap : m_iconMap;

			Sprite sprite;
			if (!string.IsNullOrEmpty(name) && map.TryGetValue(name, out sprite))
			{
				return sprite;
			}

			Log.Warning("Not found icon - " + name + " (" + category + ")");
			return null;
		}
	}
}

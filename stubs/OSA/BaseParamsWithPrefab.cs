// Working replacement for OSA's BaseParamsWithPrefab: the list's inspector settings (item prefab and content).
using System;
using UnityEngine;

namespace Com.TheFallenGames.OSA.CustomParams
{
	[Serializable]
	public class BaseParamsWithPrefab
	{
		public RectTransform itemPrefab;

		// Where the items go; the adapter's own transform when unset.
		public RectTransform content;
	}
}

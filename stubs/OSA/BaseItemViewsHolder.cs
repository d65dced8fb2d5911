// Working replacement for OSA's BaseItemViewsHolder: the views of one list item, made from the item prefab.
using UnityEngine;

namespace Com.TheFallenGames.OSA.Core
{
	public class BaseItemViewsHolder
	{
		public RectTransform root;

		public int ItemIndex { get; set; }

		/// <summary>
		/// Instantiates the prefab as root; the adapter puts it into the list.
		/// </summary>
		public void Init(RectTransform rootPrefab, int itemIndex, bool activateRoot, bool callCollectViews)
		{
			root = (RectTransform)Object.Instantiate(rootPrefab.gameObject).transform;
			if (activateRoot)
			{
				root.gameObject.SetActive(true);
			}
			ItemIndex = itemIndex;
			if (callCollectViews)
			{
				CollectViews();
			}
		}

		public virtual void CollectViews()
		{
		}
	}
}

// Working replacement for OSA's adapter (Com.TheFallenGames.OSA.Core.OSA): one views holder per data item, no layout or scrolling.
using System.Collections.Generic;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;

namespace Com.TheFallenGames.OSA.Core
{
	/// <summary>
	/// What a data helper tells its adapter about changes to the item count.
	/// </summary>
	public interface IOSA
	{
		void ResetItems(int itemsCount);
		void InsertItems(int index, int itemsCount);
	}

	/// <summary>
	/// Every item gets a views holder made from the item prefab under the content (or under the
	/// adapter when no content is set), created with CreateViewsHolder and filled with
	/// UpdateViewsHolder. Holders are kept in item order and recycled by a reset, as OSA does.
	/// </summary>
	public abstract class OSA<TParams, TItemViewsHolder> : MonoBehaviour, IOSA
		where TParams : BaseParamsWithPrefab
		where TItemViewsHolder : BaseItemViewsHolder
	{
		[SerializeField]
		protected TParams _Params;

		private readonly List<TItemViewsHolder> m_viewsHolders = new List<TItemViewsHolder>();

		/// <summary>
		/// An item prefab that sits inside the list is a template: it is hidden.
		/// </summary>
		protected virtual void Start()
		{
			for (Transform t = _Params.itemPrefab ? _Params.itemPrefab.parent : null; t != null; t = t.parent)
			{
				if (t == transform)
				{
					_Params.itemPrefab.gameObject.SetActive(false);
					break;
				}
			}
		}

		protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

		protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

		public virtual void ScrollTo(int itemIndex, float normalizedOffsetFromViewportStart = 0f, float normalizedPositionOfItemPivotToUse = 0f)
		{
		}

		void IOSA.ResetItems(int itemsCount)
		{
			while (m_viewsHolders.Count > itemsCount)
			{
				TItemViewsHolder extra = m_viewsHolders[m_viewsHolders.Count - 1];
				m_viewsHolders.RemoveAt(m_viewsHolders.Count - 1);
				Destroy(extra.root.gameObject);
			}
			for (int i = 0; i < itemsCount; ++i)
			{
				if (i == m_viewsHolders.Count)
				{
					m_viewsHolders.Add(Create(i));
				}
				m_viewsHolders[i].ItemIndex = i;
				UpdateViewsHolder(m_viewsHolders[i]);
			}
		}

		void IOSA.InsertItems(int index, int itemsCount)
		{
			for (int i = index; i < index + itemsCount; ++i)
			{
				m_viewsHolders.Insert(i, Create(i));
			}
			for (int i = index; i < m_viewsHolders.Count; ++i)
			{
				m_viewsHolders[i].ItemIndex = i;
				UpdateViewsHolder(m_viewsHolders[i]);
			}
			foreach (TItemViewsHolder vh in m_viewsHolders)
			{
				vh.root.SetAsLastSibling();
			}
		}

		private TItemViewsHolder Create(int itemIndex)
		{
			TItemViewsHolder vh = CreateViewsHolder(itemIndex);
			vh.root.SetParent(_Params.content ? _Params.content : transform, false);
			return vh;
		}
	}
}

// Working replacement for OSA's SimpleDataHelper: the item list, keeping its adapter's views in step.
using System.Collections.Generic;
using Com.TheFallenGames.OSA.Core;

namespace Com.TheFallenGames.OSA.DataHelpers
{
	public class SimpleDataHelper<T>
	{
		private readonly IOSA m_adapter;
		private readonly List<T> m_dataList = new List<T>();

		public SimpleDataHelper(IOSA iAdapter, bool keepVelocityOnCountChange = true)
		{
			m_adapter = iAdapter;
		}

		public int Count
		{
			get { return m_dataList.Count; }
		}

		public T this[int index]
		{
			get { return m_dataList[index]; }
		}

		/// <summary>
		/// freezeEndEdge is ignored here; OSA passes it on so the list's end edge stays in place.
		/// </summary>
		public void InsertItems(int index, IList<T> models, bool freezeEndEdge = false)
		{
			m_dataList.InsertRange(index, models);
			m_adapter.InsertItems(index, models.Count);
		}

		public void ResetItems(IList<T> models, bool freezeEndEdge = false)
		{
			m_dataList.Clear();
			m_dataList.AddRange(models);
			m_adapter.ResetItems(m_dataList.Count);
		}
	}
}

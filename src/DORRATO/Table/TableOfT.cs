/*
 * A table asset of typed rows. Initialize lets each row derive its values, and Find searches the
 * rows in order by id.
 */
using System.Collections.Generic;

namespace DORRATO.Table
{
	public class Table<T> : Table where T : Element
	{
		public List<T> m_tables = new List<T>();

		public int Count
		{
			get { return m_tables.Count; }
		}

		public override void Initialize()
		{
			base.Initialize();

			for (int i = 0; i < m_tables.Count; ++i)
			{
				m_tables[i].Update();
			}
		}

		/// <summary>
		/// The row whose id matches exactly, or null.
		/// </summary>
		public TElem Find<TElem>(string id) where TElem : Element
		{
			for (int i = 0; i < m_tables.Count; ++i)
			{
				if (m_tables[i].m_id == id)
				{
					// A matching row that is not a TElem gives null, and no later row is tried.
					return m_tables[i] as TElem;
				}
			}

			return null;
		}
	}
}

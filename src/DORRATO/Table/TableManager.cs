using System;
using System.Collections.Generic;
using DORRATO.Generic;

namespace DORRATO.Table
{
	/// <summary>
	/// Holds the table assets listed in its settings and hands them out by type.
	/// </summary>
	public class TableManager : SystemBehaviour<TableManager>
	{
		public Table[] m_tables;

		private Dictionary<Type, Table> m_tableMap = new Dictionary<Type, Table>();

		public override void Initialize(Action<bool> callback)
		{
			m_tableMap.Clear();

			for (int i = 0; i < m_tables.Length; ++i)
			{
				if (null == m_tables[i])
				{
					Log.Error("Missing table at index " + i);
					continue;
				}

				Register(m_tables[i]);
			}

			Log.Trace("Initialize tables - count: " + m_tableMap.Count);

			if (null != callback)
			{
				callback(true);
			}
		}

		public TTable GetInstance<TTable>() where TTable : Table
		{
			Table table;
			if (m_tableMap.TryGetValue(typeof(TTable), out table))
			{
				return (TTable)table;
			}

			// A table asked for before Initialize is set up on first use.
			for (int i = 0; i < m_tables.Length; ++i)
			{
				if (m_tables[i] is TTable)
				{
					Register(m_tables[i]);
					return (TTable)m_tables[i];
				}
			}

			Log.Error("Not registered table - " + typeof(TTable).Name);
			return null;
		}

		private void Register(Table table)
		{
			table.Initialize();
			m_tableMap[table.GetType()] = table;
		}
	}
}

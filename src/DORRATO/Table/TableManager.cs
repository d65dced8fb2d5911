using System;
using DORRATO.Generic;

namespace DORRATO.Table
{
	/// <summary>
	/// Holds the table assets listed in its settings and hands them out by type.
	/// </summary>
	public class TableManager : SystemBehaviour<TableManager>
	{
		public Table[] m_tables;

		public override void Initialize(Action<bool> callback)
		{
			for (int i = 0; i < m_tables.Length; ++i)
			{
				m_tables[i].Initialize();
			}

			Log.Trace("Initialize tables - count: " + m_tables.Length);

			if (null != callback)
			{
				callback(true);
			}
		}

		public TTable GetInstance<TTable>() where TTable : Table
		{
			for (int i = 0; i < m_tables.Length; ++i)
			{
				if (m_tables[i] is TTable)
				{
					return (TTable)m_tables[i];
				}
			}

			Log.Error("Not registered table - " + typeof(TTable).Name);
			return null;
		}
	}
}

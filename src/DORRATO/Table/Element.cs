using System;

namespace DORRATO.Table
{
	/// <summary>
	/// A table row. Rows hold plain-type fields only, since the player save serializes them.
	/// </summary>
	[Serializable]
	public class Element
	{
		public string m_id;

		/// <summary>
		/// Called on every row when its table is initialized, to derive values from the raw
		/// columns.
		/// </summary>
		public virtual void Update()
		{
		}
	}
}

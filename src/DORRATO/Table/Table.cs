using System;
using UnityEngine;

namespace DORRATO.Table
{
	/// <summary>
	/// A table asset, loaded from Resources and listed in TableManager's settings.
	/// </summary>
	public class Table : ScriptableObject
	{
		/// <summary>
		/// Parses an enum name ignoring case; null, empty or unknown text gives the default.
		/// </summary>
		public static TEnum EnumParse<TEnum>(string value, TEnum defaultValue) where TEnum : struct
		{
			TEnum result;
			if (string.IsNullOrEmpty(value) || !Enum.TryParse(value.Trim(), true, out result) || !Enum.IsDefined(typeof(TEnum), result))
			{
				return defaultValue;
			}

			return result;
		}

		public virtual void Initialize()
		{
		}
	}
}

/*
 * Reorders any IList in place using UnityEngine.Random.
 */
using System.Collections.Generic;

namespace DORRATO.Generic
{
	public static class ShuffleExtension
	{
		/// <summary>
		/// In-place Fisher-Yates shuffle.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; 0 < i; --i)
			{
				// The int overload of Range excludes its max, so j runs from 0 to i inclusive.
				int j = UnityEngine.Random.Range(0, i + 1);
				T temp = list[i];
				list[i] = list[j];
				list[j] = temp;
			}
		}
	}
}

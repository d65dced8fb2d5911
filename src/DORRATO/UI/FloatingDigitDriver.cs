using UnityEngine;
using DG.Tweening;
using DORRATO.Generic;

namespace DORRATO.UI
{
	/// <summary>
	/// Floating numbers over the board: each rises for a while and then goes away. A digit prefab
	/// (a SpriteText under its root) shows integer values when one is set; there is no text prefab,
	/// so text values are not shown.
	/// </summary>
	public class FloatingDigitDriver : SingletonBehaviour<FloatingDigitDriver>
	{
		public GameObject m_digitPrefab;
		public float m_duration = 0.7f;
		public float m_riseHeight = 0.5f;

		public void Activate(Vector3 worldPos, int value, Color color)
		{
			if (!m_digitPrefab)
			{
				return;
			}

			var digit = ObjectPoolManager.InstantiateWithPool(m_digitPrefab, worldPos);
			if (digit)
			{
				var spriteText = digit.GetComponentInChildren<SpriteText>();
				spriteText.Color = color;
				spriteText.SetNumber(value);
				digit.transform.DOMoveY(worldPos.y + m_riseHeight, m_duration).SetEase(Ease.Linear)
					.OnComplete(() => ObjectPoolManager.DestroyWithPool(digit));
			}
		}

		public void Activate(Vector3 worldPos, string text, Color color, float scale)
		{
		}
	}
}

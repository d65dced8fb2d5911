using UnityEngine;
using DG.Tweening;
using TMPro;
using DORRATO.Generic;

namespace DORRATO.UI
{
	/// <summary>
	/// Floating numbers over the board: each rises for a while and then goes back to the pool. The
	/// digit prefab (a SpriteText under its root) shows integer values, the text prefab (a
	/// TextMeshPro) shows text.
	/// </summary>
	public class FloatingDigitDriver : SingletonBehaviour<FloatingDigitDriver>
	{
		public GameObject m_digitPrefab;
		public GameObject m_textPrefab;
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
				Rise(digit, worldPos);
			}
		}

		public void Activate(Vector3 worldPos, string text, Color color, float scale)
		{
			if (!m_textPrefab)
			{
				return;
			}

			var label = ObjectPoolManager.InstantiateWithPool(m_textPrefab, worldPos);
			if (label)
			{
				var textMesh = label.GetComponentInChildren<TextMeshPro>();
				textMesh.text = text;
				textMesh.color = color;
				label.transform.localScale = Vector3.one * scale;
				Rise(label, worldPos);
			}
		}

		private void Rise(GameObject go, Vector3 worldPos)
		{
			go.transform.DOMoveY(worldPos.y + m_riseHeight, m_duration).SetEase(Ease.Linear)
				.OnComplete(() => ObjectPoolManager.DestroyWithPool(go));
		}
	}
}

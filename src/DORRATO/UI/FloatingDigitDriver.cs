using System.Collections.Generic;
using UnityEngine;
using DORRATO.Generic;

namespace DORRATO.UI
{
	/// <summary>
	/// Floating numbers over the board: each rises for a while and then goes away. A digit prefab
	/// (a SpriteText under its root) shows integer values when one is set.
	/// </summary>
	public class FloatingDigitDriver : SingletonBehaviour<FloatingDigitDriver>
	{
		public GameObject m_digitPrefab;
		public float m_duration = 0.7f;
		public float m_riseHeight = 0.5f;

		private class Floating
		{
			public string m_text;
			public Color m_color;
			public Vector3 m_position;
			public float m_scale;
			public float m_elapsed;
			public GameObject m_digit;
		}

		private List<Floating> m_floatings = new List<Floating>();

		public void Activate(Vector3 worldPos, int value, Color color)
		{
			var floating = Add(worldPos, value.ToString(), color, 1f);

			if (m_digitPrefab)
			{
				floating.m_digit = ObjectPoolManager.InstantiateWithPool(m_digitPrefab, worldPos);
				if (floating.m_digit)
				{
					var spriteText = floating.m_digit.GetComponentInChildren<SpriteText>();
					spriteText.Color = color;
					spriteText.SetNumber(value);
				}
			}
		}

		public void Activate(Vector3 worldPos, string text, Color color, float scale)
		{
			Add(worldPos, text, color, scale);
		}

		private Floating Add(Vector3 worldPos, string text, Color color, float scale)
		{
			var floating = new Floating { m_text = text, m_color = color, m_position = worldPos, m_scale = scale };
			m_floatings.Add(floating);
			return floating;
		}

		private void Update()
		{
			for (int i = m_floatings.Count - 1; 0 <= i; --i)
			{
				var floating = m_floatings[i];
				floating.m_elapsed += Time.deltaTime;

				float rate = Mathf.Clamp01(floating.m_elapsed / m_duration);
				if (floating.m_digit)
				{
					floating.m_digit.transform.position = floating.m_position + Vector3.up * (m_riseHeight * rate);
				}

				if (1f <= rate)
				{
					if (floating.m_digit)
					{
						ObjectPoolManager.DestroyWithPool(floating.m_digit);
					}
					m_floatings.RemoveAt(i);
				}
			}
		}
	}
}

/*
 * Play sets a direction and Update moves the scale factor toward 1 or 0 until it clamps at an end.
 * ResetToBeginning snaps to the begin scale and stops. With the 0.3 s default, a 0.1 s frame moves
 * the factor by a third.
 */
using UnityEngine;

namespace DORRATO.Tween
{
	/// <summary>
	/// Scales its object between a begin and an end scale over a duration, on unscaled time.
	/// </summary>
	public class Tweener : MonoBehaviour
	{
		public Vector3 m_from = new Vector3(0.9f, 0.9f, 1f);
		public Vector3 m_to = Vector3.one;
		public float m_duration = 0.3f;

		private float m_factor = 1f;
		private float m_direction = 0f;

		public void ResetToBeginning()
		{
			m_direction = 0f;
			Apply(0f);
		}

		public void Play(bool forward)
		{
			m_direction = forward ? 1f : -1f;
			// A zero or negative duration jumps straight to the end, so Update never divides by
			// it.
			if (m_duration <= 0f)
			{
				Apply(forward ? 1f : 0f);
				m_direction = 0f;
			}
		}

		private void Update()
		{
			if (0f == m_direction)
			{
				return;
			}

			// m_factor is kept between frames, so reversing midway continues from the current
			// scale.
			float factor = Mathf.Clamp01(m_factor + m_direction * Time.unscaledDeltaTime / m_duration);
			Apply(factor);

			if (0f == factor || 1f == factor)
			{
				m_direction = 0f;
			}
		}

		private void Apply(float factor)
		{
			m_factor = factor;
			transform.localScale = Vector3.Lerp(m_from, m_to, factor);
		}
	}
}

using UnityEngine;
using UnityEngine.UI;

namespace DORRATO.UI.Helper
{
	/// <summary>
	/// Moves a 0-1 slider to its target over a duration, on unscaled time.
	/// </summary>
	public class ProgressiveSlider : MonoBehaviour
	{
		public Slider m_slider;

		private float m_from;
		private float m_target;
		private float m_duration;
		private float m_elapsed;
		private bool m_running = false;

		private Slider Target
		{
			get
			{
				if (!m_slider)
				{
					m_slider = GetComponent<Slider>();
				}
				return m_slider;
			}
		}

		private float Value
		{
			get { return Target ? Target.value : m_target; }
			set
			{
				if (Target)
				{
					Target.value = Mathf.Clamp01(value);
				}
			}
		}

		public void InitValue(float value)
		{
			m_running = false;
			m_target = value;
			Value = value;
		}

		public void SetValue(float target, float duration)
		{
			m_from = Value;
			m_target = target;
			m_duration = duration;
			m_elapsed = 0f;
			m_running = true;

			// An inactive slider cannot run, so it takes the target at once.
			if (duration <= 0f || !isActiveAndEnabled)
			{
				InitValue(target);
			}
		}

		private void Update()
		{
			if (!m_running)
			{
				return;
			}

			m_elapsed += Time.unscaledDeltaTime;
			if (m_elapsed < m_duration)
			{
				Value = Mathf.Lerp(m_from, m_target, m_elapsed / m_duration);
			}
			else
			{
				InitValue(m_target);
			}
		}

		private void OnDisable()
		{
			if (m_running)
			{
				InitValue(m_target);
			}
		}
	}
}

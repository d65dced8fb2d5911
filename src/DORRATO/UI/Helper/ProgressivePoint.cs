using UnityEngine;
using UnityEngine.UI;

namespace DORRATO.UI.Helper
{
	/// <summary>
	/// Integer counter that counts up (or down) to its target over a duration, on unscaled time.
	/// </summary>
	public class ProgressivePoint : MonoBehaviour
	{
		public Text m_text;
		public string m_format = "{0:n0}";

		private int m_from;
		private int m_target;
		private float m_duration;
		private float m_elapsed;
		private bool m_running = false;
		private int m_value;

		public void InitValue(int value)
		{
			m_running = false;
			m_target = value;
			Show(value);
		}

		public void SetValue(int target, float duration)
		{
			m_from = m_value;
			m_target = target;
			m_duration = duration;
			m_elapsed = 0f;
			m_running = true;

			// An inactive counter cannot run, so it shows the target at once.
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
				Show(Mathf.RoundToInt(Mathf.Lerp(m_from, m_target, m_elapsed / m_duration)));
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

		private void Show(int value)
		{
			m_value = value;

			if (!m_text)
			{
				m_text = GetComponent<Text>();
			}
			if (m_text)
			{
				m_text.text = string.Format(m_format, value);
			}
		}
	}
}

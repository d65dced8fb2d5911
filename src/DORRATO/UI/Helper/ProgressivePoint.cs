using DG.Tweening;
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

		private int m_target;
		private int m_value;
		private Tweener m_tween = null;

		public void InitValue(int value)
		{
			Stop();
			m_target = value;
			Show(value);
		}

		public void SetValue(int target, float duration)
		{
			// An inactive counter cannot run, so it shows the target at once.
			if (duration <= 0f || !isActiveAndEnabled)
			{
				InitValue(target);
				return;
			}

			Stop();
			m_target = target;
			m_tween = DOTween.To(value => Show(Mathf.RoundToInt(value)), m_value, target, duration)
				.SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, true);
		}

		private void OnDisable()
		{
			if (null != m_tween)
			{
				InitValue(m_target);
			}
		}

		private void Stop()
		{
			if (null != m_tween)
			{
				m_tween.Kill();
				m_tween = null;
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

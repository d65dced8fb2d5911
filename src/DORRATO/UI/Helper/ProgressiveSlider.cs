using DG.Tweening;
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

		private float m_target;
		private Tweener m_tween = null;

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
			Stop();
			m_target = value;
			Value = value;
		}

		public void SetValue(float target, float duration)
		{
			// An inactive slider cannot run, so it takes the target at once.
			if (duration <= 0f || !isActiveAndEnabled)
			{
				InitValue(target);
				return;
			}

			Stop();
			m_target = target;
			m_tween = DOTween.To(value => Value = value, Value, target, duration)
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
	}
}

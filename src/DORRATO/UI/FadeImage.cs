using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DORRATO.UI
{
	/// <summary>
	/// Full-screen overlay image for fades. Runs on unscaled time, so it also fades while the game
	/// is paused. The object hides itself once it is fully clear.
	/// </summary>
	public class FadeImage : MonoBehaviour
	{
		public Image m_image;

		private float m_to;
		private bool m_fading = false;
		private Action m_callback;

		private Image Target
		{
			get
			{
				if (!m_image)
				{
					m_image = GetComponent<Image>();
				}
				return m_image;
			}
		}

		public void FadeSet(float alpha)
		{
			m_fading = false;
			Target.DOKill();

			gameObject.SetActive(true);
			SetAlpha(alpha);

			if (alpha <= 0f)
			{
				gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Clears the overlay, then calls the action.
		/// </summary>
		public void FadeIn(float duration, Action action)
		{
			StartFade(0f, duration, action);
		}

		/// <summary>
		/// Covers the screen, then calls the action.
		/// </summary>
		public void FadeOut(float duration, Action action)
		{
			StartFade(1f, duration, action);
		}

		/// <summary>
		/// Covers the screen, calls the action while covered, then clears again.
		/// </summary>
		public void FadeCall(Action action, float duration)
		{
			FadeOut(duration, () =>
			{
				if (null != action)
				{
					action();
				}
				// An action that started a fade of its own clears the screen itself.
				if (!m_fading)
				{
					FadeIn(duration, null);
				}
			});
		}

		private void StartFade(float to, float duration, Action action)
		{
			gameObject.SetActive(true);

			m_to = to;
			// A callback still waiting from an interrupted fade runs at the end of this one.
			m_callback += action;
			m_fading = true;
			Target.DOKill();

			if (duration <= 0f)
			{
				Finish();
				return;
			}
			Target.DOFade(to, duration).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, true).OnComplete(Finish);
		}

		private void SetAlpha(float alpha)
		{
			var color = Target.color;
			color.a = alpha;
			Target.color = color;
		}

		private void Finish()
		{
			var callback = m_callback;
			m_callback = null;
			m_fading = false;

			SetAlpha(m_to);
			if (m_to <= 0f)
			{
				gameObject.SetActive(false);
			}

			// The callback may start the next fade.
			if (null != callback)
			{
				callback();
			}
		}
	}
}

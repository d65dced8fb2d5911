using System;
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

		private float m_from;
		private float m_to;
		private float m_duration;
		private float m_elapsed;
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

		private float Alpha
		{
			get { return Target ? Target.color.a : 0f; }
			set
			{
				if (Target)
				{
					var color = Target.color;
					color.a = value;
					Target.color = color;
				}
			}
		}

		public void FadeSet(float alpha)
		{
			m_fading = false;

			gameObject.SetActive(true);
			Alpha = alpha;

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

			m_from = Alpha;
			m_to = to;
			m_duration = duration;
			m_elapsed = 0f;
			// A callback still waiting from an interrupted fade runs at the end of this one.
			m_callback += action;
			m_fading = true;

			if (duration <= 0f)
			{
				Finish();
			}
		}

		private void Update()
		{
			if (!m_fading)
			{
				return;
			}

			m_elapsed += Time.unscaledDeltaTime;
			if (m_elapsed < m_duration)
			{
				Alpha = Mathf.Lerp(m_from, m_to, m_elapsed / m_duration);
				return;
			}

			Finish();
		}

		private void Finish()
		{
			var callback = m_callback;
			m_callback = null;
			m_fading = false;

			Alpha = m_to;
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

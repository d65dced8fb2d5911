// Working replacement for DOTween's Tween, Tweener and Sequence: one tween's timing, start values, completion and kill.
using System;
using UnityEngine.Host;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public delegate void DOSetter<in T>(T pNewValue);

	public abstract class Tween
	{
		internal readonly object m_target;
		internal readonly float m_duration;
		internal float m_delay;
		// DOTween's default ease.
		internal Ease m_ease = Ease.OutQuad;
		internal bool m_isIndependentUpdate;
		internal bool m_autoKill = true;
		internal TweenCallback m_onComplete;
		internal bool m_isActive = true;

		// Captures the start values on the first step after the delay and returns what applies
		// a progress (0..1, not eased) to the target.
		private readonly Func<Tween, Action<float>> m_startup;
		private Action<float> m_apply;
		private float m_elapsedDelay;
		private float m_position;
		private bool m_isComplete;

		internal Tween(object target, float duration, Func<Tween, Action<float>> startup)
		{
			m_target = target;
			m_duration = duration;
			m_startup = startup;
			DOTween.Add(this);
		}

		/// <summary>
		/// Jumps to the end and fires OnComplete. Does nothing on a completed or killed tween.
		/// </summary>
		public void Complete()
		{
			if (!m_isActive || m_isComplete)
			{
				return;
			}
			if (IsTargetDestroyed())
			{
				DOTween.Remove(this);
				return;
			}
			m_elapsedDelay = m_delay;
			m_position = m_duration;
			Finish();
		}

		/// <summary>
		/// Rewinds to the start values and plays again from the beginning of the delay.
		/// </summary>
		public void Restart()
		{
			if (!m_isActive)
			{
				return;
			}
			if (IsTargetDestroyed())
			{
				DOTween.Remove(this);
				return;
			}
			m_elapsedDelay = 0f;
			m_position = 0f;
			m_isComplete = false;
			if (m_apply != null)
			{
				m_apply(0f);
			}
		}

		/// <summary>
		/// Kills the tween; with complete it first jumps to the end and fires OnComplete.
		/// </summary>
		public void Kill(bool complete = false)
		{
			if (!m_isActive)
			{
				return;
			}
			if (complete)
			{
				Complete();
			}
			DOTween.Remove(this);
		}

		internal bool IsTargetDestroyed()
		{
			UnityEngine.Object obj = m_target as UnityEngine.Object;
			return !ReferenceEquals(obj, null) && obj == null;
		}

		internal float Evaluate(float progress)
		{
			return EaseManager.Evaluate(m_ease, progress);
		}

		/// <summary>
		/// One frame step of a playing tween.
		/// </summary>
		internal void Advance(float deltaTime)
		{
			if (m_isComplete || deltaTime <= 0f)
			{
				return;
			}
			if (m_elapsedDelay < m_delay)
			{
				m_elapsedDelay += deltaTime;
				if (m_elapsedDelay < m_delay)
				{
					return;
				}
				deltaTime = m_elapsedDelay - m_delay;
				m_elapsedDelay = m_delay;
			}

			m_position += deltaTime;
			if (m_position >= m_duration)
			{
				m_position = m_duration;
				Finish();
			}
			else
			{
				Apply(m_position / m_duration);
			}
		}

		private void Apply(float progress)
		{
			if (m_apply == null)
			{
				m_apply = m_startup(this);
			}
			m_apply(progress);
		}

		private void Finish()
		{
			Apply(1f);
			m_isComplete = true;
			if (m_onComplete != null)
			{
				try
				{
					m_onComplete();
				}
				catch (Exception e)
				{
					// Reported as the engine reports a script's exception; the other tweens go on.
					Engine.LogException(e);
				}
			}
			if (m_autoKill)
			{
				DOTween.Remove(this);
			}
		}
	}

	/// <summary>
	/// A tween of one value: of its target, or through a setter (DOTween.To).
	/// </summary>
	public class Tweener : Tween
	{
		internal Tweener(object target, float duration, Func<Tween, Action<float>> startup) : base(target, duration, startup)
		{
		}
	}

	/// <summary>
	/// Only made by DOLocalJump here: a tween that drives several values of its target together.
	/// </summary>
	public class Sequence : Tween
	{
		internal Sequence(object target, float duration, Func<Tween, Action<float>> startup) : base(target, duration, startup)
		{
		}
	}
}

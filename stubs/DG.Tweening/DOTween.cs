// Working replacement for DOTween's static DOTween class and its update component: live tweens advance on the engine's frames.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		private static readonly List<Tween> s_tweens = new List<Tween>();
		private static DOTweenComponent s_driver;

		/// <summary>
		/// A tween with no target that passes the value from startValue to endValue to the setter.
		/// </summary>
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return new Tweener(null, duration, t => p => setter(startValue + (endValue - startValue) * t.Evaluate(p)));
		}

		/// <summary>
		/// Kills the tweens of the target; with complete they first jump to the end and fire OnComplete.
		/// Returns how many were killed.
		/// </summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null)
			{
				return 0;
			}

			int count = 0;
			foreach (Tween t in s_tweens.ToArray())
			{
				if (t.m_isActive && ReferenceEquals(t.m_target, targetOrId))
				{
					t.Kill(complete);
					count++;
				}
			}
			return count;
		}

		internal static void Add(Tween t)
		{
			if (s_driver == null)
			{
				GameObject go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				s_driver = go.AddComponent<DOTweenComponent>();
			}
			s_tweens.Add(t);
		}

		internal static void Remove(Tween t)
		{
			if (t.m_isActive)
			{
				t.m_isActive = false;
				s_tweens.Remove(t);
			}
		}

		/// <summary>
		/// Tweens made during this step wait for the next one.
		/// </summary>
		internal static void Update()
		{
			float deltaTime = Time.deltaTime;
			float unscaledDeltaTime = Time.unscaledDeltaTime;
			foreach (Tween t in s_tweens.ToArray())
			{
				if (!t.m_isActive)
				{
					continue;
				}
				if (t.IsTargetDestroyed())
				{
					Remove(t);
					continue;
				}
				t.Advance(t.m_isIndependentUpdate ? unscaledDeltaTime : deltaTime);
			}
		}

		/// <summary>
		/// The tweens live with the driver: when the engine destroys it (a reset), they go too, silently.
		/// </summary>
		internal static void OnDriverDestroyed(DOTweenComponent driver)
		{
			if (!ReferenceEquals(driver, s_driver))
			{
				return;
			}
			foreach (Tween t in s_tweens)
			{
				t.m_isActive = false;
			}
			s_tweens.Clear();
			s_driver = null;
		}
	}

	/// <summary>
	/// The hidden component on the "[DOTween]" object (kept across scene loads) that drives the tweens.
	/// </summary>
	internal sealed class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Update();
		}

		private void OnDestroy()
		{
			DOTween.OnDriverDestroyed(this);
		}
	}
}

// Working replacement for DOTween's shortcut extensions (DOMove, DOScale, DOFade, DOPunchScale, DOLocalJump, DOKill, ...).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// Each tween's target is the object its DO method was called on. Start values are read when the
	/// tween starts (its first step after the delay); values of the other axes are read on every step.
	/// </summary>
	public static class ShortcutExtensions
	{
		#region Transform

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return ToVector3(target, () => target.position, v => target.position = v, endValue, duration, snapping);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return ToFloat(target, () => target.position.y, y =>
			{
				Vector3 v = target.position;
				v.y = y;
				target.position = v;
			}, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return ToFloat(target, () => target.localPosition.x, x =>
			{
				Vector3 v = target.localPosition;
				v.x = x;
				target.localPosition = v;
			}, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return ToFloat(target, () => target.localPosition.y, y =>
			{
				Vector3 v = target.localPosition;
				v.y = y;
				target.localPosition = v;
			}, endValue, duration, snapping);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return ToVector3(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return ToFloat(target, () => target.localScale.y, y =>
			{
				Vector3 v = target.localScale;
				v.y = y;
				target.localScale = v;
			}, endValue, duration, false);
		}

		/// <summary>
		/// Punches the scale toward start + punch and back, swinging past the start ever less
		/// (elasticity 1: as far as the punch), and ends at the start scale. As in DOTween, the swing
		/// has vibrato * duration segments (at least 2), each longer than the one before, each eased.
		/// </summary>
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			elasticity = Math.Max(0f, Math.Min(1f, elasticity));
			int count = Math.Max(2, (int)(vibrato * duration));

			// keys[i]: the offset at the end of segment i, as a multiple of punch.
			// ends[i]: the progress at which segment i ends.
			float[] keys = new float[count];
			float[] ends = new float[count];
			float totalWeight = count * (count + 1) / 2f;
			float weight = 0f;
			for (int i = 0; i < count; ++i)
			{
				float strength = 1f - (float)i / count;
				if (i == count - 1)
				{
					keys[i] = 0f;
				}
				else if (i == 0)
				{
					keys[i] = 1f;
				}
				else if (i % 2 != 0)
				{
					keys[i] = -Math.Min(1f, strength * elasticity);
				}
				else
				{
					keys[i] = strength;
				}
				weight += i + 1;
				ends[i] = i == count - 1 ? 1f : weight / totalWeight;
			}

			return new Tweener(target, duration, t =>
			{
				Vector3 start = target.localScale;
				return p =>
				{
					int i = 0;
					while (i < count - 1 && p > ends[i])
					{
						++i;
					}
					float segmentStart = i == 0 ? 0f : ends[i - 1];
					float from = i == 0 ? 0f : keys[i - 1];
					float f = Lerp(from, keys[i], t.Evaluate((p - segmentStart) / (ends[i] - segmentStart)));
					target.localScale = new Vector3(start.x + punch.x * f, start.y + punch.y * f, start.z + punch.z * f);
				};
			});
		}

		/// <summary>
		/// Moves to endValue while hopping numJumps times jumpPower above the straight path (below
		/// for a negative power). As in DOTween, the whole jump is eased (default OutQuad), each hop
		/// rises with OutQuad and falls back mirrored, and the height change is eased with OutQuad.
		/// </summary>
		public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			int hops = Math.Max(1, numJumps) * 2;
			return new Sequence(target, duration, t =>
			{
				Vector3 start = target.localPosition;
				return p =>
				{
					float e = t.Evaluate(p);
					float hopPosition = Math.Max(0f, Math.Min(hops, e * hops));
					int hop = Math.Min((int)hopPosition, hops - 1);
					float local = hopPosition - hop;
					float height = EaseManager.Evaluate(Ease.OutQuad, hop % 2 == 0 ? local : 1f - local);
					float y = Lerp(start.y, endValue.y, EaseManager.Evaluate(Ease.OutQuad, p)) + jumpPower * height;
					target.localPosition = Snap(new Vector3(Lerp(start.x, endValue.x, e), y, Lerp(start.z, endValue.z, e)), snapping);
				};
			});
		}

		#endregion

		#region Fades (alpha only)

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return ToFloat(target, () => target.alpha, a => target.alpha = a, endValue, duration, false);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return ToFloat(target, () => target.color.a, a =>
			{
				Color c = target.color;
				c.a = a;
				target.color = c;
			}, endValue, duration, false);
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return ToFloat(target, () => target.color.a, a =>
			{
				Color c = target.color;
				c.a = a;
				target.color = c;
			}, endValue, duration, false);
		}

		#endregion

		/// <summary>
		/// Kills the tweens whose target is this component (not those of its transform or other
		/// components). Returns how many were killed.
		/// </summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		private static Tweener ToFloat(object target, Func<float> getter, Action<float> setter, float endValue, float duration, bool snapping)
		{
			return new Tweener(target, duration, t =>
			{
				float start = getter();
				return p => setter(Snap(Lerp(start, endValue, t.Evaluate(p)), snapping));
			});
		}

		private static Tweener ToVector3(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool snapping)
		{
			return new Tweener(target, duration, t =>
			{
				Vector3 start = getter();
				return p =>
				{
					float e = t.Evaluate(p);
					setter(Snap(new Vector3(Lerp(start.x, endValue.x, e), Lerp(start.y, endValue.y, e), Lerp(start.z, endValue.z, e)), snapping));
				};
			});
		}

		// Unclamped, so OutBack and InBack overshoot; exactly the end value at the end.
		private static float Lerp(float from, float to, float e)
		{
			return e == 1f ? to : from + (to - from) * e;
		}

		private static float Snap(float value, bool snapping)
		{
			return snapping ? (float)Math.Round(value) : value;
		}

		private static Vector3 Snap(Vector3 value, bool snapping)
		{
			return snapping ? new Vector3(Snap(value.x, true), Snap(value.y, true), Snap(value.z, true)) : value;
		}
	}
}

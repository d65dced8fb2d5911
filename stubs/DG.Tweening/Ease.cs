// Working replacement for DOTween's Ease and UpdateType enums and its ease formulas (Robert Penner's equations).
namespace DG.Tweening
{
	// The numbers are DOTween's, so a serialized ease keeps its meaning.
	public enum Ease
	{
		Linear = 1,
		InQuad = 5,
		OutQuad = 6,
		OutCubic = 9,
		InOutCubic = 10,
		InBack = 26,
		OutBack = 27,
		OutBounce = 30,
	}

	public enum UpdateType
	{
		Normal = 0,
	}

	internal static class EaseManager
	{
		// DOTween's default overshoot for the Back eases.
		private const float BackOvershoot = 1.70158f;

		/// <summary>
		/// The eased value of a progress from 0 to 1: exactly 0 at the start and 1 at the end.
		/// </summary>
		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f)
			{
				return 0f;
			}
			if (t >= 1f)
			{
				return 1f;
			}
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InQuad:
					return t * t;
				case Ease.OutCubic:
					t -= 1f;
					return t * t * t + 1f;
				case Ease.InOutCubic:
					if (t < 0.5f)
					{
						return 4f * t * t * t;
					}
					t = 2f * t - 2f;
					return 0.5f * (t * t * t + 2f);
				case Ease.InBack:
					return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 1f;
				case Ease.OutBounce:
					return OutBounce(t);
				case Ease.OutQuad:
				default:
					// DOTween's Unset (0) means the default ease, OutQuad.
					return -t * (t - 2f);
			}
		}

		private static float OutBounce(float t)
		{
			if (t < 1f / 2.75f)
			{
				return 7.5625f * t * t;
			}
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}

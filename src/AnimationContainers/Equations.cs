/*
 * Change turns elapsed time into a fraction p of the duration, clamped to 0 to 1. It reshapes p by
 * the chosen curve and returns start plus change times p. The vector and colour forms apply this
 * per component.
 */
using UnityEngine;

namespace AnimationContainers
{
	/// <summary>How a tween runs from its start to its end value.</summary>
	public enum Ease
	{
		Linear,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InOutSine
	}

	/// <summary>
	/// The easing equations: the value at time t of a tween from start by change over duration.
	/// </summary>
	public static class Equations
	{
		public static float Change(float t, float start, float change, float duration, Ease ease)
		{
			// A zero or negative duration jumps straight to the end value, which also avoids
			// dividing by zero.
			if (duration <= 0f)
			{
				return start + change;
			}
			// Time past the duration holds at the end: t 3 over duration 2 gives p 1.
			float p = Mathf.Clamp01(t / duration);
			switch (ease)
			{
				case Ease.InQuad:
					p = p * p;
					break;
				case Ease.OutQuad:
					p = p * (2f - p);
					break;
				case Ease.InOutQuad:
					// Each curve keeps 0 at p 0 and 1 at p 1. For InOutQuad, p 0.25 gives 0.125
					// and p 0.75 gives -1 + 2.5 × 0.75 = 0.875. Linear falls through with p
					// unchanged.
					p = p < 0.5f ? 2f * p * p : -1f + (4f - 2f * p) * p;
					break;
				case Ease.InCubic:
					p = p * p * p;
					break;
				case Ease.OutCubic:
					p = (p - 1f) * (p - 1f) * (p - 1f) + 1f;
					break;
				case Ease.InOutCubic:
					p = p < 0.5f ? 4f * p * p * p : (p - 1f) * (2f * p - 2f) * (2f * p - 2f) + 1f;
					break;
				case Ease.InOutSine:
					p = -0.5f * (Mathf.Cos(Mathf.PI * p) - 1f);
					break;
			}
			return start + change * p;
		}

		public static Vector3 ChangeVector(float t, Vector3 start, Vector3 change, float duration, Ease ease)
		{
			return new Vector3(Change(t, start.x, change.x, duration, ease), Change(t, start.y, change.y, duration, ease), Change(t, start.z, change.z, duration, ease));
		}

		public static Color ChangeColor(float t, Color start, Color change, float duration, Ease ease)
		{
			return new Color(Change(t, start.r, change.r, duration, ease), Change(t, start.g, change.g, duration, ease),
				Change(t, start.b, change.b, duration, ease), Change(t, start.a, change.a, duration, ease));
		}
	}
}

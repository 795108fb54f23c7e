/*
 * Each EasePMGUI value equals its Ease counterpart, so the cast in ChangeVector selects the same
 * curve.
 */
using AnimationContainers;
using UnityEngine;

namespace AnimationContainersPMGUI
{
	/// <summary>The plug-in GUI's easings, the same as the game's.</summary>
	public enum EasePMGUI
	{
		Linear = Ease.Linear,
		InQuad = Ease.InQuad,
		OutQuad = Ease.OutQuad,
		InOutQuad = Ease.InOutQuad,
		InCubic = Ease.InCubic,
		OutCubic = Ease.OutCubic,
		InOutCubic = Ease.InOutCubic,
		InOutSine = Ease.InOutSine
	}

	public static class EquationsPMGUI
	{
		public static Vector3 ChangeVector(float t, Vector3 start, Vector3 change, float duration, EasePMGUI ease)
		{
			return Equations.ChangeVector(t, start, change, duration, (Ease)ease);
		}
	}
}

using System;
using System.Collections;
using UnityEngine;

namespace PortCustoms
{
	/// <summary>
	/// The crate on the forklift: it fades in through its renderers' colour alpha over fadeTime seconds, and out
	/// again, raising AnimationEnded after each. DecideIfToShowUp hides a faded-in crate while the scenery is
	/// see-through and shows it again after.
	/// </summary>
	public class CrateAnimation : MonoBehaviour
	{
		public event Action AnimationEnded;

		public Renderer[] crateRenderers;
		public float fadeTime = 1f;

		float alpha;
		bool allowedToShow = true;

		void Awake()
		{
			SetAlpha(0f);
		}

		public void TriggerFadeInAnimation()
		{
			StopAllCoroutines();
			StartCoroutine(Fade(1f));
		}

		public void TriggerFadeOutAnimation()
		{
			StopAllCoroutines();
			StartCoroutine(Fade(0f));
		}

		public void DecideIfToShowUp(bool show)
		{
			allowedToShow = show;
			SetAlpha(alpha);
		}

		IEnumerator Fade(float to)
		{
			float from = alpha;
			for (float t = 0f; t < fadeTime; t += Time.deltaTime)
			{
				SetAlpha(Mathf.Lerp(from, to, t / fadeTime));
				yield return null;
			}
			SetAlpha(to);
			if (AnimationEnded != null)
			{
				AnimationEnded();
			}
		}

		void SetAlpha(float value)
		{
			alpha = value;
			foreach (Renderer crate in crateRenderers)
			{
				crate.enabled = allowedToShow && alpha > 0f;
				Color color = crate.material.color;
				color.a = alpha;
				crate.material.color = color;
			}
		}
	}
}

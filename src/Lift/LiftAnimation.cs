using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves a lift's local height from a start to an end height, covering speed of the way each second, in a
/// coroutine of the lift's own; a move starts from where the lift stands on that way, so a rewound lift goes on
/// from its recorded height. AnimationEnded is raised on arrival.
/// </summary>
public class LiftAnimation
{
	public event Action AnimationEnded;

	public bool isAnimating;

	float speed;
	float startY;
	float endY;
	MonoBehaviour host;
	Transform target;
	IEnumerator move;

	public void SetAnimationParameters(float speed, float startY, float endY, MonoBehaviour host, Transform target, bool reversed)
	{
		this.speed = speed;
		this.host = host;
		this.target = target;
		SetAnimationParameters(startY, endY, reversed);
	}

	public void SetAnimationParameters(float startY, float endY, bool reversed)
	{
		this.startY = reversed ? endY : startY;
		this.endY = reversed ? startY : endY;
	}

	public void StartAnimation()
	{
		ResetValues();
		isAnimating = true;
		move = Move();
		host.StartCoroutine(move);
	}

	public void ResetValues()
	{
		if (move != null)
		{
			host.StopCoroutine(move);
			move = null;
		}
		isAnimating = false;
	}

	IEnumerator Move()
	{
		float progress = Mathf.Approximately(startY, endY) ? 1f : Mathf.InverseLerp(startY, endY, target.localPosition.y);
		while (progress < 1f)
		{
			yield return null;
			progress = Mathf.Min(1f, progress + Time.deltaTime * speed);
			Vector3 position = target.localPosition;
			position.y = Mathf.Lerp(startY, endY, progress);
			target.localPosition = position;
		}
		move = null;
		isAnimating = false;
		if (AnimationEnded != null)
		{
			AnimationEnded();
		}
	}
}

using UnityEngine;

/// <summary>
/// Moves and scales its object between a first and a last frame (local position and scale) over duration
/// seconds of real time, so that it also runs while the game is paused.
/// </summary>
public class GameObjectAnimation : MonoBehaviour
{
	public Vector3 firstFramePosition;
	public Vector3 lastFramePosition;
	public Vector3 firstFrameScale = Vector3.one;
	public Vector3 lastFrameScale = Vector3.one;
	public float duration = 0.3f;

	float progress;
	int direction;

	public bool IsAnimating
	{
		get { return direction != 0; }
	}

	public void Play()
	{
		direction = 1;
	}

	public void PlayReverse()
	{
		direction = -1;
	}

	public void Stop()
	{
		direction = 0;
	}

	public void Rewind()
	{
		Stop();
		SetFrame(0f);
	}

	public void SetLastFrame()
	{
		Stop();
		SetFrame(1f);
	}

	void Update()
	{
		if (direction == 0)
		{
			return;
		}
		SetFrame(progress + direction * (duration > 0f ? Time.unscaledDeltaTime / duration : 1f));
		if (progress <= 0f || progress >= 1f)
		{
			direction = 0;
		}
	}

	void SetFrame(float frame)
	{
		progress = Mathf.Clamp01(frame);
		transform.localPosition = Vector3.Lerp(firstFramePosition, lastFramePosition, progress);
		transform.localScale = Vector3.Lerp(firstFrameScale, lastFrameScale, progress);
	}
}

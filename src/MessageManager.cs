using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The countdown shown before play resumes: from countdownSeconds down to zero in real time, while the game
/// stands paused. It shows the number left on its TextMesh, if it has one.
/// </summary>
public class MessageManager : MonoBehaviour
{
	static MessageManager instance;

	public int countdownSeconds = 3;

	Coroutine countdown;

	public event Action CountdownFinished;
	public event Action CountdownCanceled;

	public static MessageManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<MessageManager>();
				if (instance == null)
				{
					instance = new GameObject("MessageManager").AddComponent<MessageManager>();
				}
			}
			return instance;
		}
	}

	public bool CountDownRunning { get; private set; }

	/// <summary>The number the countdown shows now.</summary>
	public int CountDownNumber { get; private set; }

	public void PlayCountDown()
	{
		StopCountDown();
		CountDownRunning = true;
		countdown = StartCoroutine(CountDown());
	}

	public void StopCountDown()
	{
		if (!CountDownRunning)
		{
			return;
		}
		StopCoroutine(countdown);
		CountDownRunning = false;
		Show(string.Empty);
		if (CountdownCanceled != null)
		{
			CountdownCanceled();
		}
	}

	IEnumerator CountDown()
	{
		for (CountDownNumber = countdownSeconds; CountDownNumber > 0; CountDownNumber--)
		{
			Show(CountDownNumber.ToString());
			yield return new WaitForSecondsRealtime(1f);
		}
		CountDownRunning = false;
		Show(string.Empty);
		if (CountdownFinished != null)
		{
			CountdownFinished();
		}
	}

	void Show(string text)
	{
		TextMesh mesh = GetComponent<TextMesh>();
		if (mesh != null)
		{
			mesh.text = text;
		}
	}
}

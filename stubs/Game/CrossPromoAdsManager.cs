// Stand-in for the cross-promotion video player: a video plays for its length and then counts as watched;
// the player may click, close or cancel it before (Click, Close, Cancel), and a video without a URL fails.
using System;
using System.Collections;
using UnityEngine;

public class CrossPromoAdsManager : MonoBehaviour
{
	public event Action CrossPromoAdsManagerVideoClickEvent;
	public event Action CrossPromoAdsManagerVideoCanceledEvent;
	public event Action CrossPromoAdsManagerVideoCloseEvent;
	public event Action CrossPromoAdsManagerVideoSuccessEvent;
	public event Action CrossPromoAdsManagerVideoFailEvent;

	public bool IsPlaying { get; private set; }

	public void Play(string videoUrl, float seconds)
	{
		if (string.IsNullOrEmpty(videoUrl))
		{
			Raise(CrossPromoAdsManagerVideoFailEvent);
			return;
		}
		IsPlaying = true;
		StartCoroutine(PlayToEnd(seconds));
	}

	IEnumerator PlayToEnd(float seconds)
	{
		yield return new WaitForSecondsRealtime(seconds);
		Raise(CrossPromoAdsManagerVideoSuccessEvent);
	}

	public void Click()
	{
		Raise(CrossPromoAdsManagerVideoClickEvent);
	}

	public void Close()
	{
		Raise(CrossPromoAdsManagerVideoCloseEvent);
	}

	public void Cancel()
	{
		Raise(CrossPromoAdsManagerVideoCanceledEvent);
	}

	void Raise(Action videoEvent)
	{
		StopAllCoroutines();
		IsPlaying = false;
		if (videoEvent != null)
		{
			videoEvent();
		}
	}
}

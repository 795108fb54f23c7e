/*
 * Serializable settings for one cross-promo video: weight, URL, timings, loop value.
 */
using UnityEngine;
using System;

[Serializable]
public class PMCrossPromoVideoData{

	public float chance;
	public string videoURL;
	public int videoDuration;
	public int videoExitTime;
	public string loop;
}

/*
 * Picks a playable ad URL by weighted random choice from two static lists, one for interstitials
 * and one for video, whose entries each carry a chance and a URL.
 */
using UnityEngine;
using System.Collections.Generic;

public class PMCrossPromoPlayableDataCollection {

	public static List<PMCrossPromoPlayableData> playableAds_inter = new List<PMCrossPromoPlayableData>();
	public static List<PMCrossPromoPlayableData> playableAds_video = new List<PMCrossPromoPlayableData>();

	public static string getPlayableAdURL_inter() {
		float chance = 0.0f;
		// Rolls 0–100 and walks the running total of chances: with chances 30 and 70, a roll of 45
		// passes 30, then reaches 100 and picks the second entry. An empty list, or chances
		// totalling less than the roll, gives an empty string.
		float rand = Random.Range(0, 100.0f);
		for(int i = 0; i < playableAds_inter.Count; i++) {
			chance += playableAds_inter[i].chance;
			if(chance >= rand) {
				return playableAds_inter[i].playableURL;
			}
		}
		return string.Empty;
	}

	public static string getPlayableAdURL_video() {
		float chance = 0.0f;
		// Same selection as the interstitial method, over the video list.
		float rand = Random.Range(0, 100.0f);
		for(int i = 0; i < playableAds_video.Count; i++) {
			chance += playableAds_video[i].chance;
			if(chance >= rand) {
				return playableAds_video[i].playableURL;
			}
		}
		return string.Empty;
	}
}

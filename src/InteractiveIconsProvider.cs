/*
 * Ad provider whose only working feature is a banner made of a row of square icon places
 * registered with PluginManager. ShowAd and ShowMoreGames always return false. ShowBanner first
 * hides any existing row, sizes the icons by screen resolution, lays them along the top or bottom
 * edge according to BannerPosition, and registers each place. HideBanner unregisters those places
 * and raises BannerHideEvent.
 */
using System.Collections;
using UnityEngine;

public class InteractiveIconsProvider : MonoBehaviour,IProvider,IAdsProvider,IBannerProvider
{
	public event AdAction FalseBackFromBackgroundEvent;
	public event AdAction AdFailEvent;
	public event AdAction EndOfAdEvent;
	public event AdAction EndOfMoreGamesEvent;
	public event AdAction BannerHideEvent;
	public event AdAction BannerIsNotShownEvent;
	public event AdActionString ClickOnBannerEvent;

	private bool isBannerShowed;
	/// <summary>
	/// Icon centres in pixels, kept so that HideBanner can unregister the same coordinates.
	/// </summary>
	private Vector2[] icons;

	private bool isProviderEnable = true;
	private bool isBannerEnable = true;

	private void OnFalseBackFromBackground()
	{
		if (FalseBackFromBackgroundEvent != null)
			FalseBackFromBackgroundEvent();
	}

	private void OnAdFail()
	{
		if (AdFailEvent != null)
			AdFailEvent ();
	}

	private void OnEndOfAd()
	{
		if (EndOfAdEvent != null)
			EndOfAdEvent();
	}

	private void OnEndOfMoreGames()
	{
		if (EndOfMoreGamesEvent != null)
			EndOfMoreGamesEvent();
	}
	
	private void OnBannerHide()
	{
		if (BannerHideEvent != null)
			BannerHideEvent();
	}

	private void OnBannerNotShown()
	{
		if (BannerIsNotShownEvent != null)
			BannerIsNotShownEvent();
	}

	private void OnClickOnBanner()
	{
		if (ClickOnBannerEvent != null)
			ClickOnBannerEvent("II");
	}

	public void Initialize(Transform parent, string[] ids)
	{
		if (parent != null)
			transform.parent = parent;
	}

	public void Initialize(string[] ids)
	{
		Initialize(null, ids);
	}

	public bool ShowAd(string variant)
	{
		return false;
	}

	public bool ShowMoreGames(string variant)
	{
		return false;
	}

	public bool ShowBanner(BannerPosition bannerPosition)
	{
		// A banner already shown gives back its places first.
		HideBanner();
		isBannerShowed = true;
		int min = Screen.width;
		if (Screen.width > Screen.height)
			min = Screen.height;
		int size = 90;
		int offset = 4;
		if (Screen.width > 1500 || Screen.height > 1500) {
			size = 180;
			offset = 8;
		}
		// The row fits along the shorter screen side. For example, on 1080x1920 the height exceeds
		// 1500, so size is 180 and offset is 8, and count is 1080/188 = 5.
		int count = min/(size+offset);
		int x = 0;
		if (bannerPosition == BannerPosition.bottom_right) {
			// This is the first icon's centre. For example, with width 1080 and 5 icons, x = 1080
			// - 940 + 4 + 90 = 234, and the last centre is 234 + 4*188 = 986.
			x = Screen.width - ((size+offset)*count) + offset/2 + size/2;
		} else if (bannerPosition == BannerPosition.bottom_left) {
			x = offset/2 + size/2;
		} else {
			// Centred row. For the same screen this gives 540 - 470 + 4 + 90 = 164.
			x = Screen.width/2 - ((size+offset)*count / 2) + offset/2 + size/2;
		}

		icons = new Vector2[count];
		for (int i = 0;i != count;i++) {
			icons[i].x = x + i*(offset + size);
			// The up positions sit size/2 + offset/2 from the screen height, and all other
			// positions sit the same distance from 0, which is 94 for 180-pixel icons.
			if (bannerPosition == BannerPosition.up_center || bannerPosition == BannerPosition.up_left ||
			    bannerPosition == BannerPosition.up_right) {
				icons[i].y = Screen.height - (size/2 + offset/2);
			} else {
				icons[i].y = size/2 + offset/2;
			}
			PluginManager.RegisterInteractiveIconPlace((int)icons[i].x, (int)icons[i].y, size);
		}

		return true;

	}

	public bool HideBanner()
	{
		if (isBannerShowed) {
			if (icons != null)
			{
				for (int i = 0;i != icons.Length;i++) {
					PluginManager.UnregisterInteractiveIconPlace((int)icons[i].x, (int)icons[i].y, 0f);
				}
				icons = null;
			}


			OnBannerHide();

			isBannerShowed = false;
		}
		// Returns true even when nothing was shown, but BannerHideEvent fires only if a banner was
		// showing.
		return true;
	}

	public bool IsAdShowed
	{
		get {return false;}
	}

	public bool IsBannerShowed {
		get { return isBannerShowed; }
	}

	public bool IsProviderEnable { 
		get { return isProviderEnable; }
		set { isProviderEnable = value; }
	}

	public bool IsBannerEnable {
		get { return isBannerEnable; }
		set { isBannerEnable = value; }
	}

	/// <summary>
	/// Raises EndOfAdEvent at the end of the current frame rather than immediately.
	/// </summary>
	private IEnumerator WaitBeforeEndOfAd()
	{
		yield return new WaitForEndOfFrame();
		OnEndOfAd();
	}
}

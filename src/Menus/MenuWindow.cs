using UnityEngine;

/// <summary>
/// How far a menu is opened.
/// </summary>
public enum PanelState
{
	open,
	opening,
	closing,
	close
}

/// <summary>
/// A menu: a window object found by its name, opened and closed by MenuManager, with its GameObjectAnimation
/// (if any) played forwards to open and backwards to close. A popup is the one popup menu shown at a time.
/// </summary>
public class MenuWindow : MonoBehaviour
{
	public static class MenuState
	{
		public const PanelState Open = PanelState.open;
		public const PanelState Close = PanelState.close;
	}

	public bool isPopup;

	GameObjectAnimation windowAnimation;

	public PanelState CurrentMenuState { get; private set; }

	public bool IsAnimating
	{
		get { return windowAnimation != null && windowAnimation.IsAnimating; }
	}

	void Awake()
	{
		CurrentMenuState = PanelState.open;
		windowAnimation = GetComponent<GameObjectAnimation>();
		MenuManager.Instance.Register(this);
	}

	void OnDestroy()
	{
		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.Unregister(this);
		}
	}

	internal void Show(bool animated)
	{
		gameObject.SetActive(true);
		CurrentMenuState = PanelState.opening;
		Animate(animated, true);
	}

	internal void Hide(bool animated)
	{
		CurrentMenuState = PanelState.closing;
		Animate(animated, false);
	}

	void Animate(bool animated, bool opening)
	{
		if (animated && windowAnimation != null)
		{
			if (opening) windowAnimation.Play(); else windowAnimation.PlayReverse();
		}
		else if (windowAnimation != null)
		{
			if (opening) windowAnimation.SetLastFrame(); else windowAnimation.Rewind();
		}
	}

	void Update()
	{
		if (IsAnimating)
		{
			return;
		}
		if (CurrentMenuState == PanelState.opening)
		{
			CurrentMenuState = PanelState.open;
			MenuManager.Instance.Opened(this);
		}
		else if (CurrentMenuState == PanelState.closing)
		{
			CurrentMenuState = PanelState.close;
			gameObject.SetActive(false);
			MenuManager.Instance.Closed(this);
		}
	}
}

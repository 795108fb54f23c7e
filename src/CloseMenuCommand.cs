/*
 * Button command that closes the named menu through MenuManager. It looks the window up lazily and
 * caches it once found. It skips the close while the window is animating or already closed.
 */
using UnityEngine;

public class CloseMenuCommand : ButtonCommand
{
	public string menuName;
	private MenuWindow menu;

	private MenuWindow Menu
	{
		get
		{
			if(menu == null)
			{
				menu = MenuManager.Instance.GetMenu(menuName);
			}
			return menu;
		}
	}

	protected override void HandlePressed (Button button)
	{
		base.HandlePressed (button);

		if(Menu != null && !Menu.IsAnimating && Menu.CurrentMenuState != PanelState.close)
		{
			MenuManager.Instance.CloseMenu(menuName);
		}
		
	}
}

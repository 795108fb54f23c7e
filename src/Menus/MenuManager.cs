using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Opens and closes the menus by name. MenuOpen and MenuClose are raised as a menu starts opening or closing,
/// MenuOpened and MenuClosed once it is open or closed. WindowsInCycle counts the menus that are open, from
/// the moment they are open until they start closing.
/// </summary>
public class MenuManager : MonoBehaviour
{
	static MenuManager instance;

	readonly List<MenuWindow> menus = new List<MenuWindow>();
	readonly HashSet<MenuWindow> openMenus = new HashSet<MenuWindow>();

	public event Action<MenuWindow> MenuOpen;
	public event Action<MenuWindow> MenuOpened;
	public event Action<MenuWindow> MenuClose;
	public event Action<MenuWindow> MenuClosed;

	public static MenuManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("MenuManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<MenuManager>();
			}
			return instance;
		}
	}

	public int WindowsInCycle
	{
		get { return openMenus.Count(menu => menu != null); }
	}

	public MenuWindow CurrentPopupMenu { get; private set; }

	internal void Register(MenuWindow menu)
	{
		menus.Add(menu);
		// A window wakes open, so it counts until it starts closing.
		openMenus.Add(menu);
	}

	internal void Unregister(MenuWindow menu)
	{
		menus.Remove(menu);
		openMenus.Remove(menu);
	}

	public MenuWindow GetMenu(string menuName)
	{
		return menus.FirstOrDefault(menu => menu != null && menu.name == menuName);
	}

	public void OpenMenu(string menuName, bool animated)
	{
		MenuWindow menu = GetMenu(menuName);
		if (menu == null)
		{
			Debug.LogWarning("No menu " + menuName);
			return;
		}
		if (menu.isPopup)
		{
			CurrentPopupMenu = menu;
		}
		menu.Show(animated);
		Raise(MenuOpen, menu);
	}

	public void CloseMenu(string menuName)
	{
		MenuWindow menu = GetMenu(menuName);
		if (menu == null || menu.CurrentMenuState == PanelState.close || menu.CurrentMenuState == PanelState.closing)
		{
			return;
		}
		openMenus.Remove(menu);
		menu.Hide(menu.gameObject.activeInHierarchy);
		Raise(MenuClose, menu);
	}

	internal void Opened(MenuWindow menu)
	{
		openMenus.Add(menu);
		Raise(MenuOpened, menu);
	}

	internal void Closed(MenuWindow menu)
	{
		if (CurrentPopupMenu == menu)
		{
			CurrentPopupMenu = null;
		}
		Raise(MenuClosed, menu);
	}

	static void Raise(Action<MenuWindow> handler, MenuWindow menu)
	{
		if (handler != null)
		{
			handler(menu);
		}
	}
}

using IAP;
using UnityEngine;

/// <summary>
/// The menu that sells an item for coins; it is a menu window of MenuManager under its object's name.
/// </summary>
public class CurrencyIAPMenu : MonoBehaviour
{
	public static CurrencyIAPMenu Instance { get; private set; }

	public IAPItemID Item { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void OpenMenu(IAPItemID item)
	{
		Item = item;
		MenuManager.Instance.OpenMenu(name, true);
	}
}

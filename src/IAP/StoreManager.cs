using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace IAP
{
	/// <summary>
	/// The store: what the player owns, according to the platform's billing service, and purchases through it.
	/// Resources/IAP/items lists each item with its price in coins (0: not for coins) and the bundles that
	/// include it; an item counts as owned when it or one of those bundles is bought.
	/// </summary>
	public class StoreManager
	{
		static StoreManager instance;

		readonly Dictionary<IAPItemID, KeyValuePair<int, IAPItemID[]>> items = new Dictionary<IAPItemID, KeyValuePair<int, IAPItemID[]>>();

		public event Action<string> InAppPurchuaseSuccess;
		public event Action<string> InAppPurchuaseFail;

		public static StoreManager Instance
		{
			get { return instance ?? (instance = new StoreManager()); }
		}

		StoreManager()
		{
			TextAsset list = Resources.Load<TextAsset>("IAP/items");
			foreach (string line in (list != null ? list.text : "").Split('\n'))
			{
				string[] fields = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (fields.Length < 2 || fields[0].StartsWith("#"))
				{
					continue;
				}
				var bundles = new List<IAPItemID>();
				if (fields.Length > 2)
				{
					foreach (string bundle in fields[2].Split(','))
					{
						bundles.Add((IAPItemID)Enum.Parse(typeof(IAPItemID), bundle));
					}
				}
				items[(IAPItemID)Enum.Parse(typeof(IAPItemID), fields[0])] = new KeyValuePair<int, IAPItemID[]>(int.Parse(fields[1], CultureInfo.InvariantCulture), bundles.ToArray());
			}
		}

		public bool ItemOrDependenciesPurchaseCheck(IAPItemID item)
		{
			KeyValuePair<int, IAPItemID[]> entry;
			return BillingService.IsPurchased(item.ToString())
				|| items.TryGetValue(item, out entry) && Array.Exists(entry.Value, bundle => BillingService.IsPurchased(bundle.ToString()));
		}

		public bool CanPurchaseWithCurrency(IAPItemID item)
		{
			KeyValuePair<int, IAPItemID[]> entry;
			return items.TryGetValue(item, out entry) && entry.Key > 0;
		}

		/// <summary>
		/// Buys the item through the billing service; the outcome comes as InAppPurchuaseSuccess or
		/// InAppPurchuaseFail with the item's id. An owned item succeeds at once when inform is set.
		/// </summary>
		public void TryPurchuase(IAPItemID item, bool informIfAlreadyPurchuased)
		{
			if (ItemOrDependenciesPurchaseCheck(item))
			{
				if (informIfAlreadyPurchuased && InAppPurchuaseSuccess != null)
				{
					InAppPurchuaseSuccess(item.ToString());
				}
				return;
			}
			BillingService.Purchase(item.ToString(), id =>
			{
				if (InAppPurchuaseSuccess != null) InAppPurchuaseSuccess(id);
			}, id =>
			{
				if (InAppPurchuaseFail != null) InAppPurchuaseFail(id);
			});
		}
	}
}

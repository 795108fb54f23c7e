// Stand-in for the app store's billing service: nothing is bought and every purchase fails. Only a test's own
// call to MarkPurchasedForTest makes an item count as bought.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingService
{
	static readonly HashSet<string> purchased = new HashSet<string>();

	public static bool IsPurchased(string productId)
	{
		return purchased.Contains(productId);
	}

	public static void Purchase(string productId, Action<string> succeeded, Action<string> failed)
	{
		Debug.Log("Purchase of " + productId + " refused: the store is not available");
		failed(productId);
	}

	public static void MarkPurchasedForTest(string productId)
	{
		purchased.Add(productId);
	}

	public static void ClearForTest()
	{
		purchased.Clear();
	}
}

/*
 * Static lookup of store public keys by string id, reachable without any instance of the
 * component.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreKitSecrets : MonoBehaviour
{
	/// <summary>
	/// The ids are not contiguous, for example there is no "3" or "9", so callers should use
	/// TryGetValue rather than the indexer, which throws for a missing id.
	/// </summary>
	public static Dictionary<string, string> PubKeys = new Dictionary<string, string>()
	{
				{ "2","YOUR_STORE_PUBLIC_KEY_2" },
				{ "4","YOUR_STORE_PUBLIC_KEY_4" },
				{ "5","YOUR_STORE_PUBLIC_KEY_5" },
				{ "6","YOUR_STORE_PUBLIC_KEY_6" },
				{ "7","YOUR_STORE_PUBLIC_KEY_7" },
				{ "8","YOUR_STORE_PUBLIC_KEY_8" },
				{ "10","YOUR_STORE_PUBLIC_KEY_10" },
				{ "11","YOUR_STORE_PUBLIC_KEY_11" },
				{ "12","YOUR_STORE_PUBLIC_KEY_12" },
				{ "13","YOUR_STORE_PUBLIC_KEY_13" },
				{ "14","YOUR_STORE_PUBLIC_KEY_14" },
				{ "15","YOUR_STORE_PUBLIC_KEY_15" },
				{ "16","YOUR_STORE_PUBLIC_KEY_16" },
				{ "17","YOUR_STORE_PUBLIC_KEY_17" },
				{ "18","YOUR_STORE_PUBLIC_KEY_18" }
		};
}

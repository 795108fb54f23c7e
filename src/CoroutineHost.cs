using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that has no object of its own, on a host that outlives scene loads.
/// </summary>
public class CoroutineHost : MonoBehaviour
{
	static CoroutineHost instance;

	public static Coroutine HostCoroutine(IEnumerator routine)
	{
		if (instance == null)
		{
			GameObject host = new GameObject("CoroutineHost");
			DontDestroyOnLoad(host);
			instance = host.AddComponent<CoroutineHost>();
		}
		return instance.StartCoroutine(routine);
	}
}

using UnityEngine;

/// <summary>
/// The player's boat, when the level has one.
/// </summary>
public class BoatController : MonoBehaviour
{
	public static BoatController Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}
}

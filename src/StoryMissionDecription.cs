using System;
using UnityEngine;

/// <summary>
/// The mission description shown at a story level's start; it tells when the player has closed it.
/// </summary>
public class StoryMissionDecription : MonoBehaviour
{
	public static StoryMissionDecription Instance { get; private set; }

	public event Action MissionDescriptionClosed;

	void Awake()
	{
		Instance = this;
	}

	public void OnMissionDescriptionClosed()
	{
		if (MissionDescriptionClosed != null)
		{
			MissionDescriptionClosed();
		}
	}
}

/*
 * Holds a checkpoint's recorded enabled-flag changes and a waypoint change time.
 */
using UnityEngine;
public class CheckpointState : IObjectState
{
	public ValueChangeTracker<bool> scriptEnabledChanges;
	public float waypointChangeTime;
}

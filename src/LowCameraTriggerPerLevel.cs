/*
 * A level element with a collider that passes trigger enter and exit, with its low pitch angle, to
 * LowCameraTriggerManager. When level data is saved or loaded, it stores or restores the angle
 * under the LowPitchAngle key, and it tolerates data that lacks that key.
 */
using ParkingGame;
using ParkingGame.Levels;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class LowCameraTriggerPerLevel : LevelElement 
{
	public int lowPitchAngle = 20;			
	
	public int LowPitchAngle
	{
		get
		{
			return lowPitchAngle;
		}
		set
		{
		 	lowPitchAngle = value;
		}
	}

	protected override void ElementParametersSaving ()
	{
		base.ElementParametersSaving ();
		SaveCoreParameters();
	}
	
	protected override void ElementParametersLoaded ()
	{
		base.ElementParametersLoaded ();
		LoadCoreParameters();
	}
	
	private void SaveCoreParameters()
	{
		// Creates the dictionary if no parameters exist yet.
		if (elementParameters == null)
		{
			elementParameters = new Dictionary<object, object>();
		}
		elementParameters["LowPitchAngle"] = LowPitchAngle;
	}
	
	private void LoadCoreParameters()
	{
		// If the key is missing, the current value stays unchanged, which is 20 unless it was set
		// in the inspector.
		if (elementParameters.ContainsKey("LowPitchAngle"))
		{
			LowPitchAngle = (int)elementParameters["LowPitchAngle"];
		}
	}

	void OnTriggerEnter(Collider collider) 
	{
        // The manager is found lazily. If none exists in the scene, trigger events are ignored.
        if (LowCameraTriggerManager.Instance != null)
        {
            LowCameraTriggerManager.Instance.OnTriggerEnterr(collider, lowPitchAngle);
        }
	}
	void OnTriggerExit(Collider collider)
	{
        if (LowCameraTriggerManager.Instance != null)
        {
            LowCameraTriggerManager.Instance.OnTriggerExit(collider);
        }
	}
}

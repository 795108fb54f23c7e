/*
 * A nested level element with a collider that passes trigger enter and exit to
 * LowCameraTriggerManager, together with its own low pitch angle. When level data is saved or
 * loaded, it stores or restores that angle under the LowPitchAngle key of elementParameters.
 */
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class LowCameraTrigger : NestedLevelElement 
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
		// Requires the key to be present and to hold a boxed int. A missing key throws
		// KeyNotFoundException, and another type throws InvalidCastException.
		LowPitchAngle = (int)elementParameters["LowPitchAngle"];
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

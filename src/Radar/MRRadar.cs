using System.Collections.Generic;
using UnityEngine;

/// <summary>What a radar pointer stands for.</summary>
public enum Radar3DObjectType
{
	Player,
	TrafficCar,
	ParkingPlace,
	Checkpoint
}

/// <summary>
/// A radar view: every object registered with it gets a pointer, a copy of the pointer template of its type,
/// that stands over it on the radar's plane and follows it when the object asks to be followed.
/// </summary>
public class MRRadar : MonoBehaviour
{
	public static MRRadar Instance { get; private set; }

	public MRRadarPointer[] pointerTemplates;

	readonly Dictionary<MRObjectDetectedOnRadar, MRRadarPointer> pointers = new Dictionary<MRObjectDetectedOnRadar, MRRadarPointer>();

	protected virtual void Awake()
	{
		Instance = this;
	}

	public MRRadarPointer PointerOf(MRObjectDetectedOnRadar detected)
	{
		MRRadarPointer pointer;
		return pointers.TryGetValue(detected, out pointer) ? pointer : null;
	}

	public void RegisterObject(MRObjectDetectedOnRadar detected)
	{
		MRRadarPointer template = System.Array.Find(pointerTemplates, p => p.pointerType == detected.objectType);
		if (template == null || pointers.ContainsKey(detected))
		{
			return;
		}
		MRRadarPointer pointer = Instantiate(template, transform);
		pointer.gameObject.SetActive(true);
		Vector3 at = detected.transform.position;
		pointer.transform.position = new Vector3(at.x, transform.position.y, at.z);
		pointer.ObjectPointed = detected;
		pointers[detected] = pointer;
	}

	/// <summary>
	/// Gives a traffic car a followed pointer of the TrafficCar type and returns the pointer's object.
	/// </summary>
	public GameObject RegisterTrafficCar(Transform car)
	{
		MRObjectDetectedOnRadar detected = car.GetComponent<MRObjectDetectedOnRadar>();
		if (detected == null)
		{
			detected = car.gameObject.AddComponent<MRObjectDetectedOnRadar>();
		}
		detected.objectType = Radar3DObjectType.TrafficCar;
		detected.updateRadarPosition = true;
		RegisterObject(detected);
		MRRadarPointer pointer = PointerOf(detected);
		return pointer != null ? pointer.gameObject : null;
	}

	public void UnregisterObject(MRObjectDetectedOnRadar detected)
	{
		MRRadarPointer pointer;
		if (pointers.TryGetValue(detected, out pointer))
		{
			pointers.Remove(detected);
			if (pointer != null)
			{
				Destroy(pointer.gameObject);
			}
		}
	}
}

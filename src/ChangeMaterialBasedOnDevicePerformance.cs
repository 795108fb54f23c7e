/*
 * Swaps a MeshRenderer's shared material to SetTo once device performance is known, if
 * ClassSlowerEqual(performance) returns true. It subscribes and also checks at once if
 * DevicePerformance is already initialized, so either start-up order works.
 */
using UnityEngine;
using Performance;

public class ChangeMaterialBasedOnDevicePerformance : MonoBehaviour {

	public DevicePerformanceClass performance;
	public Material SetTo;
	public MeshRenderer mRenderer;

	// Use this for initialization
	void Start () {
		DevicePerformance.Instance.PerformanceInitialized += HandlePerformanceInitialized;
		if(DevicePerformance.Instance.IsInitialized)
		{
			DecideIfActive();
		}
	}

	private void OnDestroy()
	{
		// This keeps teardown from failing when the DevicePerformance singleton is already gone.
		if(DevicePerformance.Instance != null)
		{
			DevicePerformance.Instance.PerformanceInitialized -= HandlePerformanceInitialized;
		}
	}

	private void HandlePerformanceInitialized()
	{
		DecideIfActive();
	}

	private void DecideIfActive(){
		// There is no else branch, so a swapped material is never put back. Later performance
		// class changes are not handled here.
		if(DevicePerformance.Instance.ClassSlowerEqual(performance)){
			mRenderer.sharedMaterial = SetTo;
		}
	}
}

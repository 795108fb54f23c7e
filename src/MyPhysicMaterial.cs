/*
 * Serializable set of a PhysicMaterial, surface type, grip and friction values, and skid effect
 * toggles.
 */
using UnityEngine;

[System.Serializable]
public class MyPhysicMaterial
{
	public PhysicMaterial physicMaterial;
	public bool isDirty;
	public SurfaceType surfaceType;

	public float grip = 1.0f;
	public float rollingFriction = 0.018f;
	public float staticFriction = 1.00f;

	public bool isSkidSmoke = true;
	public bool isSkidMark = true;
}

using System;

/// <summary>
/// Lighting assigned to a specific device performance class
/// </summary>
[Serializable]
public class PerClassLighting
{
	/// <summary>
	/// The device performance class
	/// </summary>
	public Performance.DevicePerformanceClass devicePerformanceClass;
	/// <summary>
	/// The lighting type
	/// </summary>
	public LightingType lightingType;
}

using System;

/// <summary>
/// Lighting assigned to a specific iOS device
/// </summary>
[Serializable]
public class PerDeviceLighting
{
	/// <summary>
	/// The iOS device type
	/// </summary>
	public Performance.iOSDeviceType deviceType;
	/// <summary>
	/// The lighting type
	/// </summary>
	public LightingType lightingType;
}

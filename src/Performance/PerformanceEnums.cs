namespace Performance
{
	/// <summary>
	/// How fast the device is, slowest first; the quality tools store and compare the numbers.
	/// </summary>
	public enum DevicePerformanceClass
	{
		Slow = 0,
		Medium_Slow = 3,
		Fast = 4
	}

	/// <summary>
	/// What a performance setting applies to; its lower-case name is a setting's key.
	/// </summary>
	public enum PerformanceFunctionality
	{
		NONE,
		QUALITY_SETTINGS,
		CAMERA_SETTINGS,
		LIGHTING,
		TRAFFIC
	}

	/// <summary>
	/// Device families by hardware identifier: "iPhone7,2" is an iPhone7.
	/// </summary>
	public enum iOSDeviceType
	{
		iPhone1, iPhone2, iPhone3, iPhone4, iPhone5, iPhone6, iPhone7, iPhone8, iPhone9, iPhone10,
		iPad1, iPad2, iPad3, iPad4, iPad5, iPad6, iPad7,
		iPod1, iPod2, iPod3, iPod4, iPod5, iPod7
	}
}

/// <summary>
/// Which lighting set a scene uses; None switches every set off.
/// </summary>
public enum LightingType
{
	None,
	Baked,
	Realtime
}

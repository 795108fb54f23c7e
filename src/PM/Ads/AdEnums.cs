public enum BannerPosition
{
	bottom_center,
	bottom_left,
	bottom_right,
	up_center,
	up_left,
	up_right
}

/// <summary>When a provider's video can be shown.</summary>
public enum PMVideoAvailability
{
	after_cache
}

public enum PMAdType
{
	video
}

/// <summary>When the plug-in manager starts a provider.</summary>
public enum PMProviderPriority
{
	on_idle
}

public enum PMProviderType
{
	ad
}

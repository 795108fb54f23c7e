namespace PortCustoms
{
	/// <summary>What a PortScriptAnimations moves: the local position or the local rotation.</summary>
	public enum PortAnimationTransformType
	{
		Position,
		Rotation
	}

	/// <summary>The local axis a PortScriptAnimations moves along or turns about.</summary>
	public enum PortAnimationAxis
	{
		X,
		Y,
		Z
	}
}

/// <summary>The player's preferences that are numbers from 0 to 1.</summary>
public enum PrefNames
{
	MusicVolume,
	SoundVolume,
	SteeringSensitivity
}

/// <summary>The player's preferences that are whole numbers or switches.</summary>
public enum PrefNamesInt
{
	SteeringLayout,
	Music,
	Sound,
	Vibration
}

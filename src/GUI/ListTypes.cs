/// <summary>The axis a list slides along; its value indexes the axis (x is 0).</summary>
public enum Alignment
{
	Horizontal,
	Vertical
}

/// <summary>Which way along its axis a list lays out its elements: a factor of -1 or +1.</summary>
public enum Direction
{
	Backward = -1,
	Forward = 1
}

/// <summary>The clock a tween runs on: game time, or real time that goes on while the game is paused.</summary>
public enum TimeMode
{
	GameTime,
	RealTime
}

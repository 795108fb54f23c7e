// Stand-in for the ad network's video before a purchase: no ad is shown; what the game sets to run after the
// video runs at once.
using System;

public static class MFADManager
{
	public static Action ShowVideo
	{
		set
		{
			if (value != null)
			{
				value();
			}
		}
	}
}

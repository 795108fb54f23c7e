using System;
using System.Linq;
using Settings;
using UnityEngine;

/// <summary>Names a lift of the scene, so that each level's config can say which lift it moves.</summary>
public enum LiftIdentifier
{
	Lift0,
	Lift1,
	Lift2,
	Lift3
}

/// <summary>One move of a lift, from one floor to another.</summary>
[Serializable]
public class LiftLevelSequence
{
	public int startingFloor;
	public int endFloor;
}

/// <summary>The moves a lift makes in one level, in order.</summary>
[Serializable]
public class LiftLevelConfig
{
	public string levelName;
	public LiftIdentifier liftIdentifier;
	public LiftLevelSequence[] sequenceOfLift = new LiftLevelSequence[0];
}

/// <summary>
/// The scene's lift configs: each lift asks, once a level is loaded, for its config in that level; a lift
/// without one stays on its starting floor.
/// </summary>
public class LiftLevelManager : MonoBehaviour
{
	public LiftLevelConfig[] configs = new LiftLevelConfig[0];

	public static LiftLevelManager Instance
	{
		get { return FindObjectOfType<LiftLevelManager>(); }
	}

	public LiftLevelConfig getMyConfig(LiftIdentifier liftIdentifier)
	{
		string level = GameSettings.Instance.levelSettings.LevelName;
		return configs.FirstOrDefault(c => c.liftIdentifier == liftIdentifier && c.levelName == level && c.sequenceOfLift.Length > 0);
	}
}

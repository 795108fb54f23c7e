/*
 * Moves a lift platform up and down between the local Y heights in floorYPosition, following a
 * per-level list of sequences (start floor to end floor) that LiftLevelManager supplies for this
 * lift's identifier. On each level load the lift resets, optionally builds a camera handler, and
 * then either sets up its first sequence or parks at the default floor with its trigger off. A car
 * staying in the child trigger starts the current sequence's animation, is centred on the lift,
 * and disarms the trigger. When the animation ends, the floor and sequence index advance, wrapping
 * to the first sequence after the last one. A separate recorder drives the rewind methods in this
 * order: PrepareForRewind, then SetValues for each frame, then PlayAnimationAfterRewind.
 */
using UnityEngine;
using System;
using ParkingGame.Gameplay;

public class InGameLift : MonoBehaviour
{
	#region fields

	private LiftLevelManager liftManager;
	/// <summary>
	/// Per-level configuration. While it is null, Update never starts a sequence and the trigger
	/// stays disabled.
	/// </summary>
	private LiftLevelConfig myConfig;
	/// <summary>
	/// Sequence that the next trigger will play. While it is null, TriggerNextSequence does
	/// nothing. HandleAnimationEnded reads its endFloor, so it must be set whenever an animation
	/// runs.
	/// </summary>
	private LiftLevelSequence currentSequence;

	/// <summary>
	/// If this is left unassigned, Start looks for the switcher in the parents. Every floor-switch
	/// call is skipped when it is null.
	/// </summary>
	public LiftFloorSwitcher myLiftFloorSwitcher;
	/// <summary>
	/// Created only on level load, and only when camera support holds and a LiftCameraController
	/// exists.
	/// </summary>
	private LiftCameraHandler myCameraHandler;

	private Rigidbody myRigidbody;

	[HideInInspector]
	public Transform myTransform;

	private Vehicle targetCar;

	public LiftIdentifier myLiftIdentifier;
	/// <summary>
	/// Holds one camera position per floor. It counts only when its length equals floorYPosition's
	/// length and it has no null entries.
	/// </summary>
	public Transform[] liftCameraPositions;
	public Transform aboveLiftCameraPosition;

	public int defaultFloor = 0;
	[HideInInspector]
	public int currentFloor = 0;
	[HideInInspector]
	public int currentSequenceNumber;

	private LiftAnimation myLiftAnimation;
	private LiftAnimationTrigger myAnimationTrigger;

	/// <summary>
	/// Set when a sequence starts and cleared when its animation ends. It is recorded, so after a
	/// rewind PlayAnimationAfterRewind restarts the animation instead of re-arming the trigger.
	/// </summary>
	[HideInInspector]
	public bool triggered = false;
	private bool liftSupportsCamera = false;

	/// <summary>
	/// While this is true, Update starts the next sequence as soon as a config exists and no
	/// animation is running. HandleAnimationEnded and ResetValues clear it.
	/// </summary>
	public bool triggerSequence;

    [Range(0.01f, 1f)]
	public float speed = 0.2f;
	/// <summary>
	/// Local Y for each floor. Its length is the floor count, and GetFloorPosition clamps any floor
	/// index to it.
	/// </summary>
	public float[] floorYPosition = new float[3];

	#endregion

	#region Unity methods

	void Start()
	{
		// Cached here. SetValues and the rewind record read myTransform, so both depend on Start
		// having run.
		myTransform = transform;

		myLiftAnimation = new LiftAnimation();

		myAnimationTrigger = GetComponentInChildren<LiftAnimationTrigger>();
		// Evaluated once, so later changes to the camera fields have no effect.
		liftSupportsCamera = CheckCameraSupport();
	
		// The end of each animation advances the sequence through HandleAnimationEnded.
		myLiftAnimation.AnimationEnded += HandleAnimationEnded;

		if (myLiftFloorSwitcher == null)
		{
			myLiftFloorSwitcher = GetComponentInParent<LiftFloorSwitcher>();
		}

		// Without a GameManager at Start, the level-load handler is never subscribed and the lift
		// gets no config.
		if (GameManager.Instance != null)
		{
			GameManager.Instance.LevelLoaded += GameManager_Instance_LevelLoaded;
			GameManager.Instance.GameRestart += GameManager_Instance_GameRestart;
		}

        if (myAnimationTrigger != null)
        {
            myAnimationTrigger.CarInCollider += MyAnimationTrigger_CarInCollider;
            myAnimationTrigger.CarStayedInCollider += MyAnimationTrigger_CarStayedInCollider;
        }

        // Used only to switch interpolation off during a rewind and back on afterwards.
        myRigidbody = GetComponent<Rigidbody>();
	}

	void Update()
	{
		if (triggerSequence && myConfig != null && !myLiftAnimation.isAnimating)
		{
			TriggerNextSequence ();
		}
	}

    void OnDestroy()
    {                
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= GameManager_Instance_LevelLoaded;
            GameManager.Instance.GameRestart -= GameManager_Instance_GameRestart;
        }

        if (myLiftAnimation != null)
        {
            myLiftAnimation.AnimationEnded -= HandleAnimationEnded;
        }

        if (myAnimationTrigger != null)
        {
            myAnimationTrigger.CarInCollider -= MyAnimationTrigger_CarInCollider;
            myAnimationTrigger.CarStayedInCollider -= MyAnimationTrigger_CarStayedInCollider;
        }
    }

	#endregion

	#region Internal methods

	private bool CheckCameraSupport()
	{
		// Returns true only with an above-lift position and a matching, fully filled per-floor
		// array. For example, 3 floors with 3 positions of which one is null gives false, and 2
		// positions for 3 floors also gives false.
		if (aboveLiftCameraPosition == null)
			return false;
		if (liftCameraPositions != null && floorYPosition != null && liftCameraPositions.Length == floorYPosition.Length)
		{
			for (int i = 0; i < liftCameraPositions.Length; i++)
			{
				if (liftCameraPositions [i] == null)
					return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Enables only current floor.
	/// </summary>
	private void EnableOnlyCurrentFloor()
	{
		// For each index from 0 to floorYPosition.Length - 1, this switches that floor on if it is
		// currentFloor and off otherwise.
		if (myLiftFloorSwitcher != null)
		{
			for (int i = 0; i < floorYPosition.Length; i++)
			{
				if (i != currentFloor)
				{
					myLiftFloorSwitcher.SwitchFloor(i, false);
				}else
				{
					myLiftFloorSwitcher.SwitchFloor(i, true);
				}
			}
		}
	}

	private void EnableMyFloor()
	{
		if (myLiftFloorSwitcher != null)
		{
			// Switches on the current floor only and leaves the other floors as they were.
			myLiftFloorSwitcher.SwitchFloor(currentFloor, true);
		}
	}

	/// <summary>
	/// Sets animation and colliders up.
	/// </summary>
	private void SetupLift()
	{
		// Requires sequenceOfLift to hold an entry at currentSequenceNumber, which the level-load
		// path has just reset to 0.
		currentSequence = myConfig.sequenceOfLift[currentSequenceNumber];

		currentFloor = currentSequence.startingFloor;

        EnableMyFloor();
        
		myLiftAnimation.SetAnimationParameters(speed, GetFloorPosition(currentSequence.startingFloor),
			GetFloorPosition(currentSequence.endFloor), this, myTransform, false);
		// Snaps the lift to the start floor's height at once, because the reset before this does
		// not move the transform.
		MoveToTransform(currentFloor);
		myAnimationTrigger.EnableTrigger();
	}

	private void ReturnToStartingPosition()
	{
		currentFloor = defaultFloor;
		currentSequenceNumber = 0;
		EnableMyFloor();
		MoveToTransform(currentFloor);
	}

	private float GetFloorPosition(int floor)
	{
		// Clamps instead of throwing. For example, floor -1 reads entry 0, and floor 5 with three
		// heights reads entry 2, each with a warning.
		if (floor < 0)
		{
			Debug.LogWarning("InGameLift: Requested not existing floor!");
			floor = 0;
		}
		else if (floor >= floorYPosition.Length)
		{
			Debug.LogWarning("InGameLift: Requested not existing floor!");
			floor = floorYPosition.Length - 1;
		}
		return floorYPosition[floor];
	}

	private void MoveToTransform(int floor)
	{
		// Changes only the local Y and keeps X and Z.
		Vector3 newPosition = myTransform.localPosition;
		newPosition.y = GetFloorPosition(floor);
		myTransform.localPosition = newPosition;
	}

	#endregion

	#region Lift Start and End events

	/// <summary>
	/// Triggers next lift sequence.
	/// </summary>
	public void TriggerNextSequence()
	{
		if (currentSequence != null)
		{
			// Start and end heights are re-read on every call, because HandleAnimationEnded may
			// have moved currentSequence on since SetupLift.
			myLiftAnimation.SetAnimationParameters(GetFloorPosition(currentSequence.startingFloor), GetFloorPosition(currentSequence.endFloor), false);
			triggered = true;
			myLiftAnimation.StartAnimation();
			// Turns the camera on only if it is not already running, so a restart after a rewind
			// does not restart a camera that is active.
			if (liftSupportsCamera && myCameraHandler != null && !myCameraHandler.isWorking)
			{
				myCameraHandler.TurnOnCamera(currentSequence);
			}
		}
	}

	private void MoveCarToMiddleOfLift()
	{
		// Lines up the player's car with the trigger visualizer on X and Z and keeps the car's
		// height. It is skipped when there is no visualizer.
		if (myAnimationTrigger.myVisualizer != null)
		{
			Vehicle myCar = GameManager.Instance.Vehicle;
			Transform liftVisTransform = myAnimationTrigger.myVisualizer.transform;
			Vector3 carPosition = myCar.transform.position;
			carPosition.x = liftVisTransform.position.x;
			carPosition.z = liftVisTransform.position.z;
			myCar.transform.position = carPosition;
		}
	}

	/// <summary>
	/// Reset some values and disables lift;
	/// </summary>
	private void ResetValues()
	{
		// Restores the level-start defaults without moving the transform. It also restores
		// interpolation in case a rewind left it off.
		currentFloor = defaultFloor;

		currentSequenceNumber = 0;
		triggered = false;
		liftManager = null;
		myConfig = null;
		currentSequence = null;
		myCameraHandler = null;
		if (myLiftAnimation != null)
		{
			myLiftAnimation.ResetValues();
		}
		if (myAnimationTrigger != null)
		{
			myAnimationTrigger.DisableTrigger();
		}
		if (myRigidbody != null)
		{
			myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		}
		triggerSequence = false;
	}

	#endregion

	#region Rewind preparation

	public void PrepareForRewind()
	{
		// Halts the animation, camera and trigger so that only SetValues positions the lift while
		// rewinding. Interpolation stays off until PlayAnimationAfterRewind.
		if (myLiftAnimation != null)
		{
			myLiftAnimation.ResetValues();
		}
		if (myCameraHandler != null)
		{
			myCameraHandler.ResetState();
			myCameraHandler.isWorking = false;
		}
		if (myAnimationTrigger != null)
		{
			myAnimationTrigger.DisableTrigger();
		}
		if (myRigidbody != null)
		{
			myRigidbody.interpolation = RigidbodyInterpolation.None;
		}
	}

	#endregion

	#region Play Events

	/// <summary>
	/// Prepers the lift for play.
	/// </summary>
	public void PlayAnimationAfterRewind()
	{
		if (myRigidbody != null)
		{
			myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		}
		if (myConfig != null && myConfig.sequenceOfLift != null)
		{
			// currentSequence is rebuilt from the restored sequence number, because SetValues
			// restores only the indices and the flag.
			currentSequence = myConfig.sequenceOfLift[currentSequenceNumber];
			if (triggered)
			{
				TriggerNextSequence();
			}
			else
			{
				myAnimationTrigger.EnableTrigger();
			}
		}
	}

	/// <summary>
	/// Sets the lift values. For rewind.
	/// </summary>
	/// <param name="currentY">Current y.</param>
	/// <param name="currentFloor">Current floor.</param>
	/// <param name="currentSequenceNumber">Current sequence number.</param>
	/// <param name="currentTriggered">If set to <c>true</c> current triggered.</param>
	public void SetValues(float currentY, int currentFloor, int currentSequenceNumber, bool currentTriggered)
	{
        
        // Writes the recorded Y directly and restores the indices and the triggered flag. It does
        // not start or stop anything.
        Vector3 newPosition = myTransform.localPosition;
		newPosition.y = currentY;
		myTransform.localPosition = newPosition;
		
        this.currentFloor = currentFloor;
		this.currentSequenceNumber = currentSequenceNumber;
		triggered = currentTriggered;
	}

	#endregion

	#region Events

	void GameManager_Instance_LevelLoaded()
	{
		// Saved before ResetValues overwrites currentFloor with defaultFloor, since the transform
		// may still sit at another floor's height.
		int floorBeforeReset = currentFloor;
		ResetValues();
		liftManager = LiftLevelManager.Instance;
		if (liftSupportsCamera && LiftCameraController.Instance != null)
		{
			myCameraHandler = new LiftCameraHandler(liftCameraPositions, 
				aboveLiftCameraPosition, LiftCameraController.Instance, myLiftAnimation, myAnimationTrigger, myLiftFloorSwitcher);
		}
		if (liftManager != null)
		{
			myConfig = liftManager.getMyConfig(myLiftIdentifier);
		}
		else
		{
			// With no manager the lift has no config, so it parks at its default floor.
			ReturnToStartingPosition();
		}

		if (myConfig == null)
		{
			// A lift left on another floor goes back to its default floor.
			if (floorBeforeReset != defaultFloor)
			{
				ReturnToStartingPosition();
			}
			// Without a config the trigger stays off, so the lift does not move this level.
			myAnimationTrigger.DisableTrigger();
		}
		else
		{
			SetupLift();
		}
	}

	void GameManager_Instance_GameRestart()
	{
	}
		
	private bool CheckIfHasNextSequence()
	{
		// For example, with 3 sequences the index becomes 3 after the third one ends, this returns
		// false, and the lift wraps to sequence 0.
		return currentSequenceNumber < myConfig.sequenceOfLift.Length;
	}

	private void DisableLift()
	{
		// Clearing the sequence makes any later TriggerNextSequence a no-op.
		currentSequence = null;
		myAnimationTrigger.DisableTrigger();
	}

	/// <summary>
	/// Returns to first sequence of lift movement;
	/// </summary>
	private void ReturnToFirstSequence()
	{
		currentSequenceNumber = 0;
		currentSequence = myConfig.sequenceOfLift[currentSequenceNumber];
		myAnimationTrigger.EnableTriggerAfterWaiting();
	}

	private void HandleAnimationEnded()
	{
		// The floor is taken from the finished sequence before the index advances.
		currentFloor = currentSequence.endFloor;
		currentSequenceNumber++;
		if (liftSupportsCamera && myCameraHandler != null)
		{
			myCameraHandler.HandleAnimationEnded();
		}
		if (CheckIfHasNextSequence())
		{
			currentSequence = myConfig.sequenceOfLift[currentSequenceNumber];
			myAnimationTrigger.EnableTriggerAfterWaiting();
		}
		else
		{
			ReturnToFirstSequence();
		}
		// Cleared last, so that recorded frames after this point show the lift as idle.
		triggered = false;
		triggerSequence = false;
	}

	#endregion

	#region Animation Trigger handlers

    void MyAnimationTrigger_CarStayedInCollider()
    {        
        // The animation is started first, then the car is centred, and then the trigger is
        // disabled so that the car staying inside cannot start the sequence again.
        TriggerNextSequence();
        MoveCarToMiddleOfLift();
        myAnimationTrigger.DisableTrigger();
    }

    void MyAnimationTrigger_CarInCollider()
    {
    }

	#endregion
}

/// <summary>
/// Shows a lift's move through the lift camera: from above the lift while it moves, then from the arrival
/// floor's place until the car leaves the lift. The arrival floor is switched on when the lift arrives.
/// </summary>
public class LiftCameraHandler
{
	public bool isWorking;

	readonly UnityEngine.Transform[] liftCameraPositions;
	readonly UnityEngine.Transform aboveLiftCameraPosition;
	readonly LiftCameraController controller;
	readonly LiftFloorSwitcher floorSwitcher;
	LiftLevelSequence sequence;

	public LiftCameraHandler(UnityEngine.Transform[] liftCameraPositions, UnityEngine.Transform aboveLiftCameraPosition, LiftCameraController controller,
		LiftAnimation animation, LiftAnimationTrigger trigger, LiftFloorSwitcher floorSwitcher)
	{
		this.liftCameraPositions = liftCameraPositions;
		this.aboveLiftCameraPosition = aboveLiftCameraPosition;
		this.controller = controller;
		this.floorSwitcher = floorSwitcher;
		trigger.CarLeftCollider += () =>
		{
			if (!isWorking && sequence != null)
			{
				ResetState();
			}
		};
	}

	public void TurnOnCamera(LiftLevelSequence sequence)
	{
		this.sequence = sequence;
		isWorking = true;
		controller.TurnOn(aboveLiftCameraPosition);
	}

	public void HandleAnimationEnded()
	{
		if (sequence != null)
		{
			if (floorSwitcher != null)
			{
				floorSwitcher.SwitchFloor(sequence.endFloor, true);
			}
			controller.TurnOn(liftCameraPositions[UnityEngine.Mathf.Clamp(sequence.endFloor, 0, liftCameraPositions.Length - 1)]);
		}
		isWorking = false;
	}

	public void ResetState()
	{
		sequence = null;
		controller.TurnOff();
	}
}

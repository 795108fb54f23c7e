/*
 * Turns a touch-dragged lever into a control value, feeds it into the vehicle input system, and
 * scales a red and a green bar to show either that value or the vehicle's speed. Awake creates one
 * AnalogInputHelper per channel: throttle and brakes for vertical, steer for horizontal, and
 * throttle for heli. Awake also subscribes to game and touch events. The first touch calls Init to
 * measure the lever's travel. Each Update then moves the lever under the tracked finger, maps its
 * position to targetValue, applies the dead zone and eases value toward the target, and SetInput
 * splits value across the helpers and bars. Game events enable, reset and disable the component.
 */
using UnityEngine;
using UnityEngine.UI;
using ParkingGame.Gameplay;

public class AnalogBarController : MonoBehaviour 
{
	/// <summary>
	/// Selects the axis and channel layout used by every switch in this class. It is read in Awake,
	/// so changing it later leaves the helpers built for the old type.
	/// </summary>
	public AnalogBarControllerType type;
	
	public Transform leverTrans;
	/// <summary>
	/// Marks the lever's far end in world space. Init mirrors its distance from the resting lever
	/// to get the near end, and its z is copied onto the lever when a vehicle loads.
	/// </summary>
	public Transform leverTrans_MAX;
	
	public Transform barRedParent;
	public Transform barGreenParent;

    /// <summary>
    /// When true, the bars show the vehicle's forward speed instead of the lever value. For a
    /// horizontal bar they show the steer input instead.
    /// </summary>
    public bool showRigidVelocityOnBars;

    [HideInInspector]
	public Rigidbody rigid;

	AnalogInputHelper[] inputHelpers;

    /// <summary>
    /// Lerp factor per second that UpdateLeverValue uses to ease value toward targetValue.
    /// </summary>
    public float sensitivity = 4f;
    /// <summary>
    /// Scales forward speed into bar length. At 0.15, a speed of 4 gives a bar of 0.6.
    /// </summary>
    public float velocityOnBarFactor = 0.15f;
    /// <summary>
    /// If targetValue is closer to defaultValue than this, the lever snaps to center and every
    /// helper receives zero.
    /// </summary>
    public float deadZone = 0.075f;

    bool touchDown; 
	bool initialized;
    bool rigidIsSet;

    Camera observerCamera;

    /// <summary>
    /// World-space lever position written by Update. After Init, only the active axis changes here
    /// while dragging.
    /// </summary>
    Vector3 leverTargetPos;
    Vector3 leverDefaultLocalPosition;

    float clampLeverValueMin;
	float clampLeverValueMax;
	float graduation;
	/// <summary>
	/// Finger tracked while touchDown is set; -1 means none.
	/// </summary>
	int currentTouchFingerId;

	/// <summary>
	/// Current eased output. For vertical and heli it runs 0..1 with 0.5 as neutral; for horizontal
	/// it runs -1..1 with 0 as neutral.
	/// </summary>
	public float value = 0f;
	float targetValue = 0f;
	float defaultValue;

	Vector3 barRedTargetScale;
	Vector3 barGreenTargetScale;

	bool steeringEnabled = true;
	bool ignoreDeadZone;

	bool keyPressed;

	Vector3 tempHandleVector;

	#region UNITY

	void Awake()
	{
		// These are removed in OnDestroy, whose null check covers a GameManager that is already
		// gone.
		GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
		GameManager.Instance.GameFinished += HandleGameFinished;
		GameManager.Instance.EndGameAnimationStarted += HandleAnimationStarted;

		// Each type gets its channels, its neutral value and a bar axis. The bars are scaled to
		// zero along that axis so they start empty.
		switch (type) 
		{
			case AnalogBarControllerType.vertical:

				inputHelpers = new AnalogInputHelper[2];

				for (int i = 0; i < inputHelpers.Length; i++) 
				{
					inputHelpers[i] = gameObject.AddComponent<AnalogInputHelper>();
				}

				inputHelpers[0].name = "Throttle";
				inputHelpers[1].name = "Brakes";

				barRedTargetScale = new Vector3(1, 0, 1);
				barGreenTargetScale = new Vector3(1, 0, 1);
				defaultValue = 0.5f;

				break;

			case AnalogBarControllerType.horizontal:

				inputHelpers = new AnalogInputHelper[1];

				for (int i = 0; i < inputHelpers.Length; i++) 
				{
					inputHelpers[i] = gameObject.AddComponent<AnalogInputHelper>();
				}

				inputHelpers[0].name = "Steer";

				barRedTargetScale = new Vector3(0, 1, 1);
				barGreenTargetScale = new Vector3(0, 1, 1);
				defaultValue = 0;

				break;

			case AnalogBarControllerType.heli:

				inputHelpers = new AnalogInputHelper[1];

				for (int i = 0; i < inputHelpers.Length; i++) 
				{
					inputHelpers[i] = gameObject.AddComponent<AnalogInputHelper>();
				}

				inputHelpers[0].name = "Throttle";

				barRedTargetScale = new Vector3(1, 0, 1);
				barGreenTargetScale = new Vector3(1, 0, 1);
				defaultValue = 0.5f;

				break;
		}

		// Requires an ObserverCollider on the same object. A cancelled touch is handled as a
		// release.
		ObserverCollider observerCollider = GetComponent<ObserverCollider>();

		observerCollider.TouchDown  += this.OnTouchDown;
		observerCollider.TouchUp    += this.OnTouchUp;
		observerCollider.TouchCancel += this.OnTouchUp;

        observerCamera = DragObserver.Instance.Cam;

		barRedParent.localScale 	= barRedTargetScale;
		barGreenParent.localScale 	= barGreenTargetScale;
	}

	void OnDestroy()
	{
		if(GameManager.Instance!=null)
		{
			GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
			GameManager.Instance.GameFinished -= HandleGameFinished;
			GameManager.Instance.EndGameAnimationStarted -= HandleAnimationStarted;
		}
	}

	void HandleAnimationStarted ()
	{
		// Update returns before UpdateLeverValue, so both the lever and the eased value stop
		// changing.
		steeringEnabled = false;
	}

	void OnEnable()
	{
        ResetSlider();
	}

    void HandleGameFinished()
    {
		// Disabling stops Update, so the lever and value stay frozen until the next vehicle load
		// enables the component again.
		currentTouchFingerId = -1;

        rigidIsSet = false;
		touchDown = false;
		this.enabled = false;
	}

	void HandleVehicleLoaded()
	{
        // leverDefaultLocalPosition is only captured in Init, so before the first touch there is
        // nothing to restore.
        if(initialized) leverTrans.localPosition = leverDefaultLocalPosition;

        ResetSlider();
        
        rigidIsSet = true;
        rigid = GameManager.Instance.Vehicle.GetComponent<Rigidbody>();
		this.enabled = true;

        // Keeps the lever on the z plane of leverTrans_MAX, because Update writes the whole
        // leverTargetPos vector to the lever.
        leverDefaultLocalPosition.z = leverTrans_MAX.localPosition.z;
        leverTargetPos.z = leverTrans_MAX.position.z;
    }

	/// <summary>
	/// Sets value and targetValue to neutral together, so UpdateLeverValue has nothing left to
	/// ease, and pushes the neutral value to the helpers and bars at once.
	/// </summary>
	void ResetSlider()
	{
		value 		= defaultValue;
		targetValue = value;

        steeringEnabled = true;
        SetInput();
    }

	/// <summary>
	/// Runs on the first touch, so the lever's position at that moment becomes the center of its
	/// travel. Example: lever at y 2 and MAX at y 5 gives max 5, min 2 - 3 = -1 and graduation 6.
	/// </summary>
	void Init()
	{
        initialized = true;

		leverDefaultLocalPosition = leverTrans.localPosition;
		leverTargetPos = leverTrans.position;

		switch (type) 
		{
			case AnalogBarControllerType.vertical:
				clampLeverValueMax = leverTrans_MAX.position.y;
				clampLeverValueMin = leverTargetPos.y - (clampLeverValueMax - leverTargetPos.y);

				break;

			case AnalogBarControllerType.horizontal:
				clampLeverValueMax = leverTrans_MAX.position.x;
				clampLeverValueMin = leverTargetPos.x - (clampLeverValueMax - leverTargetPos.x);

				break;

			case AnalogBarControllerType.heli:
				clampLeverValueMax = leverTrans_MAX.position.y;
				clampLeverValueMin = leverTargetPos.y - (clampLeverValueMax - leverTargetPos.y);

				break;
		}

		graduation = clampLeverValueMax - clampLeverValueMin;
	}

	/// <summary>
	/// Maps the clamped lever position onto the value range. With min -1 and graduation 6, a
	/// vertical lever at y 3.5 gives (3.5 + 1) / 6 = 0.75. A horizontal lever at its center gives
	/// 0.5 * 2 - 1 = 0.
	/// </summary>
	void SetTargetValue()
	{
		switch (type) 
		{
			case AnalogBarControllerType.vertical:

				targetValue = (leverTargetPos.y - clampLeverValueMin) / graduation;

				break;

			case AnalogBarControllerType.horizontal:

				targetValue = ((leverTargetPos.x - clampLeverValueMin) / graduation) * 2 - 1;

				break;

			case AnalogBarControllerType.heli:

				targetValue = (leverTargetPos.y - clampLeverValueMin) / graduation;

				break;
		}
	}

	void OnTouchDown(ObserverTouch touch) 
	{
        Debug.Log("TOUCH");
        // Init must run before any movement, because the clamp range and graduation are zero until
        // then.
        if (!initialized) Init();

		touchDown = true;
		currentTouchFingerId = touch.fingerId;
	}

	void OnTouchUp(ObserverTouch touch) 
	{
		// Releasing does not reset targetValue, so the lever and value stay where the finger left
		// them.
		touchDown = false;
	    currentTouchFingerId = -1;
    }

	void Update()
	{
		if(!steeringEnabled)return;

		// Only the tracked finger moves the lever. If that finger is no longer in Input.touches,
		// the last target position is reused.
		if (touchDown)
		{
            for(int i = 0; i < Input.touchCount; i++)
            {
                if (Input.touches[i].fingerId == currentTouchFingerId)
                {
                    switch (type)
                    {
                        case AnalogBarControllerType.vertical:
                            leverTargetPos.y = Mathf.Clamp(observerCamera.ScreenToWorldPoint(Input.touches[i].position).y, clampLeverValueMin, clampLeverValueMax);

                            break;

                        case AnalogBarControllerType.horizontal:
                            leverTargetPos.x = Mathf.Clamp(observerCamera.ScreenToWorldPoint(Input.touches[i].position).x, clampLeverValueMin, clampLeverValueMax);

                            break;

                        case AnalogBarControllerType.heli:
                            leverTargetPos.y = Mathf.Clamp(observerCamera.ScreenToWorldPoint(Input.touches[i].position).y, clampLeverValueMin, clampLeverValueMax);

                            break;
                    }

                    break;
                }
            }

            leverTrans.position = leverTargetPos;
            SetTargetValue();

            // Stored in a field because SetInput, called later from UpdateLeverValue, reads it to
            // send zero to every helper.
            isDeadZone = CheckDeadZone();

            // Example with deadZone 0.075: a vertical target of 0.55 is 0.05 from 0.5. The target
            // becomes exactly 0.5 and the lever jumps to the midpoint of its travel.
            if (isDeadZone)
            {
                switch (type)
                {
                    case AnalogBarControllerType.vertical:
                        targetValue = 0.5f;
                        leverTargetPos.y = Mathf.Lerp(clampLeverValueMin, clampLeverValueMax, 0.5f);

                        break;

                    case AnalogBarControllerType.horizontal:
                        targetValue = 0f;
                        leverTargetPos.x = Mathf.Lerp(clampLeverValueMin, clampLeverValueMax, 0.5f);

                        break;

                    case AnalogBarControllerType.heli:
                        targetValue = 0.5f;
                        leverTargetPos.y = Mathf.Lerp(clampLeverValueMin, clampLeverValueMax, 0.5f);

                        break;
                }

                leverTrans.position = leverTargetPos;
            }
        }

		// Runs even without a touch, so value keeps easing toward the last target and the speed
		// bars keep updating.
		UpdateLeverValue();
	}

	void UpdateLeverValue()
	{
		// Example with sensitivity 4 at 0.02 s per frame: t is 0.08, so value 0.5 heading toward 1
		// becomes 0.54. Once within 0.005 it snaps to the target, which ends the approach and
		// stops SetInput being called each frame.
		if (Mathf.Abs(value - targetValue) > 0.005f) 
		{
			value = Mathf.Lerp(value, targetValue, sensitivity * Time.deltaTime);
			SetInput();
		}
		else if (value != targetValue) 
		{
			value = targetValue;
			SetInput();
		}

        if (rigidIsSet && showRigidVelocityOnBars && rigid)
        {
            switch (type)
            {
                case AnalogBarControllerType.vertical:
                    UpdateRigidVelocityOnBars(Vector3.Dot(rigid.velocity, rigid.transform.forward) * velocityOnBarFactor);
                    break;

                case AnalogBarControllerType.heli:
                    UpdateRigidVelocityOnBars(Vector3.Dot(rigid.velocity, rigid.transform.forward) * velocityOnBarFactor);
                    break;

                // Horizontal bars show the global steer input rather than a velocity.
                default:
                    UpdateRigidVelocityOnBars(PlayerInput.Instance.Steer);
                    break;
            }
        }
	}

	bool isDeadZone;

	bool CheckDeadZone()
	{
		// Compares the target rather than the eased value, so the snap happens as soon as the
		// finger enters the zone.
		return initialized && Mathf.Abs(targetValue - defaultValue) < deadZone;
	}

	void SetInput()
	{
		switch(type)
		{
			case AnalogBarController.AnalogBarControllerType.vertical:

                // When no vehicle has supplied a rigidbody, one is taken from BoatController so
                // speed can still be shown on the bars.
                if (!rigidIsSet && showRigidVelocityOnBars && BoatController.Instance != null)
                {
                    rigidIsSet = true;
                    rigid = BoatController.Instance.GetComponent<Rigidbody>();
                }

				// Below 0.5 the lever is on the brake side. Value 0.25 gives brakes 1 - 0.5 = 0.5,
				// throttle 0 and a red bar of 0.5. The bars follow the value only when they are
				// not showing speed.
				if(value < 0.5f) 
				{
                    if (isDeadZone) inputHelpers[0].SetValue(0);
                    else inputHelpers[0].SetValue(0);

                    if (isDeadZone) inputHelpers[1].SetValue(0);
                    else inputHelpers[1].SetValue(1 - (value * 2));

                    if (!showRigidVelocityOnBars)
                    {
                        barRedTargetScale.y = 1 - (value * 2);
                        barGreenTargetScale.y = 0;

                        barRedParent.localScale = barRedTargetScale;
                        barGreenParent.localScale = barGreenTargetScale;
                    }
                }
				else
				{
                    // At or above 0.5, throttle gets the upper half rescaled to 0..1. Value 0.8
                    // gives throttle 0.6 and a green bar of 0.6.
                    if (isDeadZone) inputHelpers[0].SetValue(0);
                    else inputHelpers[0].SetValue((value - 0.5f) * 2);

                    if (isDeadZone) inputHelpers[1].SetValue(0);
                    else inputHelpers[1].SetValue(0);

                    if (!showRigidVelocityOnBars)
                    {
                        barRedTargetScale.y = 0;
                        barGreenTargetScale.y = (value - 0.5f) * 2;

                        barRedParent.localScale = barRedTargetScale;
                        barGreenParent.localScale = barGreenTargetScale;
                    }
                }
				
				break;

			case AnalogBarController.AnalogBarControllerType.horizontal:

                // Steer receives value directly in -1..1. Red fills for negative values and green
                // for positive ones, and these bars are set regardless of showRigidVelocityOnBars.
                if (isDeadZone) inputHelpers[0].SetValue(0);
                else inputHelpers[0].SetValue(value);

				if(value < 0) 
				{
					barGreenTargetScale.x = 0;
					barRedTargetScale.x = -value;
				}
				else
				{
					barGreenTargetScale.x = value;
					barRedTargetScale.x = 0;
				}

				barRedParent.localScale = barRedTargetScale;
				barGreenParent.localScale = barGreenTargetScale;

				break;

			case AnalogBarController.AnalogBarControllerType.heli:

                if (!rigidIsSet && showRigidVelocityOnBars && BoatController.Instance != null)
                {
                    rigidIsSet = true;
                    rigid = BoatController.Instance.GetComponent<Rigidbody>();
                }

				// Heli has only a throttle channel, so the lower half of the travel sends zero and
				// only fills the red bar.
				if(value < 0.5f) 
				{
                    if (isDeadZone) inputHelpers[0].SetValue(0);
                    else inputHelpers[0].SetValue(0);

                    if(!showRigidVelocityOnBars)
					{
						barRedTargetScale.y = 1 - (value * 2);
						barGreenTargetScale.y = 0;
						
						barRedParent.localScale = barRedTargetScale;
						barGreenParent.localScale = barGreenTargetScale;
					}
				}
				else
				{
                    if (isDeadZone) inputHelpers[0].SetValue(0);
                    else inputHelpers[0].SetValue((value - 0.5f) * 2);

					if(!showRigidVelocityOnBars)
					{
						barRedTargetScale.y = 0;
						barGreenTargetScale.y = (value - 0.5f) * 2;

						barRedParent.localScale = barRedTargetScale;
						barGreenParent.localScale = barGreenTargetScale;
					}
				}
					
				break;
		}
	}

	/// <summary>
	/// Input is clamped to -1..1. A negative value fills the red bar and a positive one fills the
	/// green bar, along x for a horizontal bar and along y otherwise.
	/// </summary>
	void UpdateRigidVelocityOnBars(float value)
	{
	    value = Mathf.Clamp(value, -1, 1);
	    // The Vector3 indexer uses 0 for x and 1 for y, matching the bar axis chosen in Awake.
	    int axis = type == AnalogBarControllerType.horizontal ? 0 : 1;

	    if (value < 0f)
	    {
            barRedTargetScale[axis] = -value;
            barGreenTargetScale[axis] = 0;
        }
        else
	    {
            barRedTargetScale[axis] = 0;
            barGreenTargetScale[axis] = value;
        }

        barRedParent.localScale   = barRedTargetScale;
        barGreenParent.localScale = barGreenTargetScale;
    }

	#endregion

	/// <summary>
	/// heli differs from vertical only in having a single throttle channel.
	/// </summary>
	public enum AnalogBarControllerType
	{
		vertical,
		horizontal,
		heli
	}
}

/// <summary>
/// Exposes a setter for the Value inherited from InputControll, so the bar controller can drive one
/// named input channel.
/// </summary>
public class AnalogInputHelper : InputControll
{
	public void SetValue(float value)
	{
		Value = value;
	}
}

/*
 * Turns a touch drag on the wheel into a steering angle clamped to ±maximumAngle, and publishes it
 * as Value, a ratio from -1 to 1 with the sign flipped. Start hooks the collider's touch events
 * and the game-manager events. Touch down records where the finger starts, Moving adds each change
 * in finger angle to currentAngle, and release or cancel starts a timed return to zero. Update
 * eases the sprite toward the target angle, or runs that return. A vehicle load sets the return
 * duration.
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class SteeringWheelGUI : InputControll
{
    public Camera cam;
    public float maximumAngle = 540; //左或右两端可旋转的角度最大值

    private exSprite model;

    private ObserverCollider collider;

    private float rotationSpeed = 5;
    private float currentAngle; //当前角度
    private float tempAngle;
    private float minTouchSqrDistance = 30;
    private bool rotateBack;
    private float returnStart;
    private float returnPercentage;
    private float progress;
    private float currentReturnTime;
    private float returnTime = 1f;

    private void Start()
    {
        if (cam == null)
        {
            cam = DragObserver.Instance.Cam;
        }
        model = GetComponentInChildren<exSprite>();
        collider = GetComponent<ObserverCollider>();
        collider.TouchDown += HandleColliderTouchDown;
        collider.TouchUp += HandleColliderEndMove;
        collider.Moving += HandleColliderMoving;
        collider.TouchCancel += HandleColliderEndMove;

        GameManager.Instance.GameFinished += HandleGameFinished;
        GameManager.Instance.VehicleLoaded += HandleCarLoaded;
    }

    private void Update()
    {
        if (!rotateBack)
        {
            // The sprite only eases toward currentAngle, so it lags a drag for a few frames, but
            // Value below follows the target at once.
            model.transform.localRotation = Quaternion.Lerp(model.transform.localRotation,
                                                            Quaternion.Euler(0, 0, currentAngle),
                                                            Time.deltaTime * rotationSpeed);
            // With a maximumAngle of 540, a target of 270 gives a Value of -0.5.
            Value = -currentAngle / maximumAngle;
        }
        else
        {
            progress = Time.time - returnStart;
            // The return time is scaled by how far the wheel was turned: at full lock it takes all
            // of returnTime, and at 135 of 540 it takes a quarter.
            currentReturnTime = returnTime * returnPercentage;
            if (progress < currentReturnTime)
            {
                // Interpolates from the angle held at release, not from the current angle, so the
                // return is linear in time.
                currentAngle = Mathf.Lerp(tempAngle, 0, progress / currentReturnTime);
                model.transform.localEulerAngles = new Vector3(0, 0, currentAngle);
                Value = -currentAngle / maximumAngle;
            }
            else
            {
                // Snaps exactly to zero and hands control back to the normal easing branch.
                tempAngle = 0;
                currentAngle = 0;
                model.transform.localEulerAngles = new Vector3(0, 0, tempAngle);
                rotateBack = false;
                Value = 0;
            }
        }
    }

    private void HandleCarLoaded()
    {
        var cc = GameManager.Instance.Vehicle.GetComponent<CarController>();
        if (cc != null)
        {
            returnTime = cc.steerReleaseTime;
        }

        // A release time of zero falls back to 0.2 seconds, so the return still takes some time.
        if (returnTime == 0)
        {
            returnTime = 0.2f;
        }
    }

    private void HandleGameFinished()
    {
        // Only clears the target; a return already running still finishes on its own timer.
        currentAngle = 0;
        tempAngle = 0;
    }

    private void HandleColliderTouchDown(ObserverTouch touch)
    {
        // Vector2.Angle gives an unsigned 0 to 180 angle from up; it is stored as the baseline for
        // the first Moving delta.
        tempAngle = Vector2.Angle(Vector2.up, touch.worldPosition - (Vector2) model.transform.position);
        rotateBack = false;
    }

    private void HandleColliderEndMove(ObserverTouch touch)
    {
        rotateBack = true;
        returnStart = Time.time + Time.deltaTime;
        returnPercentage = Mathf.Abs(currentAngle / maximumAngle);
        tempAngle = currentAngle;
    }

    private void HandleColliderMoving(ObserverTouch touch)
    {
        var position = touch.worldPosition;
        var selfPosition = (Vector2) model.transform.position;
        var touchAngle = Vector2.Angle(Vector2.up, position - selfPosition);
        // Touches within a squared distance of 30 of the centre do not turn the wheel, since the
        // angle swings wildly there.
        if ((position - selfPosition).sqrMagnitude > minTouchSqrDistance)
        {
            // The angle is unsigned, so the side of the centre sets the sign: on the right, going
            // from 30 to 40 lowers currentAngle by 10, which is clockwise.
            if (position.x > selfPosition.x)
                currentAngle -= touchAngle - tempAngle;
            else
                currentAngle += touchAngle - tempAngle;
        }

        if (currentAngle > maximumAngle)
            currentAngle = maximumAngle;
        else if (currentAngle < -maximumAngle)
            currentAngle = -maximumAngle;

        // The baseline is updated even when a touch was too close to the centre, so the next delta
        // starts from this sample.
        tempAngle = touchAngle;
    }
}

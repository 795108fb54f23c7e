/*
 * Tracks a driven vehicle's motion, its overlap with parking and checkpoint trigger zones, and its
 * collisions, and republishes these as events. FixedUpdate samples speed and signed forward speed
 * from the Rigidbody. The trigger callbacks count overlaps for each kind of zone, raise the enter
 * and exit events only at the first and last overlap, and keep CorrectApproachAngle current
 * through a once-a-second coroutine while the vehicle is inside. Collisions are forwarded as
 * VehicleCollision except those with objects on two named layers, and StopEngine and StartEngine
 * freeze or release the vehicle together with the GameManager's trailers.
 */
using System;
using System.Collections;
using ParkingGame.Gameplay;
using UnityEngine;

public class Vehicle : MonoBehaviour
{
    #region Events

    /// <summary>
    /// Each On... method raises its event only when a handler is subscribed; the trigger callbacks
    /// call them once per zone entry or exit.
    /// </summary>
    public event Action<Transform> CheckpointTriggerEntered;
    public void OnCheckpointTriggerEntered(Transform trigger)
    {
        if (CheckpointTriggerEntered != null)
        {
            CheckpointTriggerEntered(trigger);
        }
    }

    public event Action<Transform> CheckpointTriggerExited;
    public void OnCheckpointTriggerExited(Transform trigger)
    {
        if (CheckpointTriggerExited != null)
        {
            CheckpointTriggerExited(trigger);
        }
    }

    public event Action<Transform> EndGameTriggerEntered;
    public void OnEndGameTriggerEntered(Transform trigger)
    {
        if (EndGameTriggerEntered != null)
        {
            EndGameTriggerEntered(trigger);
        }
    }

    public event Action<Transform> EndGameTriggerExited;
    public void OnEndGameTriggerExited(Transform trigger)
    {
        if (EndGameTriggerExited != null)
        {
            EndGameTriggerExited(trigger);
        }
    }

    public event Action<Collision> VehicleCollision;

    public virtual void OnVehicleCollision(Collision collision)
    {
        if (VehicleCollision != null)
        {
            VehicleCollision(collision);
        }
    }
    #endregion Events

    #region Fields
    
    private CarProximitySensor[] sensors;
    /// <summary>
    /// Overlap counts for each kind of zone. OnTriggerEnter fires once per collider pair, so
    /// without these counts several colliders touching one zone, or overlapping zones, would raise
    /// the events repeatedly.
    /// </summary>
    private int collidersInEndZone;
    private int collidersInCheckpoint;
    private int ignoreCollisionLayer;
    private int vehicleLayer;
    private bool manualReverse;
    private float steeringSensitivity;
    private Rigidbody rigidbodyThis;
    /// <summary>
    /// The zone whose forward axis the approach angle is measured against. Parking zones and
    /// checkpoints share it, so whichever kind was most recently entered from zero overlaps owns
    /// it.
    /// </summary>
    private Transform carParkingZoneTransform;
    
    private readonly string placementTag = "TruckPlacement"; 
    protected bool canDrive = true;
    
    #endregion Fields

    #region Properties

    public virtual bool CanDrive
    {
        get { return canDrive; }
        set { canDrive = value; }
    }

    public virtual bool ManualReverse
    {
        get { return manualReverse; }
        set { manualReverse = value; }
    }

    /// <summary>
    /// Looked up once, on the first read, and includes sensors on inactive children.
    /// </summary>
    public CarProximitySensor[] Sensors
    {
        get
        {
            if(sensors == null)
            {
                sensors = GetComponentsInChildren<CarProximitySensor>(true);
            }
            return sensors; 
        }
    }

    public virtual float SteeringSensitivity
    {
        get { return steeringSensitivity; }
        set { steeringSensitivity = value; }
    }

    /// <summary>
    /// Dot product of the forward direction and the velocity: positive when moving forward and
    /// negative when reversing. For example, 5 m/s straight backwards gives -5.
    /// </summary>
    public float DrivingDirection { get; private set; }
    
    public bool CorrectApproachAngle { get; private set; }

    public float Velocity { get; set; }

    public Rigidbody Rigidbody
    {
        get
        {
            if (rigidbodyThis == null)
            {
                rigidbodyThis = GetComponent<Rigidbody>();
            }

            return rigidbodyThis;
        }
    }

    #endregion Properties

    #region Monobehaviours

    private void Awake()
    {
        // NameToLayer returns -1 for an undefined layer name, and no object is on layer -1, so
        // that part of the collision layer check then always passes.
        ignoreCollisionLayer = LayerMask.NameToLayer("IgnoreVehicleCollisions");
        vehicleLayer = LayerMask.NameToLayer("Vehicle");
    }

    private void Start()
    {
    }
    
    private void FixedUpdate()
    {
        Velocity = Rigidbody.velocity.magnitude;
        DrivingDirection = Vector3.Dot(transform.forward, Rigidbody.velocity);
    }
    
    /// <summary>
    /// A coroutine started by name can only be stopped by name, so the string forms are used both
    /// to restart the check here and to stop it on exit.
    /// </summary>
    private void CheckIfInParkingZone()
    {
        StopCoroutine("CheckAgain");
        StartCoroutine("CheckAgain");
    }

    private void CheckIfInCheckpoint()
    {
        StopCoroutine("CheckpointAgain");
        StartCoroutine("CheckpointAgain");
    }
    
    /// <summary>
    /// Waits one second, then, every second while the vehicle is still inside, re-checks whether it
    /// faces within 100 degrees of the zone's forward axis; 90 degrees off still counts, but 120
    /// does not.
    /// </summary>
    private IEnumerator CheckpointAgain()
    {
        yield return new WaitForSeconds(1);

        while(collidersInCheckpoint > 0)
        {
            yield return new WaitForSeconds(1);
            CorrectApproachAngle = Vector3.Angle(transform.forward, carParkingZoneTransform.forward) < 100f;
        }
    }
    
    private IEnumerator CheckAgain()
    {
        yield return new WaitForSeconds(1);

        while(collidersInEndZone > 0)
        {
            yield return new WaitForSeconds(1);
            CorrectApproachAngle = Vector3.Angle(transform.forward, carParkingZoneTransform.forward) < 100f;
        }
    }

    /// <summary>
    /// Only the first overlap of a zone kind records the zone, starts the recurring angle check,
    /// sets the angle flag at once and raises the entered event.
    /// </summary>
    public void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == placementTag)
        {           
            collidersInEndZone++;
            if (collidersInEndZone == 1)
            {
                carParkingZoneTransform = collider.transform;
                CheckIfInParkingZone();
                CorrectApproachAngle = Vector3.Angle(transform.forward, collider.transform.forward) < 100f;
                OnEndGameTriggerEntered(collider.transform);
            }
        }
        else if (collider.tag == "Checkpoint")
        {            
            collidersInCheckpoint++;
            if (collidersInCheckpoint == 1)
            {
                carParkingZoneTransform = collider.transform;
                CheckIfInCheckpoint();
                CorrectApproachAngle = Vector3.Angle(transform.forward, collider.transform.forward) < 100f;
                OnCheckpointTriggerEntered(collider.transform);
            }
        }
    }

    /// <summary>
    /// Only when the last overlap leaves is the angle flag cleared, the recurring check stopped and
    /// the exited event raised.
    /// </summary>
    public void OnTriggerExit(Collider collider)
    {
        if (collider.tag == placementTag)
        {          
            collidersInEndZone--;
            if (collidersInEndZone == 0)
            {
                CorrectApproachAngle = false;
                StopCoroutine("CheckAgain");
                OnEndGameTriggerExited(collider.transform);
            }
        }
        else if (collider.tag == "Checkpoint")
        {           
            collidersInCheckpoint--;
            if (collidersInCheckpoint == 0)
            {
                CorrectApproachAngle = false;
                StopCoroutine("CheckpointAgain");
                OnCheckpointTriggerExited(collider.transform);
            }
        }
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        HandleObstacleCollision(collision);
    }
    
    #endregion Monobehaviours

    #region Methods

    /// <summary>
    /// Kinematic bodies are taken out of physics simulation, so the vehicle and any trailers stay
    /// in place until StartEngine releases them.
    /// </summary>
    public virtual void StopEngine()
    {
        Rigidbody.isKinematic = true;
        if(GameManager.Instance.Trailers != null)
        {
            for(int i = 0; i < GameManager.Instance.Trailers.Length; i++)
            {
                GameManager.Instance.Trailers[i].Rigidbody.isKinematic = true;
            }
        }
    }

    public virtual void StartEngine()
    {
        Rigidbody.isKinematic = false;              
        if(GameManager.Instance.Trailers != null)
        {
            for(int i = 0; i < GameManager.Instance.Trailers.Length; i++)
            {
                GameManager.Instance.Trailers[i].Rigidbody.isKinematic = false;
            }
        }
    }    

    private void HandleObstacleCollision(Collision collision)
    {
        if (collision.gameObject.layer != ignoreCollisionLayer && collision.gameObject.layer != vehicleLayer)
        {
            OnVehicleCollision(collision);
        }
    }
    
    #endregion Methods
}

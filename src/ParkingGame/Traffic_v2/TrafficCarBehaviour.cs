/*
 * Drives one AI traffic car along route points taken from a RouteWrapperBase on the same object,
 * using WheelColliders for torque and steering. Init must run first: it places the car, seeds
 * Route and sets Initialized, which Update and FixedUpdate check. Update projects the car onto the
 * first route segment and walks ahead to a speed-dependent look-ahead point and a shorter steering
 * point, extending Route from the wrapper as it goes. Every third frame it also sphere-casts for
 * obstacles. FixedUpdate turns those results, the braking state and the group speed limit into a
 * target velocity, wheel torques and a smoothed front steering angle.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using ParkingGame.TrafficCommon;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// Makes scene-view clicks on child meshes select this root object.
    /// </summary>
    [SelectionBase]
    public class TrafficCarBehaviour : TrafficClientBase
    {
        /// <summary>
        /// Lower and upper bound for MaxVelocity, which Awake draws once per car.
        /// </summary>
        public Vector2 maxVelocityRange = new Vector2(10f, 15f);
        /// <summary>
        /// Maps the remaining stop distance to a speed; the wheel brakes engage only when the car
        /// is at or above that speed and above TargetVelocity.
        /// </summary>
        public AnimationCurve brakingCurve;
        /// <summary>
        /// Layers that count as a crash in OnCollisionEnter and that the obstacle sphere cast can
        /// hit.
        /// </summary>
        public LayerMask crashLayer;
        public float motorTorque = 600f;
        public float brakeTorque = 4000f;
        /// <summary>
        /// Indices 0 and 1 are the steered front wheels, which drive whenever the car is below
        /// target speed. Indices 2 and 3 are the rear wheels, which drive only on steep climbs. All
        /// four are indexed directly, so at least four entries are needed.
        /// </summary>
        public List<WheelCollider> wheelColliders;
        /// <summary>
        /// Scale applied to the car-to-path offset when pulling LookAheadPosition back toward the
        /// route line.
        /// </summary>
        public float pathCorrection = 1f;
        /// <summary>
        /// Distance under which the player's vehicle as an obstacle can trigger the horn or blink;
        /// this is separate from the local stopDistance in CalculateVelocity.
        /// </summary>
        public float stopDistance = 2.5f;
        /// <summary>
        /// Look-ahead length reached at MaxVelocity.
        /// </summary>
        public float maxLookPathDistance = 15f;
        public float maxSteeringPathDistance = 6f;
        public float timeBetweenHorn = 5f;
        /// <summary>
        /// Added to the rigidbody's center of mass in Awake.
        /// </summary>
        public Vector3 centerOfMassOffset = new Vector3(0f, 0f, 1f);
        /// <summary>
        /// When backOnRoad is set, a crashed car resumes driving this many seconds of game time
        /// after its last crash.
        /// </summary>
        public float timeAfterBack = 5f;
        public bool backOnRoad;
        public TrafficVehicleType vehicleType;

        /// <summary>
        /// Working window of route points: Route[0] is the point the car last passed and Route[1]
        /// the one it is heading to. Later entries are appended from RouteWrapper as the look-ahead
        /// walk needs them.
        /// </summary>
        public List<TrafficPointData> Route;

        /// <summary>
        /// When set, the car stays idle after Init until Triggered becomes true.
        /// </summary>
        public bool TriggeredStart { get; set; }

        public bool Triggered { get; set; }

        public bool Crashed { get; set; }

        public bool Initialized { get; set; }

        /// <summary>
        /// Raised when the car decides to flash at the player; this class only ever sets it to
        /// true.
        /// </summary>
        public bool CarBlink { get; set; }

        /// <summary>
        /// Position in _decisionsOnCrossRoad of the next recorded crossroad choice to replay; equal
        /// to the list count when a new choice must be made.
        /// </summary>
        public int LastDecisionIndex { get; set; }
        public RouteWrapperBase RouteWrapper { get; private set; }

        public float MaxVelocity { get; set; }
        public float TargetVelocity { get; set; }
        public float CurrentVelocity { get; set; }
        public float CurrentSteeringAngle { get; private set; }
        /// <summary>
        /// Distance the route is walked to place LookAheadPosition, recomputed on every
        /// CalculateAheadPoint.
        /// </summary>
        public float LookAheadDistance { get; private set; }
        public Vector3 LookAheadPosition { get; private set; }
        public TrafficCarBody CarBody { get; private set; }
        public Rigidbody CarRigidbody { get; private set; }
        public AudioSource HornAudioSource { get; private set; }
        /// <summary>
        /// ObstaclePosition, ObstacleRigidbody and ObstacleDetected describe the nearest hit of the
        /// last sphere cast; ObstacleRigidbody is null for hits on colliders without a rigidbody.
        /// </summary>
        public Vector3 ObstaclePosition { get; set; }
        public Rigidbody ObstacleRigidbody { get; set; }
        public bool ObstacleDetected { get; set; }
        /// <summary>
        /// Set while the car must stop for a sign; Update clears it, and Braking, after the car has
        /// stood still for _signStopTime.
        /// </summary>
        public bool Sign { get; set; }
        public bool CheckForSign { get; set; }
        public float SignTime { get; set; }

        /// <summary>
        /// Rigidbody velocity in car space; its z is forward speed and is negative when rolling
        /// backward.
        /// </summary>
        public Vector3 _currentLocalVelocity;
        /// <summary>
        /// Crossroad choices in the order they were made, so the same turns can be replayed by
        /// index.
        /// </summary>
        private List<int> _decisionsOnCrossRoad = new List<int>();
        private float _targetSteeringAngle;
        /// <summary>
        /// Point up to maxSteeringPathDistance ahead on the route, used both to aim the wheels and
        /// as the obstacle cast direction.
        /// </summary>
        private Vector3 _steeringPathPosition;
        private float _currentLookAheadDistance;
        /// <summary>
        /// _pathPosition is the closest found point on the first segment and _pathPositionDelta its
        /// parameter there, from 0 at Route[0] toward 1 at Route[1].
        /// </summary>
        private Vector3 _pathPosition;
        private float _sqrDistanceFromPath;
        public float _pathPositionDelta;
        private float _lastHornTime;
        private GameObject _minimapMarker;
        private int _framesCount;
        private float _lastCrashedTime;
        /// <summary>
        /// Parameter step for sampling Bezier segments, so a whole curve is measured as ten chords.
        /// </summary>
        private float _calculationStep = 0.1f;
        private int _framesPerRaycast = 3;
        /// <summary>
        /// 0 or 1: selects which of two origins the next obstacle cast uses.
        /// </summary>
        private int _castType;
        /// <summary>
        /// Seconds the car must sit stopped at a dead end before it may report the road end; Init
        /// sets it to 1.
        /// </summary>
        private float _timeToNoticeEnd;
        /// <summary>
        /// Last route point at the moment braking began; CalculateVelocity uses it as a stop
        /// target.
        /// </summary>
        private Vector3 _roadEndPos;
        private float _signStopTime = 0.5f;
        private RaycastHit[] _results = new RaycastHit[10];

        public TrafficCarBehaviour WaitingFor { get; set; }
        public bool wheelBraking;

        /// <summary>
        /// Gap below which the car will not move off behind an obstacle; it is set to 6 for the
        /// player's vehicle and 3 otherwise.
        /// </summary>
        private float _startMoveDistance = 3f;

        /// <summary>
        /// SmoothDamp velocity state for the steering angle.
        /// </summary>
        private float _smoothAngle;

        private Vector3 _flatSteringPathPoint;

        protected override void Awake()
        {
            base.Awake();
            Route = new List<TrafficPointData>();

            CarBody = GetComponentInChildren<TrafficCarBody>();
            CarRigidbody = GetComponent<Rigidbody>();

            // Awake runs once per component, so the offset is added only once even when the car is
            // reused through Init.
            CarRigidbody.centerOfMass += centerOfMassOffset;

            HornAudioSource = GetComponent<AudioSource>();

            if (HornAudioSource != null)
            {
                HornAudioSource.clip = TrafficManager.Instance.GetRandomCarHornAudio();
            }

            _framesCount = Random.Range(0, _framesPerRaycast); // to desync raycastes
            // Each car gets its own top speed within maxVelocityRange.
            MaxVelocity = Random.Range(maxVelocityRange.x, maxVelocityRange.y);

            // Puts the last horn one cooldown in the past so the first horn is not delayed.
            _lastHornTime = -1f * timeBetweenHorn;

            if (TrafficGPS.Instance != null && TrafficGPS.Instance.Minimap != null)
            {
                _minimapMarker = TrafficGPS.Instance.Minimap.RegisterTrafficCar(CarTransform);
            }
        }

        private void Update()
        {
            // Idle until Init has run and, for triggered cars, until the trigger fires. It also
            // pauses during rewind and before the game starts, except during the end-game
            // animation.
            if (!Initialized || (TriggeredStart && !Triggered) ||
                GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding ||
                (!GameManager.Instance.IsGameStarted && GameManager.Instance.GameState != GameState.EndGameAnimation))
            {
                return;
            }

            // Without backOnRoad, a crashed car stays crashed until something resets it, such as
            // Init or DisableCar.
            if (Crashed && backOnRoad && _lastCrashedTime + timeAfterBack <= GameManager.Instance.ElapsedTime)
            {
                Crashed = false;
                // Back to the normal driving drag; 0.5 is used while crashed.
                CarRigidbody.drag = 0.1f;
            }

            CarPosition = CarTransform.position;

            // Sign stop: once the car has stood almost still for _signStopTime (0.5 s), the stop
            // ends and Braking is released so the route can extend past the stop again.
            if (Sign && CurrentVelocity < 0.005f)
            {
                SignTime += Time.deltaTime;
                if (SignTime >= _signStopTime)
                {
                    Sign = false;
                    Braking = false;
                }
            }

            // Order matters: the cast aims at the previous frame's steering point.
            // CalculateAheadPoint then updates the path position and Route, which GetSteeringPoint
            // walks.
            if (!Crashed)
            {
                DetectObstacles();
                CalculateAheadPoint();
                GetSteeringPoint();
            }
        }

        private void FixedUpdate()
        {
            if (!Initialized || (TriggeredStart && !Triggered) ||
                GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding ||
                (!GameManager.Instance.IsGameStarted && GameManager.Instance.GameState != GameState.EndGameAnimation))
            {
                // While idle, all four wheels hold full brake torque so a parked or paused car
                // does not roll.
                wheelColliders[0].brakeTorque = wheelColliders[1].brakeTorque = wheelColliders[2].brakeTorque =
                    wheelColliders[3].brakeTorque = brakeTorque;
                return;
            }

            CarPosition = CarRigidbody.position;
            CurrentVelocity = CarRigidbody.velocity.magnitude;
            // The car-space velocity feeds the rollback check in CalculateVelocity.
            _currentLocalVelocity = CarTransform.InverseTransformDirection(CarRigidbody.velocity);

            // Speed and torques are set first. Steering is skipped while crashed, so the wheels
            // keep their last angle.
            CalculateVelocity();

            if (!Crashed)
            {
                CalculateTargetSteeringAngle();
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Tests the collider's layer bit in crashLayer; for example, layer 8 checks bit 1 <<
            // 8. Repeated hits refresh _lastCrashedTime and push recovery back.
            if ((crashLayer & (1 << collision.collider.gameObject.layer)) != 0)
            {
                Crashed = true;
                CarRigidbody.drag = 0.5f;
                _lastCrashedTime = GameManager.Instance.ElapsedTime;
            }
        }

        private void DetectObstacles()
        {
            // Casts only on every _framesPerRaycast-th call; the random start from Awake spreads
            // cars over different frames.
            _framesCount++;
            if (_framesCount % _framesPerRaycast != 0 || Crashed || !Initialized)
            {
                return;
            }

            bool obstacleDetected = false;

            // Origin is the car center raised one up-unit, moved 1.5 units forward when _castType
            // is 0; the origin only switches after a cast that found nothing.
            Vector3 origin = CarPosition + CarTransform.up;
            if (_castType == 0)
            {
                origin += CarTransform.forward * 1.5f;
            }

            Vector3 direction = (_steeringPathPosition + CarTransform.up - origin).normalized;

            // Narrow when the steering point is straight ahead, wider when it is to the side,
            // capped at 3: dot 1 gives 1.5, dot 0.9 gives 2.35, and dot 0.8 or less gives 3.
            float sphereRadius = Mathf.Min(3f, Mathf.Lerp(10f, 1.5f, Vector3.Dot(CarTransform.forward, direction)));

            float maxDistance = LookAheadDistance + 2f;

            // Up to ten hits go into the reused _results buffer, and trigger colliders are
            // included.
            int size = Physics.SphereCastNonAlloc(origin, sphereRadius, direction, _results, maxDistance, crashLayer,
                QueryTriggerInteraction.Collide);

            // Keeps the nearest hit that is not this car's own rigidbody. A hit on a collider
            // without a rigidbody still counts and leaves ObstacleRigidbody null.
            float closest = 100f;

            for (int i = 0; i < size; i++)
            {
                Rigidbody otherRigidbody = _results[i].rigidbody;
                if (otherRigidbody != CarRigidbody && _results[i].distance < closest)
                {
                    ObstacleRigidbody = otherRigidbody;
                    ObstaclePosition = _results[i].point;
                    closest = _results[i].distance;
                    ObstacleDetected = true;
                    obstacleDetected = true;
                }
            }

            // ObstaclePosition keeps its last value when nothing is hit; CalculateVelocity reads
            // ObstacleDetected instead.
            if (!obstacleDetected)
            {
                ObstacleRigidbody = null;
                ObstacleDetected = false;
                _castType++;
                if (_castType > 1)
                {
                    _castType = 0;
                }
            }
        }

        public void Init(bool triggered)
        {
            // Without a RouteWrapperBase, the car stays uninitialized and never drives.
            RouteWrapper = GetComponent<RouteWrapperBase>();
            if (RouteWrapper == null)
            {
                return;
            }

            RouteWrapper.lastCrossing = null;
            TriggeredStart = triggered;
            Triggered = false;

            Braking = false;
            CurrentSteeringAngle = 0f;
            TargetVelocity = 0f;

            _decisionsOnCrossRoad.Clear();

            for (int i = _decisionsOnCrossRoad.Count - 1; i >= LastDecisionIndex; i--)
            {
                _decisionsOnCrossRoad.RemoveAt(i);
            }

            _timeToNoticeEnd = 1f;

            WaitingOnCrossroad = false;
            OnCrossroad = false;
            Crashed = false;

            CarTurnDirection = Direction.None;

            _pathPositionDelta = 0f;

            if (TriggeredStart)
            {
                RouteWrapper.SetTriggeredStartEvent();
            }

            // Starts at the wrapper's first group, and the car is snapped to that point's cached
            // position and rotation.
            RouteWrapper.currentGroupOnPath = 0;
            CarTransform.position = CarPosition = RouteWrapper.GetCurrentPoint().cachedGlobalPosition;
            CarTransform.eulerAngles = RouteWrapper.GetCurrentPoint().cachedGlobalRotation;

            CarRigidbody.drag = 0.1f;
            CarRigidbody.Sleep();

            ObstacleDetected = false;
            Sign = false;
            SignTime = 0f;
            CheckForSign = true;

            // Route restarts from just the current point. CalculateAheadPoint then appends points
            // up to the look-ahead distance before Initialized lets Update and FixedUpdate run.
            Route.Clear();
            Route.Add(RouteWrapper.GetCurrentPoint());
            CalculateAheadPoint();
            Initialized = true;

            if (_minimapMarker != null)
            {
                _minimapMarker.SetActive(true);
            }
        }

        /// <summary>
        /// Stops all per-frame work through Initialized and releases the wrapper; Init must run
        /// again before the car is reused.
        /// </summary>
        public void DisableCar()
        {
            Initialized = false;
            Crashed = false;
            RouteWrapper.OnDisableVehicle();
            WaitingOnCrossroad = false;
            OnCrossroad = false;

            if (_minimapMarker != null)
            {
                _minimapMarker.SetActive(false);
            }
        }

        /// <summary>
        /// Resyncs the cached position after a rewind has moved the transform, rebuilds the
        /// look-ahead if the car is active, and restores the drag that matches the crash state.
        /// </summary>
        public void InitAfterTimeRewind()
        {
            CarPosition = CarTransform.position;
            // Reset so the curve search in CalculatePositionOnPath, which never goes below the
            // previous delta, can find a point behind the old one.
            _pathPositionDelta = 0f;

            if (Initialized)
            {
                CalculateAheadPoint();
            }

            CarRigidbody.drag = !Crashed ? 0.1f : 0.5f;
        }

        private void CalculatePositionOnPath()
        {
            // Route[0] itself is the first candidate for the nearest point.
            _pathPosition = Route[0].cachedGlobalPosition; // start point
            _sqrDistanceFromPath = Vector3.SqrMagnitude(CarPosition - _pathPosition);

            // Curve sampling starts from the previous parameter, so along a curve the found point
            // only moves forward until _pathPositionDelta is reset.
            var minimalPositionOnPath = _pathPositionDelta;
            int index = 0;

            if (Route.Count > index + 1)
            {
                if (Route[index + 1].transitionType == TransitionType.Linear)
                {
                    // Linear: drops the car onto the line through the two points. The foot of the
                    // perpendicular is not clamped to the segment.
                    Vector3 pathDirection = (Route[index + 1].cachedGlobalPosition - Route[index].cachedGlobalPosition).normalized;
                    Vector3 vectorToCarPosition = Route[index].cachedGlobalPosition - CarPosition;
                    Vector3 orthogonalVectorToPath = vectorToCarPosition - Vector3.Dot(vectorToCarPosition, pathDirection) * pathDirection;

                    float sqrMagnitude = Vector3.SqrMagnitude(orthogonalVectorToPath);
                    if (sqrMagnitude < _sqrDistanceFromPath)
                    {
                        _sqrDistanceFromPath = sqrMagnitude;
                        _pathPosition = CarPosition + orthogonalVectorToPath;

                        // Parameter taken from the squared distance of the foot from Route[0] over
                        // the segment's squared length.
                        _pathPositionDelta = index + (_pathPosition - Route[index].cachedGlobalPosition).sqrMagnitude /
                                             (Route[index + 1].cachedGlobalPosition - Route[index].cachedGlobalPosition)
                                             .sqrMagnitude;
                    }
                }
                else
                {
                    if (index > 0)
                    {
                        minimalPositionOnPath = index;
                    }

                    // Curves: samples t in 0.1 steps from the start parameter to 1 and keeps the
                    // closest sample.
                    for (float t = minimalPositionOnPath; t <= index + 1; t += _calculationStep)
                    {
                        Vector3 interpolatedPosition = Vector3.zero;

                        switch (Route[index + 1].transitionType)
                        {
                            case TransitionType.CurveBezier2:
                                interpolatedPosition = TrafficUtils.Bezier2(Route[index].cachedGlobalPosition,
                                    Route[index + 1].cachedGlobalPosition, Route[index + 1].curvePoint1,
                                    t - index);
                                break;
                            case TransitionType.CurveBezier3:
                                interpolatedPosition = TrafficUtils.Bezier3(Route[index].cachedGlobalPosition,
                                    Route[index + 1].cachedGlobalPosition, Route[index].cachedGlobalPosition + Route[index + 1].curvePoint2,
                                    Route[index + 1].cachedGlobalPosition + Route[index + 1].curvePoint1, t - index);
                                break;
                            case TransitionType.Linear:
                                break;
                        }

                        var newSqrDistance = Vector3.SqrMagnitude(CarPosition - interpolatedPosition);

                        if (newSqrDistance < _sqrDistanceFromPath)
                        {
                            _sqrDistanceFromPath = newSqrDistance;
                            _pathPosition = interpolatedPosition;
                            _pathPositionDelta = t;

                            if (t > 1f)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // Near the segment's end, with at least one segment left after removal, Route[0] is
            // dropped and the next segment becomes the first. A point that starts a new group
            // removes the car from that point's crossing through the wrapper.
            if (_pathPositionDelta >= 1f - _calculationStep && Route.Count >= 3)
            {
                if (Route[1].newGroup)
                {
                    RouteWrapper.RemoveFromCrossroad(Route[1].crossing);
                }

                Route.RemoveAt(0);
                _pathPositionDelta = 0f;
            }

            // At a dead end (stopped, braking, no next point or group), the car waits out
            // _timeToNoticeEnd. It then reports the road end only while its body is off screen or
            // it has no body; while visible, the countdown just keeps running.
            if (TargetVelocity < 0.1f && Braking && !RouteWrapper.HasNextPoint() && !RouteWrapper.HasNextGroup())
            {
                if (_timeToNoticeEnd <= 0f && (CarBody == null || !CarBody.visible))
                {
                    RouteWrapper.NoticeRoadEnd();
                }
                else
                {
                    _timeToNoticeEnd -= Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Picks the connection to take at the next crossroad and sets CarTurnDirection from its
        /// outgoing side. It does nothing if a choice is already pending or there are no
        /// connections.
        /// </summary>
        public void GetCrossRoadDirection(List<GroupConnection> list)
        {
            if (RouteWrapper.nextCrossroadDirection != -1 || list == null || list.Count == 0)
            {
                return;
            }

            // A new choice is asked for when no recorded one waits at LastDecisionIndex. Otherwise
            // the recorded choice is replayed and the index advances, so the same sequence of
            // turns repeats.
            if (_decisionsOnCrossRoad.Count <= LastDecisionIndex)
            {
                _decisionsOnCrossRoad.Add(RouteWrapper.GetNextCrossroadDirection(list));
                LastDecisionIndex = _decisionsOnCrossRoad.Count;
            }
            else
            {
                RouteWrapper.nextCrossroadDirection = _decisionsOnCrossRoad[LastDecisionIndex];
                LastDecisionIndex++;
            }

            // An index outside the list, or still -1, falls back to the first connection.
            if (list.Count <= RouteWrapper.nextCrossroadDirection || RouteWrapper.nextCrossroadDirection == -1)
            {
                if (list.Count == 0)
                {
                    return;
                }

                RouteWrapper.nextCrossroadDirection = 0;
            }

            CarTurnDirection = RouteWrapper.GetCrossroadDirection(list[RouteWrapper.nextCrossroadDirection].group.outgoingSide);
        }

        private void CalculateAheadPoint()
        {
            if (Route.Count == 0)
            {
                Debug.LogWarning("TRAFFIC: EMPTY ROAD", this);
                return;
            }

            // Must come first: the walk below starts at _pathPosition with parameter
            // _pathPositionDelta.
            CalculatePositionOnPath();

            // Turning at or near a crossroad keeps the look-ahead short, so the target stays close
            // through the turn.
            if ((WaitingOnCrossroad || OnCrossroad) && CarTurnDirection != Direction.Straight)
            {
                LookAheadDistance = frontStopOffset + 2f;
            }
            else
            {
                // Otherwise it grows with speed: with frontStopOffset 3, maxLookPathDistance 15
                // and half of MaxVelocity, the result is 9. Lerp clamps above MaxVelocity.
                LookAheadDistance = Mathf.Lerp(frontStopOffset, maxLookPathDistance, CurrentVelocity / MaxVelocity);
            }

            _currentLookAheadDistance = 0f;

            int i = 0;
            bool continue_ = true;
            // Walks segments from the car's path position, summing lengths until LookAheadDistance
            // is covered.
            while (_currentLookAheadDistance < LookAheadDistance && continue_)
            {
                // Route is extended from the wrapper when the walk reaches its last point.
                if (Route.Count == i + 1)
                {
                    if (RouteWrapper.HasNextPoint())
                    {
                        Route.Add(RouteWrapper.GetNextPoint());
                    }
                    else if (Braking || !RouteWrapper.HasNextGroup() || !RouteWrapper.HasGreenLight())
                    {
                        // Out of points in this group and unable to go on: on the first time only,
                        // the last point becomes the stop target and the crossroad direction is
                        // chosen. Unless stopping for a sign, the wrapper's next point is added so
                        // the route reaches past the stop.
                        if (!Braking)
                        {
                            Braking = true;
                            _roadEndPos = Route[Route.Count - 1].cachedGlobalPosition;

                            if (RouteWrapper.HasNextGroup())
                            {
                                GetCrossRoadDirection(RouteWrapper.GetNextGroups());

                                if (!Sign)
                                {
                                    Route.Add(RouteWrapper.GetNextPoint());
                                }
                            }
                        }

                        break;
                    }
                    else
                    {
                        // Green light with a next group: keeps extending into it.
                        Route.Add(RouteWrapper.GetNextPoint());
                    }
                }

                Vector3 prevPoint = i != 0 ? Route[i].cachedGlobalPosition : _pathPosition;

                if (Route.Count > 1)
                {
                    if (Route[i + 1].transitionType == TransitionType.Linear)
                    {
                        // The first segment is measured from the path position; later ones use the
                        // point's stored transitionLength.
                        float distance = i <= 0 ? Vector3.Distance(prevPoint, Route[i + 1].cachedGlobalPosition) : Route[i + 1].transitionLength;

                        if (_currentLookAheadDistance + distance <= LookAheadDistance)
                        {
                            _currentLookAheadDistance += distance;
                            LookAheadPosition = Route[i + 1].cachedGlobalPosition;
                            i++;
                        }
                        else
                        {
                            // Partial segment: 4 already walked, a 10-unit segment and a 9-unit
                            // look-ahead give ratio 1 - (4 + 10 - 9) / 10 = 0.5, so the point lies
                            // halfway along it.
                            float ratio = 1f - ((_currentLookAheadDistance + distance - LookAheadDistance) / distance);
                            LookAheadPosition = Vector3.Lerp(prevPoint, Route[i + 1].cachedGlobalPosition, ratio);
                            _currentLookAheadDistance += ratio * distance;
                            continue_ = false;
                        }
                    }
                    else
                    {
                        Vector3 interpolatedPosition;

                        if (Route[i + 1].transitionType == TransitionType.CurveBezier2)
                        {
                            interpolatedPosition = TrafficUtils.Bezier2(Route[i].cachedGlobalPosition,
                                Route[i + 1].cachedGlobalPosition, Route[i + 1].curvePoint1, i != 0 ? 0f : _pathPositionDelta);
                        }
                        else
                        {
                            interpolatedPosition = TrafficUtils.Bezier3(Route[i].cachedGlobalPosition, Route[i + 1].cachedGlobalPosition,
                                Route[i].cachedGlobalPosition + Route[i + 1].curvePoint2,
                                Route[i + 1].cachedGlobalPosition + Route[i + 1].curvePoint1, i != 0 ? 0f : _pathPositionDelta);
                        }

                        // Curves are measured as chords between samples 0.1 apart, starting from
                        // the car's parameter on the first segment. The look-ahead point is the
                        // first sample that reaches the distance.
                        for (float t = i != 0 ? 0f : _pathPositionDelta; t < 1f; t += _calculationStep)
                        {
                            Vector3 newInterpolatedPosition;
                            if (Route[i + 1].transitionType == TransitionType.CurveBezier2)
                            {
                                newInterpolatedPosition = TrafficUtils.Bezier2(Route[i].cachedGlobalPosition,
                                    Route[i + 1].cachedGlobalPosition, Route[i + 1].curvePoint1, t + _calculationStep);
                            }
                            else
                            {
                                newInterpolatedPosition = TrafficUtils.Bezier3(Route[i].cachedGlobalPosition,
                                    Route[i + 1].cachedGlobalPosition,
                                    Route[i].cachedGlobalPosition + Route[i + 1].curvePoint2,
                                    Route[i + 1].cachedGlobalPosition + Route[i + 1].curvePoint1,
                                    t + _calculationStep);
                            }

                            float step = Vector3.Distance(interpolatedPosition, newInterpolatedPosition);

                            _currentLookAheadDistance += step;
                            LookAheadPosition = newInterpolatedPosition;

                            interpolatedPosition = newInterpolatedPosition;

                            if (_currentLookAheadDistance >= LookAheadDistance)
                            {
                                continue_ = false;
                                break;
                            }
                        }

                        i++;
                    }
                }
                else
                {
                    // Single point: aims straight at it.
                    LookAheadPosition = Route[i].cachedGlobalPosition;
                    _currentLookAheadDistance = Vector3.Distance(LookAheadPosition, CarPosition);
                }
            }

            Vector3 dif = _pathPosition - CarPosition;
            // When the car has drifted more than 0.5 from the path and the target is far enough
            // ahead, the target shifts by pathCorrection times the car-to-path offset. This pulls
            // the car back toward the route.
            if (dif.magnitude > 0.5f && _currentLookAheadDistance > (maxLookPathDistance - frontStopOffset) / 2f)
            {
                LookAheadPosition += pathCorrection * dif;
            }
        }

        private void GetSteeringPoint()
        {
            // Same walk as CalculateAheadPoint, but only over points already in Route and to
            // min(maxSteeringPathDistance, LookAheadDistance). If Route has one point,
            // _steeringPathPosition keeps its previous value.
            float currentSteeringDistance = 0f;
            var desiredSteeringDistance = Mathf.Min(maxSteeringPathDistance, LookAheadDistance);

            bool continue_ = true;
            for (int i = 0; i < Route.Count - 1 && continue_; i++)
            {
                Vector3 prevPoint = i != 0 ? Route[i].cachedGlobalPosition : _pathPosition;

                if (Route[i + 1].transitionType == TransitionType.Linear)
                {
                    float distance = Vector3.Distance(prevPoint, Route[i + 1].cachedGlobalPosition);

                    if (currentSteeringDistance + distance > desiredSteeringDistance)
                    {
                        float ratio = 1f - ((currentSteeringDistance + distance - desiredSteeringDistance) / distance);
                        _steeringPathPosition = Vector3.Lerp(prevPoint, Route[i + 1].cachedGlobalPosition, ratio);
                        currentSteeringDistance += ratio * distance;
                        break;
                    }
                    else
                    {
                        currentSteeringDistance += distance;
                        _steeringPathPosition = Route[i + 1].cachedGlobalPosition;
                    }
                }
                else
                {
                    Vector3 interpolatedPosition;

                    if (Route[i + 1].transitionType == TransitionType.CurveBezier2)
                    {
                        interpolatedPosition = TrafficUtils.Bezier2(Route[i].cachedGlobalPosition,
                            Route[i + 1].cachedGlobalPosition, Route[i + 1].curvePoint1, i != 0 ? 0f : _pathPositionDelta);
                    }
                    else
                    {
                        interpolatedPosition = TrafficUtils.Bezier3(Route[i].cachedGlobalPosition, Route[i + 1].cachedGlobalPosition,
                            Route[i].cachedGlobalPosition + Route[i + 1].curvePoint2,
                            Route[i + 1].cachedGlobalPosition + Route[i + 1].curvePoint1, i != 0 ? 0f : _pathPositionDelta);
                    }

                    for (float t = i != 0 ? 0f : _pathPositionDelta; t < 1f; t += _calculationStep)
                    {
                        Vector3 newInterpolatedPosition;
                        if (Route[i + 1].transitionType == TransitionType.CurveBezier2)
                        {
                            newInterpolatedPosition = TrafficUtils.Bezier2(Route[i].cachedGlobalPosition,
                                Route[i + 1].cachedGlobalPosition, Route[i + 1].curvePoint1, t + _calculationStep);
                        }
                        else
                        {
                            newInterpolatedPosition = TrafficUtils.Bezier3(Route[i].cachedGlobalPosition,
                                Route[i + 1].cachedGlobalPosition,
                                Route[i].cachedGlobalPosition + Route[i + 1].curvePoint2,
                                Route[i + 1].cachedGlobalPosition + Route[i + 1].curvePoint1,
                                t + _calculationStep);
                        }

                        float step = Vector3.Distance(interpolatedPosition, newInterpolatedPosition);

                        currentSteeringDistance += step;
                        _steeringPathPosition = newInterpolatedPosition;

                        interpolatedPosition = newInterpolatedPosition;

                        if (currentSteeringDistance >= desiredSteeringDistance)
                        {
                            continue_ = false;
                            break;
                        }
                    }
                }
            }
        }

        private void CalculateVelocity()
        {
            // 100 means no stop is needed; smaller values are the distance left before the car
            // must stand.
            float stopDistance = 100f;

            if (Crashed)
            {
                TargetVelocity = 0f;
                wheelColliders[0].brakeTorque =
                    wheelColliders[1].brakeTorque =
                        wheelColliders[2].brakeTorque =
                            wheelColliders[3].brakeTorque = 0f;
            }
            else
            {
                if (ObstacleDetected)
                {
                    // Gap to the obstacle hit point, less the car's front offset.
                    stopDistance = Vector3.Distance(CarPosition, ObstaclePosition) - frontStopOffset;
                }

                if (Braking)
                {
                    // While braking, the stop target is the nearer of the obstacle and the road
                    // end.
                    stopDistance = Mathf.Min(stopDistance, Vector3.Distance(CarPosition, _roadEndPos) - frontStopOffset);
                }

                if (stopDistance < LookAheadDistance)
                {
                    // Keeps a larger gap behind the player's vehicle (6) than behind other
                    // obstacles (3) before moving off.
                    _startMoveDistance = GameManager.Instance.Vehicle.Rigidbody == ObstacleRigidbody ? 6f : 3f;

                    if (ObstacleRigidbody != null)
                    {
                        // Behind a body: follows its speed, but holds still while within the start
                        // gap.
                        TargetVelocity = stopDistance <= _startMoveDistance ? 0f : ObstacleRigidbody.velocity.magnitude;
                    }
                    else
                    {
                        // No rigidbody: creeps at 1 toward a road end while beyond the start gap,
                        // and otherwise stops.
                        TargetVelocity = Braking && stopDistance > _startMoveDistance ? 1f : 0f;
                    }
                }
                else if (Route.Count > 1 && Route[1].transitionType != TransitionType.Linear ||
                         (Route.Count > 2 && Route[2].transitionType != TransitionType.Linear) ||
                         Vector3.Dot(CarTransform.forward, (LookAheadPosition - CarPosition).normalized) < 0.6f)
                {
                    // Reached when the next segment or the one after is curved, or when the target
                    // lies more than about 53 degrees off the heading (dot below 0.6). Setting
                    // stopDistance to 0 makes brakingCurve use its zero-distance speed.
                    TargetVelocity = 9f;
                    stopDistance = 0f;
                }
                else
                {
                    TargetVelocity = MaxVelocity;
                }

                if (Route.Count > 0)
                {
                    // Caps speed at the current group's maxAllowedSpeed divided by unitToKm.
                    TargetVelocity = Mathf.Min(TargetVelocity, TrafficManager.Instance.trafficGroups[Route[0].groupId].maxAllowedSpeed / GameManager.Instance.unitToKm);
                }
            }

            if (!Braking && !Crashed && ObstacleDetected && HornAudioSource != null && ObstacleRigidbody != null)
            {
                if (GameManager.Instance.Vehicle.Rigidbody == ObstacleRigidbody)
                {
                    // Honks or blinks only when the player is closer than the stopDistance field
                    // and not heading the same way (dot below 0.7, about 45 degrees). Either
                    // action restarts the timeBetweenHorn cooldown.
                    if (stopDistance < this.stopDistance && Vector3.Dot(CarTransform.forward, GameManager.Instance.Vehicle.transform.forward) < 0.7f && _lastHornTime + timeBetweenHorn <
                        GameManager.Instance.ElapsedTime)
                    {
                        // Random.Range(0, 100) returns 0 to 99, so the horn and the blink each
                        // happen with a 49 in 100 chance, independently.
                        if (Random.Range(0, 100) > 50 && !HornAudioSource.isPlaying)
                        {
                            HornAudioSource.Play();
                            _lastHornTime = GameManager.Instance.ElapsedTime;
                        }

                        if (Random.Range(0, 100) > 50)
                        {
                            CarBlink = true;
                            _lastHornTime = GameManager.Instance.ElapsedTime;
                        }
                    }
                }
            }

            var currentMotorTorque = motorTorque;
            var currentBrakeTorque = brakeTorque;

            // Brakes only when over target and at least as fast as brakingCurve allows for the
            // remaining stop distance; slower approaches just coast.
            wheelBraking = CurrentVelocity > TargetVelocity && CurrentVelocity >= brakingCurve.Evaluate(stopDistance);

            // Also holds the brakes on an uphill segment (next point over 0.1 higher) when stopped
            // or rolling back with a zero target, so the car does not slide down.
            wheelBraking = wheelBraking || Route.Count > 1 && Route[1].cachedGlobalPosition.y - Route[0].cachedGlobalPosition.y > 0.1f &&
                           _currentLocalVelocity.z <= 0f && TargetVelocity == 0f;

            // Steep climb (over 0.5 higher) without braking: motor torque is halved but also
            // applied to the rear pair, giving four driven wheels.
            if (Route.Count > 1 && Route[1].cachedGlobalPosition.y - Route[0].cachedGlobalPosition.y > 0.5f && !wheelBraking)
            {
                currentBrakeTorque *= 1.5f;
                currentMotorTorque *= 0.5f;
                wheelColliders[2].motorTorque = wheelColliders[3].motorTorque =
                    CurrentVelocity >= TargetVelocity ? 0f : currentMotorTorque;
            }
            else
            {
                wheelColliders[2].motorTorque = wheelColliders[3].motorTorque = 0f;
            }

            // Front wheels drive only below target speed and while not braking; all four brake
            // with the same torque when wheelBraking is set.
            wheelColliders[0].motorTorque = wheelColliders[1].motorTorque =
                CurrentVelocity >= TargetVelocity || wheelBraking ? 0f : currentMotorTorque;
            wheelColliders[0].brakeTorque = wheelColliders[1].brakeTorque = wheelColliders[2].brakeTorque =
                wheelColliders[3].brakeTorque = !wheelBraking ? 0f : currentBrakeTorque;
        }

        private void CalculateTargetSteeringAngle()
        {
            // Works in the horizontal plane: the steering point is flattened to car height and
            // forward loses its y.
            _flatSteringPathPoint = _steeringPathPosition;
            _flatSteringPathPoint.y = CarPosition.y;

            Vector3 vectorToSteeringPoint = (_flatSteringPathPoint - CarPosition).normalized;
            Vector3 forward = CarTransform.forward;
            forward.y = 0f;

            // Unsigned angle to the point, signed by the cross product's y: positive when the
            // point is to the right in Unity's left-handed frame.
            _targetSteeringAngle = Vector3.Angle(forward, vectorToSteeringPoint) *
                                   Mathf.Sign(Vector3.Cross(forward, vectorToSteeringPoint).y);

            // Eases toward the target with a smoothing time of 0.15 s.
            CurrentSteeringAngle =
                Mathf.SmoothDamp(CurrentSteeringAngle, _targetSteeringAngle, ref _smoothAngle, 0.15f);

            if (wheelColliders.Count >= 4)
            {
                wheelColliders[0].steerAngle = wheelColliders[1].steerAngle = CurrentSteeringAngle;
            }
        }

        /// <summary>
        /// Releasing Braking lets the next CalculateAheadPoint walk into the next group, and the
        /// road end stops counting as a stop target.
        /// </summary>
        public void NotifyIsGreenLight()
        {
            Braking = false;
        }
    }
}

/*
 * Scores the player's driving through ComfortPoints. Crossroad trigger enter and exit bracket each
 * crossing, sharing TrafficGPS.isPlayerOnCrossroad and the recorded entry side, and the exit
 * scores blinker use and the entry light. FixedUpdate derives playerSpeed and tracks prolonged
 * braking; Update reads playerSpeed for speed limit checks and also checks seatbelts, headlights
 * and double-line contact. Repeated penalties are throttled by storing the next ElapsedTime at
 * which each may fire.
 */
using System;
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;

namespace ParkingGame.Traffic_v2
{
    public class GPSPlayerCar : MonoBehaviour
    {

        public float playerSpeed;
        private int _layerIndex;
        private string _layerName = "Crossroad";
        private Transform _transform;
        private CarController _carController;
        private Car _car;
        private Axles _axles;
        private int _doubleLineLayerIndex;
        /// <summary>
        /// -1 means no light was recorded for this crossing, 1 means entry on red or yellow, 0
        /// means entry on green.
        /// </summary>
        private int _enteredOnRed = -1;
        private CrossroadSide enterSide;
        private CrossroadSide exitSide;

        private bool _rainSystem;
        private float _currentBrakingTime;
        private bool _calculatedTime;
        private float _timeLimit;
        private float _nextPenalitySpeedTime;
        private float _nextRewardSpeedTime;
        private float _nextPenalitySeatbeltTime;
        private float _nextPenalityForDoubleLine;
        private float _nextPenalityForHeadlights;
        private float _nextPenalityForWipers;

        private void Awake()
        {
            //Get Layer Index for the crossing
            _layerIndex = LayerMask.NameToLayer(_layerName);
            _transform = transform;
            _carController = GetComponent<CarController>();
            _axles = GetComponent<Axles>();
            _doubleLineLayerIndex = LayerMask.NameToLayer("LinesPassingNotAllowed");

            _car = GetComponent<Car>();

            GameStateRecorder.Instance.StateChanged += OnStopRewind;
        }

        private void OnDestroy()
        {
            if (GameStateRecorder.Instance != null)
            {
                GameStateRecorder.Instance.StateChanged -= OnStopRewind;
            }
        }

        /// <summary>
        /// Runs on every recorder state change, whatever the new state, and drops the recorded
        /// light state.
        /// </summary>
        private void OnStopRewind(GameStateRecorder.RecorderState state)
        {
            _enteredOnRed = -1;
        }

        private void OnTriggerEnter(Collider other)
        {
            // The isPlayerOnCrossroad check makes overlapping crossroad colliders count as one
            // crossing until the matching exit.
            if(TrafficGPS.Instance == null || TrafficGPS.Instance.isPlayerOnCrossroad || other.gameObject.layer != _layerIndex)
                return;

            // The flag is set before the ClosestPoint check, so a crossing with no known group is
            // still cleared on exit.
            TrafficGPS.Instance.isPlayerOnCrossroad = true;
            _enteredOnRed = -1;

            if (TrafficGPS.Instance.ClosestPoint == null)
            {
                return;
            }

            TrafficLineGroup trafficGroup = TrafficManager.Instance.trafficGroups[TrafficGPS.Instance.ClosestPoint.groupId];


            if (trafficGroup != null)
            {

                if (trafficGroup.crossing != null)
                {

                    enterSide = trafficGroup.incomingSide;

                    // At always-green crossings _enteredOnRed stays -1, so crossroad points can
                    // only come from the exit-side rule.
                    if (!trafficGroup.crossing.allwaysGreen)
                    {
                        if (trafficGroup.crossing.lightsStates[(int)enterSide] == TrafficCrossing.LightState.Red ||
                            trafficGroup.crossing.lightsStates[(int)enterSide] == TrafficCrossing.LightState.Yellow)
                        {
                            _enteredOnRed = 1;
                        }
                        else
                        {
                            _enteredOnRed = 0;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Returns the crossing axis that best matches dir. Ties resolve in the order Right, Top,
        /// Left, Bottom; for example, dir equal to the crossing's right vector gives right = 1 and
        /// returns Right.
        /// </summary>
        private CrossroadSide GetSide(TrafficCrossing c, Vector3 dir)
        {
            float left = Vector3.Dot(dir, -1f * c.transform.right);
            float right = Vector3.Dot(dir, c.transform.right);
            float top = Vector3.Dot(dir, c.transform.forward);
            float bot = Vector3.Dot(dir, -1f * c.transform.forward);

            float max = Mathf.Max(left, right, top, bot);

            if (max == right)
                return CrossroadSide.Right;

            if (max == top)
                return CrossroadSide.Top;

            if (max == left)
                return CrossroadSide.Left;

            return CrossroadSide.Bottom;
        }

        private void OnTriggerExit(Collider other)
        {
            if(TrafficGPS.Instance == null || !TrafficGPS.Instance.isPlayerOnCrossroad || other.gameObject.layer != _layerIndex)
                return;

            TrafficGPS.Instance.isPlayerOnCrossroad = false;


            if(GameManager.Instance.Vehicle == null)
                return;

            Car c = (Car)GameManager.Instance.Vehicle;

            TrafficCrossing leftCrossing = (other.gameObject.GetComponent<TrafficCrossing>());
            if (leftCrossing != null)
            {
                exitSide = GetSide(leftCrossing, _transform.forward);



                // Sides are compared as integers mod 4: exit at entry + 3 requires left blinkers
                // only, entry + 1 requires right blinkers only, and either earns points. Entry + 2
                // with no blinkers scores nothing, and every other case loses points. Example:
                // entry 0 and exit 3 with only the left blinker on scores an increase.
                if (((((int)enterSide + 3) % 4) == (int)exitSide && c.LeftBlinkers && !c.RightBlinkers) ||
                    (((int)enterSide + 1) % 4 == (int)exitSide && !c.LeftBlinkers && c.RightBlinkers))
                {
                    ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Blinkers);
                }
                else if (((int)enterSide + 2) % 4 == (int)exitSide && !c.LeftBlinkers && !c.RightBlinkers)
                {

                }
                else
                {
                    ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Blinkers);
                }

                c.LeftBlinkers = false;
                c.RightBlinkers = false;


                // An exit at entry + 1 always earns points, even after entering on red. Otherwise
                // a red or yellow entry loses points, and an unrecorded light (-1) scores nothing.
                if (_enteredOnRed == 0 || ((int)enterSide + 1) % 4 == (int)exitSide)
                {
                    ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Crossroad);
                }
                else if (_enteredOnRed == 1)
                {
                    ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Crossroad);

                }
            }
        }

        private void FixedUpdate()
        {
            if (GameManager.Instance.Vehicle == null)
                return;

            playerSpeed = Mathf.Abs(GameManager.Instance.Vehicle.Velocity * GameManager.Instance.unitToKm);

            if (!ComfortPoints.Instance.trackBraking)
                return;


            // _timeLimit comes from the speed curve once per braking episode unless
            // contantCurveTimeCalculate re-evaluates it every step.
            if (_carController.brakeInput > 0 && playerSpeed > ComfortPoints.Instance.safeBrakingSpeed)
            {
                if (ComfortPoints.Instance.contantCurveTimeCalculate || !_calculatedTime)
                {
                    _timeLimit = ComfortPoints.Instance.brakeTimeAllowed.Evaluate(playerSpeed);
                    _calculatedTime = true;
                }

                // Fraction of the allowed time spent braking. Example: start 10, limit 2, now 11
                // gives 0.5. After a penalty the start is pushed into the future, so the clamp
                // holds the value at 0 until that delay ends.
                ComfortPoints.Instance.CurrentBrakingValue = Mathf.Clamp((GameManager.Instance.ElapsedTime - _currentBrakingTime) / _timeLimit, 0f, 1f);

                if (_currentBrakingTime + _timeLimit <= GameManager.Instance.ElapsedTime)
                {
                    ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Braking);

                    _currentBrakingTime = GameManager.Instance.ElapsedTime + ComfortPoints.Instance.nextPenalityTimeForBrake;
                }
            }
            else
            {
                // During the post-penalty delay the start time stays in the future, so releasing
                // the brake does not cancel the delay.
                if (_currentBrakingTime < GameManager.Instance.ElapsedTime)
                {
                    ComfortPoints.Instance.CurrentBrakingValue = 0;
                    _calculatedTime = false;
                    _currentBrakingTime = GameManager.Instance.ElapsedTime;
                }
            }
        }

        void Update()
        {
            if (GameManager.Instance.GameState != GameState.Playing)
                return;

            // These checks use raw Velocity above 1, not the converted playerSpeed.
            if (!_car.Seatbelts && GameManager.Instance.Vehicle.Velocity > 1 && _nextPenalitySeatbeltTime <= GameManager.Instance.ElapsedTime)
            {
                ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Seatbelt);
                _nextPenalitySeatbeltTime = GameManager.Instance.ElapsedTime + ComfortPoints.Instance.nextPenalityTimeForSeatbelt;
            }

            if (_car.FrontLights == 0 && GameManager.Instance.Vehicle.Velocity > 1 && _nextPenalityForHeadlights <= GameManager.Instance.ElapsedTime)
            {
                ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.HeadLights);
                _nextPenalityForHeadlights = GameManager.Instance.ElapsedTime + ComfortPoints.Instance.nextPenalityTimeForHeadlights;
            }

            // The limit comes from the TrafficGPS start group when one exists, otherwise from the
            // default limit.
            float maxSpeed = TrafficGPS.Instance.StartGroup != null ? TrafficGPS.Instance.StartGroup.maxAllowedSpeed : ComfortPoints.Instance.defaultSpeedLimit;
            if (playerSpeed > maxSpeed)
            {
                // Speeds above the limit but within allowedSpeedExced change no timers. Beyond
                // that margin, the penalty waits allowedTimeForExceededSpeed past
                // _nextPenalitySpeedTime. Example: under the limit until t = 20 with an allowance
                // of 3 gives a first penalty at 23 and the next at 23 + nextPenalityTimeForSpeed +
                // 3.
                if (playerSpeed > maxSpeed + ComfortPoints.Instance.allowedSpeedExced)
                {
                    _nextRewardSpeedTime = GameManager.Instance.ElapsedTime + ComfortPoints.Instance.nextRewardTimeForSpeed;
                    if (_nextPenalitySpeedTime + ComfortPoints.Instance.allowedTimeForExceededSpeed <= GameManager.Instance.ElapsedTime)
                    {
                        ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Speed);
                        _nextPenalitySpeedTime = GameManager.Instance.ElapsedTime + ComfortPoints.Instance.nextPenalityTimeForSpeed;
                    }
                }
            }
            else
            {
                // Keeps the penalty reference at the present time while legal, unless a
                // post-penalty delay is still running.
                if (_nextPenalitySpeedTime < GameManager.Instance.ElapsedTime)
                {
                    _nextPenalitySpeedTime = GameManager.Instance.ElapsedTime;
                }
                // Stopping restarts the reward wait, so a reward needs nextRewardTimeForSpeed of
                // legal driving above 3; a non-positive interval disables rewards.
                if (playerSpeed < 1)
                {
                    _nextRewardSpeedTime = GameManager.Instance.ElapsedTime + ComfortPoints.Instance.nextRewardTimeForSpeed;
                }

                if (ComfortPoints.Instance.nextRewardTimeForSpeed > 0 && _nextRewardSpeedTime <= GameManager.Instance.ElapsedTime && playerSpeed > 3f)
                {
                    ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Speed);
                    _nextRewardSpeedTime = GameManager.Instance.ElapsedTime + ComfortPoints.Instance.nextRewardTimeForSpeed;
                }
            }

            // This check comes last so the other checks still run during the double-line delay;
            // the break allows one penalty per frame however many wheels touch.
            if (_nextPenalityForDoubleLine > GameManager.Instance.ElapsedTime)
                return;

            for (int i = 0; i < _axles.allWheels.Length; i++)
            {
                if (_axles.allWheels[i].hitDown.transform != null && _axles.allWheels[i].hitDown.transform.gameObject.layer == _doubleLineLayerIndex)
                {
                    ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.DoubleLine);
                    _nextPenalityForDoubleLine = GameManager.Instance.ElapsedTime + ComfortPoints.Instance.nextPenalityTimeForDoubleLine;
                    break;
                }
            }
        }
    }
}

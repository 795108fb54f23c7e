/*
 * Walks a pedestrian along the TrafficPointData of PedestrianManager line groups and switches it
 * to ragdoll physics on a crash. Init places it; each Update steers Forward toward the next point,
 * sphere-casts for obstacles every few frames, sets the velocity and moves the rigidbody. At the
 * end of a group it moves into a randomly chosen successor when the crossing rules allow, and at a
 * dead end it asks the manager to disable it after being unseen for over 3 seconds. Each group's
 * ObjectsOnGroup is incremented on entering it (Init, group change, after a rewind) and
 * decremented on leaving, rewind start or disable, so these calls must stay paired.
 */
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    [SelectionBase]
    public class PedestrianBehaviour : MonoBehaviour
    {

        public Vector3 PedestrianPosition { get; set; }
        public Transform PedestrianTransform { get; private set; }
        public Animator Controller { get; private set; }
        public bool Visible { get; private set; }
        public Vector3 Forward { get; private set; }
        public float Velocity { get; set; }
        /// <summary>
        /// Compared with the animator's current fullPathHash to detect the idle state.
        /// </summary>
        static int IdleState = Animator.StringToHash("Base.Idle");
        private int _framesPerRaycast = 3;
        public float maxMoveSpeed = 2f;
        public TrafficPointData CurrentPoint { get; set; }
        public TrafficPointData NextPoint { get; set; }
        public TrafficLineGroup CurrentGroup { get; set; }
        public GameObject DetectedObstacle { get; set; }
        public PedestrianBehaviour DetectedPedestrian { get; set; }
        public bool Initialized { get; set; }
        public int NextGroup { get; set; }
        public float InvisibleStartTime { get; set; }
        public LayerMask detectionLayers;
        public Rigidbody PedestrianRigidbody { get; set; }
        public bool Crashed { get; set; }
        public LayerMask otherCrashLayer;
        public LayerMask playerCrashLayer;


        private Rigidbody[] _ragdollBodies;
        private Collider[] _ragdollColliders;
        private Collider _mainCollider;
        private Renderer _renderer;
        private RaycastHit _hit;
        private int _framesCount = 0;
        private Vector3 _smoothForvard;
        private float _smoothVelocity;
        private Vector3 _targetForward;

        private void Awake()
        {
            PedestrianTransform = transform;
            Controller = GetComponent<Animator>();
            PedestrianRigidbody = GetComponent<Rigidbody>();
            _ragdollBodies = GetComponentsInChildren<Rigidbody>();
            _ragdollColliders = GetComponentsInChildren<Collider>();
            _mainCollider = GetComponent<Collider>();
            _renderer = GetComponentInChildren<Renderer>();

            // A random starting count spreads the every-third-frame sphere casts of different
            // pedestrians across frames.
            _framesCount = Random.Range(0, _framesPerRaycast);

            if (CrashHandling.Instance != null)
            {
                CrashHandling.Instance.ShouldGameEnd += EnableRagdollOnFinish;
            }
        }

        /// <summary>
        /// If the group has no next point, Forward keeps its previous value. SetRagdoll with
        /// Crashed false restores the animated, kinematic state.
        /// </summary>
        public void Init(TrafficPointData data)
        {
            PedestrianPosition = data.cachedGlobalPosition;
            PedestrianTransform.position = data.cachedGlobalPosition;
            PedestrianTransform.eulerAngles = data.cachedGlobalRotation;
            CurrentPoint = data;
            CurrentGroup = PedestrianManager.Instance.TrafficGroups[data.groupId];
            CurrentGroup.ObjectsOnGroup++;
            NextGroup = -1;
            GetNextPoint();
            if (NextPoint != null)
            {
                Forward = _targetForward = (NextPoint.cachedGlobalPosition - CurrentPoint.cachedGlobalPosition).normalized;
            }
            Velocity = 0;
            Crashed = false;
            SetRagdoll();
            Initialized = true;
        }

        /// <summary>
        /// Applies the ragdoll settings that match the current Crashed flag when crash handling
        /// ends the level.
        /// </summary>
        private void EnableRagdollOnFinish(CrashHandling.CrashHandlingResult crashResult)
        {
            if (crashResult == CrashHandling.CrashHandlingResult.EndLevel)
            {
                SetRagdoll();
            }
        }

        private void SetRagdoll()
        {
            if (Controller != null)
            {
                Controller.enabled = !Crashed;
            }
            if (_ragdollBodies != null)
            {
                for (int i = 0; i < _ragdollBodies.Length; i++)
                {
                    _ragdollBodies[i].isKinematic = !Crashed;
                }
            }
            if (PedestrianRigidbody != null)
            {
                PedestrianRigidbody.isKinematic = !Crashed;
            }
            if (_ragdollColliders != null)
            {
                for (int i = 0; i < _ragdollColliders.Length; i++)
                {
                    _ragdollColliders[i].enabled = Crashed;
                }
            }
            // GetComponentsInChildren includes the root, so the loop above also set the main
            // collider; this later line overrides it, and its position after the loop matters.
            if (_mainCollider != null)
            {
                _mainCollider.enabled = !Crashed;
            }

        }

        /// <summary>
        /// Resumes from the rewound transform and registers again on the group that
        /// OnStartTimeRewind left.
        /// </summary>
        public void InitAfterTimeRewind()
        {
            PedestrianPosition = PedestrianTransform.position;
            Forward = PedestrianTransform.forward;

            if (CurrentGroup != null)
            {
                CurrentGroup.ObjectsOnGroup++;
            }
            SetRagdoll();
        }
        public void OnStartTimeRewind()
        {
            if (CurrentGroup != null)
            {
                CurrentGroup.ObjectsOnGroup--;
            }
        }

        public void DisablePedestrian()
        {
            Initialized = false;
            CurrentGroup.ObjectsOnGroup--;
        }

        private void Update()
        {
            Visible = _renderer.isVisible;

            // Refreshed on every visible frame, so InvisibleStartTime holds the last time the
            // pedestrian was seen.
            if (Visible)
            {
                InvisibleStartTime = GameManager.Instance.ElapsedTime;
            }
            // Movement is frozen while an initialized pedestrian is rewinding, before the game
            // starts (except during the end-game animation), and after a crash.
            if ((GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding && Initialized) ||
                (!GameManager.Instance.IsGameStarted && GameManager.Instance.GameState != GameState.EndGameAnimation) || Crashed)
            {
                return;
            }
            if (NextPoint != null)
            {
                _targetForward = (NextPoint.cachedGlobalPosition - CurrentPoint.cachedGlobalPosition).normalized;
            }
            // Turns smoothly over about 0.2 seconds; the zero check avoids assigning a zero
            // forward vector.
            Forward = Vector3.SmoothDamp(Forward, _targetForward, ref _smoothForvard, 0.2f);
            if(Forward != Vector3.zero) {
                PedestrianTransform.forward = Forward;
            }
            GetNearObjects();
            UpdateVelocity();
            UpdatePosition();
            TriggerIddleInterrupter();
        }

        private void UpdateVelocity()
        {
            if (NextPoint != null && DetectedObstacle == null)
            {
                // Eases toward 1 over about a second but drops to 0 at once when blocked or when
                // no next point is allowed.
                Velocity = Mathf.SmoothDamp(Velocity, 1f, ref _smoothVelocity, 1f);
            }
            else
            {
                Velocity = 0f;
            }
            Controller.SetBool("Move", Velocity > 0.8f);
        }

        /// <summary>
        /// Motion is all-or-nothing: above 0.8 the pedestrian moves at the full maxMoveSpeed, for
        /// example 2 × 0.0167 ≈ 0.033 per frame at 60 fps. A point counts as reached within 1 unit,
        /// since the squared distance is below 1.
        /// </summary>
        private void UpdatePosition()
        {
            // Movement runs in Update, so it is scaled by the frame's time.
            PedestrianRigidbody.position += Velocity > 0.8f != true ? Vector3.zero : Forward * Time.deltaTime * maxMoveSpeed;
            PedestrianPosition = PedestrianTransform.position;
            if (NextPoint != null && Vector3.SqrMagnitude(PedestrianPosition - NextPoint.cachedGlobalPosition) < 1)
            {
                CurrentPoint = NextPoint;
                NextPoint = null;
                GetNextPoint();
            }
            else if(NextPoint == null)
            {
                GetNextPoint();
            }
        }

        private void GetNextPoint()
        {
            // Treats pointId as the point's index in its group's points list.
            if (CurrentGroup.points.Count > CurrentPoint.pointId + 1)
            {
                NextPoint = CurrentGroup.points[CurrentPoint.pointId + 1];
            }
            else if (CurrentGroup.NextGroups.Count > 0)
            {
                // The random successor is kept in NextGroup until entry is allowed. While it is
                // blocked NextPoint stays null, Velocity is 0, and the check repeats every frame.
                if(NextGroup == -1)
                {
                    NextGroup = UnityEngine.Random.Range(0, CurrentGroup.NextGroups.Count);
                }
                TrafficLineGroup nextGroup = CurrentGroup.NextGroups[NextGroup].group;
                // Entry is allowed with no crossing, an always-green crossing, a None or Simple
                // pavement connection, or a move between pavement and connector. A
                // connector-to-connector move additionally needs a green light on the incoming
                // side.
                if(CurrentGroup.crossing == null || CurrentGroup.crossing.AllwaysGreen || CurrentGroup.crossing.pavementConnectionType == PavementConnectionType.None ||
                    CurrentGroup.crossing.pavementConnectionType == PavementConnectionType.Simple ||
                    CurrentGroup.pointType == PointType.Pavement && nextGroup.pointType == PointType.PavementConnector ||
                    CurrentGroup.pointType == PointType.PavementConnector && nextGroup.pointType == PointType.Pavement ||
                    CurrentGroup.pointType == PointType.PavementConnector && nextGroup.pointType == PointType.PavementConnector && (CurrentGroup.crossing.AllwaysGreen || CurrentGroup.crossing.lightsStates[(int)CurrentGroup.incomingSide] == TrafficCrossing.LightState.Green))
                {
                    NextGroup = -1;
                    CurrentGroup.ObjectsOnGroup--;
                    CurrentGroup = nextGroup;
                    CurrentGroup.ObjectsOnGroup++;
                    NextPoint = CurrentGroup.points[0];
                }
            }
            else
            {
                // Dead end: the pedestrian is removed only after being unseen for more than 3
                // seconds.
                if(!Visible && GameManager.Instance.ElapsedTime - InvisibleStartTime > 3f)
                {
                    PedestrianManager.Instance.DisablePedestrian(this);
                }
            }
        }

        private void TriggerIddleInterrupter()
        {
            // Checked every idle frame: Fear takes priority, then Phone has a 1 in 1000 chance,
            // and LookAway gets its own 1 in 1000 roll only when Phone's roll fails.
            if(Controller.GetCurrentAnimatorStateInfo(0).fullPathHash == IdleState)
            {
                if(DetectedPedestrian != null && DetectedPedestrian.Crashed)
                {
                    Controller.SetTrigger("Fear");
                }
                else if (Random.Range(0, 1000) < 1)
                {
                    Controller.SetTrigger("Phone");
                }
                else if(Random.Range(0, 1000) < 1)
                {
                    Controller.SetTrigger("LookAway");
                }
            }
        }

        private void GetNearObjects()
        {
            _framesCount++;
            if(_framesCount % _framesPerRaycast != 0)
            {
                return;
            }
            // A radius-1 sphere cast up to 5 units ahead, ignoring triggers; the result holds
            // until the next cast.
            if (Physics.SphereCast(PedestrianPosition, 1f, Forward, out _hit, 5, detectionLayers, QueryTriggerInteraction.Ignore))
            {
                DetectedObstacle = _hit.transform.gameObject;
            }
            else
            {
                DetectedObstacle = null;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Layer masks are bit fields, so layer 8 tests bit 256. A hit from the other crash
            // layer switches straight to ragdoll; a player hit marks the pedestrian crashed and
            // starts a CruelCrash instead.
            if( ((1 << other.gameObject.layer) & otherCrashLayer.value) != 0 && !Crashed)
            {
                Crashed = true;
                SetRagdoll();
               
            }
            else if(((1 << other.gameObject.layer) & playerCrashLayer.value) != 0 && !Crashed)
            {
                Crashed = true;
                GameManager.Instance.CallCrashHandling(CrashHandling.CrashContext.CruelCrash);
            }
        }
    }
}

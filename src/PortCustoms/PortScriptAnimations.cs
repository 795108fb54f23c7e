/*
 * Moves or rotates its transform along one local axis between startingValue and desiredValue,
 * where desiredValue is startingValue plus distanceToCover, negated when invertDirection is set.
 * TriggerStartGateAnimation and TriggerCloseGateAnimation start a MoveGate coroutine for the
 * opening or closing run; each cancels the previous run and raises AnimationStarted and
 * AnimationEnded. With isRandomMoving, RandomTimeAnimator repeatedly picks a random delay,
 * distance and sign and starts a new move from the present value. The hidden public fields are the
 * state a rewind recorder reads and writes back through the SetValues overloads, after which
 * PlayAnimationAfterRewind resumes movement.
 */
using UnityEngine;
using System.Collections;
using System;
using ParkingGame.Gameplay;

namespace PortCustoms
{
    public class PortScriptAnimations : MonoBehaviour
    {
        public event Action AnimationStarted;
        public event Action AnimationEnded;

        private void OnAnimationStarted()
        {
            if (AnimationStarted != null)
                AnimationStarted();
        }

        private void OnAnimationEnded()
        {
            if (AnimationEnded != null)
                AnimationEnded();
        }

        Transform myTransform;

        /// <summary>
        /// Local values from Awake. Every frame's pose is rebuilt from these, so the axes not
        /// animated keep their Awake values.
        /// </summary>
        Vector3 originalPosition;
        Vector3 originalRotation;

        public PortAnimationTransformType transformType;
        public PortAnimationAxis axisToMoveIn = PortAnimationAxis.Z;
        /// <summary>
        /// Fraction of the full range covered per second; at 0.2 a full move takes about 5 seconds.
        /// </summary>
        [Range(0.01f, 1f)]
        public float animationSpeed = 0.2f;

        public bool invertDirection;
        /// <summary>
        /// In random mode this is also the upper bound of a random move's length.
        /// </summary>
        public float distanceToCover;

        [HeaderAttribute("Random move settings")]
        public bool isRandomMoving = false;
        public float minDistanceToCover;

        public float minTimeBetweenAnimations;
        public float maxTimeBetweenAnimations;

        /// <summary>
        /// Handles to running coroutines, kept so they can be stopped; null when nothing of that
        /// kind runs.
        /// </summary>
        IEnumerator animationCoroutine;
        IEnumerator randomCoroutine;

        /// <summary>
        /// Start of the current range: opening moves go from here to desiredValue, and closing
        /// moves go back.
        /// </summary>
        [HideInInspector]
        public float startingValue;
        [HideInInspector]
        public float currentValue;
        [HideInInspector]
        public float desiredValue;
        [HideInInspector]
        public bool isAnimating = false;
        [HideInInspector]
        public bool isPlayingCloseAnimation = false;
        /// <summary>
        /// When true, PlayAnimationAfterRewind does nothing and an owning component drives the
        /// moves.
        /// </summary>
        [HideInInspector]
        public bool externalControl = false;

        void Awake()
        {
            myTransform = this.transform;
            originalPosition = myTransform.localPosition;
            originalRotation = myTransform.localEulerAngles;
            // Needs originalPosition and originalRotation, which are set just above.
            CalculateDesiredValues();
        }

        void Start()
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameRestart += HandleGameRestart;
                GameManager.Instance.GameStarted += HandleGameStarted;
            }
        }

        void OnDestroy()
        {
            TriggerStopWaitForRandTime();
            TriggerStopGateAnimation();
            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameRestart -= HandleGameRestart;
                GameManager.Instance.GameStarted -= HandleGameStarted;
            }
        }

        /// <summary>
        /// Restores the Awake pose and stops both coroutines before recomputing the range from that
        /// pose.
        /// </summary>
        void HandleGameRestart()
        {
            myTransform.localPosition = originalPosition;
            myTransform.localEulerAngles = originalRotation;
            if (invertDirection)
            {
                distanceToCover *= -1;
            }
            TriggerStopGateAnimation();
            TriggerStopWaitForRandTime();
            isAnimating = false;
            isPlayingCloseAnimation = false;
            CalculateDesiredValues();
        }

        void HandleGameStarted()
        {
            if (isRandomMoving)
            {
                randomCoroutine = RandomTimeAnimator();
                StartCoroutine(randomCoroutine);
            }
        }

        /// <summary>
        /// Picks the starting value from the axis and transform type, then derives the target. An
        /// original z of 2 with distanceToCover 3 gives a range of 2 to 5; with invertDirection the
        /// field is negated in place and the range is 2 to -1. An enum value not listed leaves
        /// startingValue unchanged.
        /// </summary>
        void CalculateDesiredValues()
        {
            switch (axisToMoveIn)
            {
                case PortAnimationAxis.X:
                    switch (transformType)
                    {
                        case PortAnimationTransformType.Position:
                            this.startingValue = originalPosition.x;
                            break;
                        case PortAnimationTransformType.Rotation:
                            this.startingValue = originalRotation.x;
                            break;
                        default:
                            break;
                    }
                    break;
                case PortAnimationAxis.Y:
                    switch (transformType)
                    {
                        case PortAnimationTransformType.Position:
                            this.startingValue = originalPosition.y;
                            break;
                        case PortAnimationTransformType.Rotation:
                            this.startingValue = originalRotation.y;

                            break;
                        default:
                            break;
                    }
                    break;
                case PortAnimationAxis.Z:
                    switch (transformType)
                    {
                        case PortAnimationTransformType.Position:
                            this.startingValue = originalPosition.z;
                            break;
                        case PortAnimationTransformType.Rotation:
                            this.startingValue = originalRotation.z;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            if (invertDirection)
            {
                distanceToCover *= -1;
            }
            currentValue = startingValue;
            desiredValue = currentValue + distanceToCover;
        }

        void SetProperValueOnAxis()
        {
            switch (transformType)
            {
                case PortAnimationTransformType.Position:
                    SetPosition();
                    break;
                case PortAnimationTransformType.Rotation:
                    SetRotation();
                    break;
                default:
                    break;
            }
        }

        void SetPosition()
        {
            Vector3 myPosition = originalPosition;
            switch (axisToMoveIn)
            {
                case PortAnimationAxis.X:
                    myPosition.x = currentValue;
                    break;
                case PortAnimationAxis.Y:
                    myPosition.y = currentValue;
                    break;
                case PortAnimationAxis.Z:
                    myPosition.z = currentValue;
                    break;
                default:
                    break;
            }
            myTransform.localPosition = myPosition;
        }

        void SetRotation()
        {
            Vector3 myRotation = originalRotation;
            switch (axisToMoveIn)
            {
                case PortAnimationAxis.X:
                    myRotation.x = currentValue;
                    break;
                case PortAnimationAxis.Y:
                    myRotation.y = currentValue;
                    break;
                case PortAnimationAxis.Z:
                    myRotation.z = currentValue;
                    break;
                default:
                    break;
            }
            // The rotation values are Euler angles in degrees.
            myTransform.localRotation = Quaternion.Euler(myRotation);
        }

        /// <summary>
        /// Resumes after a rewind from the restored flags: a run that was closing closes, one that
        /// was opening opens, and an idle object in random mode starts a new wait.
        /// </summary>
        public void PlayAnimationAfterRewind()
        {
            if (!externalControl)
            {
                if (isAnimating)
                {
                    if (isPlayingCloseAnimation)
                    {
                        TriggerCloseGateAnimation();
                    }
                    else
                    {
                        TriggerStartGateAnimation();
                    }
                }
                else
                {
                    if (isRandomMoving)
                    {
                        randomCoroutine = RandomTimeAnimator();
                        StartCoroutine(randomCoroutine);
                    }
                }
            }
        }

        /// <summary>
        /// Rewind path with no following record: stops any running coroutine, sets the fields, then
        /// applies currentValue to the transform. currentValue is blended from the recorded value
        /// toward the value the component already holds; at progress 0 it equals the recorded
        /// value.
        /// </summary>
        public void SetValues(float sV, float cV, float dV, bool iA, bool iC, float interpolationProgress)
        {
            startingValue = sV;
            currentValue = Mathf.Lerp(cV, currentValue, interpolationProgress);
            desiredValue = dV;
            isAnimating = iA;
            isPlayingCloseAnimation = iC;
            SetValues();
        }

        /// <summary>
        /// Rewind path between two records: currentValue is interpolated between them, so 2 and 4
        /// at progress 0.25 give 2.5. The other values come from the first record.
        /// </summary>
        public void SetValues(float sV, float cV, float dV, float nSV, float nCV, float nDV, bool iA, bool iC, float interpolationProgress)
        {
            startingValue = sV;
            currentValue = Mathf.Lerp(cV, nCV, interpolationProgress);
            desiredValue = dV;
            isAnimating = iA;
            isPlayingCloseAnimation = iC;
            SetValues();
        }

        /// <summary>
        /// Stopping both coroutines first keeps a running move from overwriting the pose applied
        /// here.
        /// </summary>
        void SetValues()
        {
            TriggerStopWaitForRandTime();
            TriggerStopGateAnimation();
            SetProperValueOnAxis();
        }

        /// <summary>
        /// Picks the delay, length and sign up front, then waits. It gives up if a move started
        /// meanwhile; otherwise the new move starts at the present value.
        /// </summary>
        IEnumerator RandomTimeAnimator()
        {
            var timeToWait = UnityEngine.Random.Range(minTimeBetweenAnimations, maxTimeBetweenAnimations);
            var rangeToMove = UnityEngine.Random.Range(minDistanceToCover, distanceToCover);
            // Integer Range excludes 2, so this is -1 or 1 with equal odds.
            var direction = UnityEngine.Random.Range(0, 2) < 1 ? -1 : 1;

            yield return new WaitForSeconds(timeToWait);

            if (isAnimating)
            {
                randomCoroutine = null;
                yield break;
            }

            startingValue = currentValue;
            desiredValue = currentValue + (rangeToMove * direction);

            if (transformType == PortAnimationTransformType.Rotation)
            {
                // Keeps rotation targets inside ±180 by going the other way: a current value of
                // 170, length 20 and sign +1 give 190, so the target becomes 150.
                if (desiredValue > 180 || desiredValue < -180)
                {
                    desiredValue = currentValue - (rangeToMove * direction);
                }
            }
            TriggerStartGateAnimation();
        }

        /// <summary>
        /// Starts progress at the share of the range already covered, so a reversed or restarted
        /// move carries on from the present pose. Begin 2, target 5 and current 3.5 give 0.5.
        /// </summary>
        IEnumerator MoveGate(float beginValue, float valueToMoveTo)
        {
            float progress = 0f;
            var totalRange = Mathf.Abs(beginValue - valueToMoveTo);
            var currentRange = Mathf.Abs(currentValue - beginValue);
            progress = currentRange / totalRange;

            isAnimating = true;
            OnAnimationStarted();
            while (progress < 1f)
            {
                yield return new WaitForEndOfFrame();
                // Frame-rate independent: progress grows by animationSpeed per second.
                progress += (Time.deltaTime) * animationSpeed;
                // Any progress above 0.99 becomes 1, so the last step lands exactly on
                // valueToMoveTo.
                if (0.99 < progress)
                {
                    progress = 1;
                }
                currentValue = Mathf.Lerp(beginValue, valueToMoveTo, progress);
                SetProperValueOnAxis();
            }
            // Random mode chains itself: each finished move schedules the next wait.
            if (isRandomMoving)
            {
                TriggerStopWaitForRandTime();
                randomCoroutine = RandomTimeAnimator();
                StartCoroutine(randomCoroutine);
            }
            // Listeners run while isAnimating is still true and animationCoroutine is still set.
            OnAnimationEnded();
            animationCoroutine = null;
            isAnimating = false;
            isPlayingCloseAnimation = false;
        }

        public void TriggerStartGateAnimation()
        {
            // Cancels any running move so only one coroutine drives the transform.
            TriggerStopGateAnimation();
            animationCoroutine = MoveGate(startingValue, desiredValue);
            StartCoroutine(animationCoroutine);
        }

        public void TriggerCloseGateAnimation()
        {
            TriggerStopGateAnimation();
            isPlayingCloseAnimation = true;
            // Runs the range backwards; MoveGate clears isPlayingCloseAnimation when done.
            animationCoroutine = MoveGate(desiredValue, startingValue);
            StartCoroutine(animationCoroutine);
        }

        void TriggerStopGateAnimation()
        {
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
            }
            animationCoroutine = null;
        }

        void TriggerStopWaitForRandTime()
        {
            if (randomCoroutine != null)
            {
                StopCoroutine(randomCoroutine);
            }
            randomCoroutine = null;
        }
    }
}

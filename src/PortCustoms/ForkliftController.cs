/*
 * Runs a two-stage lift sequence on a car by chaining a crate animation and a gate-style
 * PortScriptAnimations through their AnimationEnded events, in an order set by isLifted. The
 * controller's own AnimationStarted and AnimationEnded bracket the whole sequence. While the
 * sequence runs, the parent Drivetrain's wheels are blocked and LiftCameraController is active.
 * The controller also hides its child meshes while the camera is in cabin view. Start must find
 * both animations, either in the inspector fields or on the same object, or the component disables
 * itself and StartForklift must not be used.
 */
using UnityEngine;
using System;
using ParkingGame.Gameplay;
using ParkingGame.Cameras;

namespace PortCustoms
{
    public class ForkliftController : MonoBehaviour
    {
        public event Action AnimationStarted;
        public event Action AnimationEnded;

        public PortScriptAnimations forkliftAnimation;
        public CrateAnimation crateAnimation;
        public CarController carController;
        /// <summary>
        /// Found on a parent in Start and written by StartForklift and OnAnimationEnded, so a
        /// Drivetrain must exist above this object.
        /// </summary>
        Drivetrain carDrivetrain;
        /// <summary>
        /// Flipped once at the end of every full sequence; it picks which branch each handler below
        /// takes.
        /// </summary>
        public bool isLifted;
        public bool isAnimating;
        /// <summary>
        /// Filled in Start only when CameraSettingsManager exists, which is also the only case
        /// where the camera handler gets subscribed.
        /// </summary>
        MeshRenderer[] meshRendererList;
        /// <summary>
        /// Set when the cabin view hid the meshes, so leaving cabin view re-enables them only once.
        /// </summary>
        bool hidden;

        void OnAnimationStarted()
        {
            LiftCameraController.IsActive = true;
            if (AnimationStarted != null)
            {
                AnimationStarted();
            }
        }

        void OnAnimationEnded()
        {
            isAnimating = false;
            LiftCameraController.IsActive = false;
            carDrivetrain.blockWheels = false;
            // Toggling at the end keeps isLifted describing the state the sequence began from,
            // which the two handlers rely on to route each step.
            isLifted = !isLifted;
            if (AnimationEnded != null)
            {
                AnimationEnded();
            }
        }

        /// <summary>
        /// Second step when lifting (the crate has faded in, so open the gate); final step when
        /// lowering (the crate has faded out).
        /// </summary>
        void HandleCrateAnimationEnded()
        {
            if (isLifted)
            {
                OnAnimationEnded();
            }
            else
            {
                forkliftAnimation.TriggerStartGateAnimation();
            }
        }

        /// <summary>
        /// Final step when lifting; middle step when lowering, where the closed gate hands over to
        /// the crate fade-out.
        /// </summary>
        void HandleForkliftAnimationEnded()
        {
            if (isLifted)
            {
                crateAnimation.TriggerFadeOutAnimation();
            }
            else
            {
                OnAnimationEnded();
            }
        }

        private void CameraSettingsManager_Instance_CameraPositionChanged(RelativeCameraPosition position, CameraType cameraType)
        {
            if (cameraType == CameraType.Cabin)
            {
                foreach (MeshRenderer mesh in meshRendererList)
                {
                    mesh.enabled = false;
                }
                hidden = true;
            }
            else
            {
                if (hidden)
                {
                    foreach (MeshRenderer mesh in meshRendererList)
                    {
                        // hidden is true on this path, so this turns every renderer back on.
                        mesh.enabled = hidden;
                    }
                    hidden = false;
                }
            }
        }

        void HandleGameRestart()
        {

        }

        void HandleLevelLoaded()
        {
            CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Back);
        }

        void Start()
        {
            if (forkliftAnimation == null)
            {
                // look for animations on attached object
                forkliftAnimation = GetComponent<PortScriptAnimations>();
            }
            if (crateAnimation == null)
            {
                // look for animations on atttached object
                crateAnimation = GetComponent<CrateAnimation>();
            }

            if (forkliftAnimation == null || crateAnimation == null)
            {
                Debug.LogError("Forklift controller attached to object without required animations!");
                this.enabled = false;
                return;
            }
            carDrivetrain = transform.GetComponentInParent<Drivetrain>();
            carController = GetComponentInParent<CarController>();
            // Hands gate timing to this controller, so the animation's own
            // PlayAnimationAfterRewind does nothing.
            forkliftAnimation.externalControl = true;
            crateAnimation.AnimationEnded += HandleCrateAnimationEnded;
            forkliftAnimation.AnimationEnded += HandleForkliftAnimationEnded;
            if (GameManager.Instance != null)
                GameManager.Instance.LevelLoaded += HandleLevelLoaded;
            if (CameraSettingsManager.Instance != null)
            {
                GetChildrenComponents();
                CameraSettingsManager.Instance.CameraPositionChanged += CameraSettingsManager_Instance_CameraPositionChanged;
            }
        }

        void GetChildrenComponents()
        {
            meshRendererList = transform.GetComponentsInChildren<MeshRenderer>();
        }

        void OnDestroy()
        {
            if (forkliftAnimation != null)
                forkliftAnimation.AnimationEnded -= HandleForkliftAnimationEnded;
            if (crateAnimation != null)
                crateAnimation.AnimationEnded -= HandleCrateAnimationEnded;
            if (GameManager.Instance != null)
                GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
            if (CameraSettingsManager.Instance != null)
                CameraSettingsManager.Instance.CameraPositionChanged -= CameraSettingsManager_Instance_CameraPositionChanged;
        }

        /// <summary>
        /// Trace from isLifted false: the crate fades in, the crate handler opens the gate, the
        /// forklift handler ends the sequence, and isLifted becomes true. From true: the gate
        /// closes, the forklift handler fades the crate out, the crate handler ends the sequence,
        /// and isLifted becomes false.
        /// </summary>
        public void StartForklift()
        {
            isAnimating = true;
            carDrivetrain.blockWheels = true;
            OnAnimationStarted();
            if (isLifted)
            {
                forkliftAnimation.TriggerCloseGateAnimation();
            }
            else
            {
                crateAnimation.TriggerFadeInAnimation();
            }
        }

        /// <summary>
        /// Overwrites both flags directly, starting or stopping nothing and leaving the wheels and
        /// camera as they are.
        /// </summary>
        public void SetValues(bool iL, bool iA)
        {
            isLifted = iL;
            isAnimating = iA;
        }
    }
}

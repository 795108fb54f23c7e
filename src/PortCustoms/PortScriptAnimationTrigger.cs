/*
 * Opens and closes the gates of every PortScriptAnimations under this object, depending on whether
 * a vehicle or traffic car stands in a box. The box is read once from the BoxCollider in Awake and
 * the collider is then disabled, so presence is found by a physics overlap query that a coroutine
 * polls, not by trigger events. Polling runs from GameStarted until GameFinished, restart or level
 * load. triggered records whether the gates were last opened, so each open or close is sent once
 * per change.
 */
using UnityEngine;
using System.Collections;
using Performance;
using ParkingGame.Gameplay;

namespace PortCustoms
{
    public class PortScriptAnimationTrigger : MonoBehaviour
    {
        private PortScriptAnimations[] myAnimations;
        private Vector3 boxCenter;
        private Vector3 boxSize;
        /// <summary>
        /// Sized 1, so the overlap query reports at most one hit and the count is only ever 0 or 1.
        /// </summary>
        private Collider[] results;

        private IEnumerator checkCarsCoroutine;
        private int layerMask;
        private int numberOfCollidersInTrigger;
        private bool triggered;
        /// <summary>
        /// Seconds between polls: 1, or 1.5 on devices at or below Medium_Slow.
        /// </summary>
        private float waitFor = 1;

        void Awake()
        {
            if (myAnimations == null)
            {
                myAnimations = GetComponentsInChildren<PortScriptAnimations>();
            }
            if (myAnimations == null)
            {
                Destroy(this);
            }
            results = new Collider[1];
            var boxCollider = GetComponent<BoxCollider>();
            // Computed once in world space, so the query box stays where the object was at Awake
            // even if the object moves later.
            boxCenter = transform.TransformPoint(boxCollider.center);
            // Half extents, as OverlapBox expects: a collider of size (4,2,6) on a unit-scaled
            // object gives (2,1,3).
            boxSize = Vector3.Scale(boxCollider.size, transform.lossyScale) * 0.5f;
            layerMask = LayerMask.GetMask(new string[]{"TrafficCar", "Vehicle"});
            // Disabled so the collider no longer takes part in physics; only the query below uses
            // its shape.
            boxCollider.enabled = false;
        }

        void Start()
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameRestart += GameManager_Instance_HandleGameRestart;
                GameManager.Instance.LevelLoaded += GameManager_Instance_HandleGameRestart;
                GameManager.Instance.GameStarted += GameManager_Instance_GameStarted;
                GameManager.Instance.GameFinished += GameManager_Instance_GameFinished;
                GameManager.Instance.GameStateChanged += GameManager_Instance_GameStateChanged;
            }
            if (DevicePerformance.Instance != null &&
                DevicePerformance.Instance.ClassSlowerEqual(DevicePerformanceClass.Medium_Slow))
            {
                waitFor = 1.5f;
            }
        }

        private void GameManager_Instance_GameStateChanged(GameState gameState)
        {
            // Clears state without stopping polling, so the gates reopen on the next poll that
            // finds a car.
            if (gameState == GameState.CheckingContinue)
            {
                numberOfCollidersInTrigger = 0;
                triggered = false;
            }
        }

        void GameManager_Instance_HandleGameRestart()
        {
            numberOfCollidersInTrigger = 0;
            triggered = false;
            // Also stops polling until the next GameStarted starts it again.
            GameManager_Instance_GameFinished();
        }

        void GameManager_Instance_GameFinished()
        {
            // stop controller updates
            if (checkCarsCoroutine != null)
            {
                StopCoroutine(checkCarsCoroutine);
                checkCarsCoroutine = null;
            }
        }

        void GameManager_Instance_GameStarted()
        {
            // The guard keeps a second GameStarted from running two polling loops.
            if (checkCarsCoroutine == null)
            {
                checkCarsCoroutine = CheckIfCarsInTrigger();
                StartCoroutine(checkCarsCoroutine);
            }
        }

        /// <summary>
        /// Opens when not yet triggered and a car is present, and closes when triggered and the box
        /// is empty; every other combination changes nothing.
        /// </summary>
        void TriggerRightAnimation()
        {
            if (!triggered)
            {
                if (numberOfCollidersInTrigger == 1)
                {
                    var count = myAnimations.Length;
                    for (int i = 0; i < count; i++)
                    {
                        myAnimations[i].TriggerStartGateAnimation();
                    }
                    triggered = true;
                }
            }
            else
            {
                if (numberOfCollidersInTrigger == 0)
                {
                    var count = myAnimations.Length;
                    for (int i = 0; i < count; i++)
                    {
                        myAnimations[i].TriggerCloseGateAnimation();
                    }
                    triggered = false;
                }

            }
        }

        IEnumerator CheckIfCarsInTrigger()
        {
            while (true)
            {
                numberOfCollidersInTrigger = Physics.OverlapBoxNonAlloc(boxCenter, boxSize, results, transform.rotation, layerMask);
                TriggerRightAnimation();
                yield return new WaitForSeconds(waitFor);
            }
        }

        void OnDestroy()
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameRestart -= GameManager_Instance_HandleGameRestart;
                GameManager.Instance.LevelLoaded -= GameManager_Instance_HandleGameRestart;
                GameManager.Instance.GameStarted -= GameManager_Instance_GameStarted;
                GameManager.Instance.GameFinished -= GameManager_Instance_GameFinished;
                GameManager.Instance.GameStateChanged -= GameManager_Instance_GameStateChanged;
            }
        }

        /// <summary>
        /// Sets the count that TriggerRightAnimation compares; the polling loop overwrites it on
        /// its next pass.
        /// </summary>
        public void SetValues(int countOfColliders)
        {
            this.numberOfCollidersInTrigger = countOfColliders;
        }
    }
}

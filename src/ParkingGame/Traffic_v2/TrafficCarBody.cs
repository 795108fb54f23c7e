/*
 * Tracks whether the car's renderer is on screen and disables a crashed car once it has been off
 * screen for invisibleTime seconds of game time. _saveTime means the off-screen timer is not
 * running; becoming visible again re-arms it and cancels the pending despawn.
 */
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public class TrafficCarBody : MonoBehaviour
    {
        private TrafficCarBehaviour _car;
        public bool visible;
        public bool despawnAfterCrash = true;
        public float invisibleTime = 3f;

        private bool _saveTime = true;
        private float _invisibleStartTime = 1000f;

        private void Awake()
        {
            _car = GetComponentInParent<TrafficCarBehaviour>();
        }

        private void OnBecameVisible()
        {
            visible = true;
            _saveTime = true;
        }

        private void OnBecameInvisible()
        {
            visible = false;

            // Starts the timer once per off-screen stretch.
            if (_car.Crashed && despawnAfterCrash && _saveTime)
            {
                _saveTime = false;
                _invisibleStartTime = GameManager.Instance.ElapsedTime;
            }
        }

        private void Update()
        {
            // A car that crashes while already off screen starts its off-screen time here.
            if (_car.Crashed && despawnAfterCrash && !visible && _saveTime)
            {
                _saveTime = false;
                _invisibleStartTime = GameManager.Instance.ElapsedTime;
            }

            if (_car.Crashed && despawnAfterCrash &&
                GameManager.Instance.ElapsedTime >= _invisibleStartTime + invisibleTime && !_saveTime)
            {
                TrafficManager.Instance.DisableVehicle(_car, true);
            }
        }
    }
}

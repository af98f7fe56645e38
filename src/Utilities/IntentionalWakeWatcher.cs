/*
 * Watches this transform's position in FixedUpdate. It raises OnIntentionalStateChanged(true) once
 * the object has moved wakeThresholdDistance from where tracking began, and (false) once it has
 * stayed within idleMovementThreshold of its last moving position for idleTimeSeconds. After a
 * false event, tracking restarts from the current position. Disabling while awake also fires
 * false, except during quit or scene unload.
 */
using System;
using UnityEngine;

namespace LorroRa.Utilities
{

    public class IntentionalWakeWatcher : MonoBehaviour
    {
        [Header("Wake Settings")]
        [Tooltip("Distance in meters the controller must move to trigger a wake event.")]
        public float wakeThresholdDistance = 0.1f;

        [Header("Sleep Settings")]
        [Tooltip("Seconds the controller must remain still to trigger a sleep event.")]
        public float idleTimeSeconds = 3f;

        [Tooltip("Movements smaller than this distance (in meters) are considered 'stillness'.")]
        public float idleMovementThreshold = 0.03f;

        private bool _isQuitting = false, _hasFiredWake = false;
        private Vector3 _startPosition, _lastMovedPosition;
        private float _idleTimer;

        /// <summary>
        /// Fires with 'true' when tracking starts, and 'false' when tracking stops.
        /// </summary>
        public event Action<bool> OnIntentionalStateChanged;

        private void OnEnable()
        {
            ResetTracking();
        }

        private void FixedUpdate()
        {
            if (!_hasFiredWake)
            {
                // Check for Wake Up
                if (Vector3.Distance(_startPosition, transform.position) >= wakeThresholdDistance)
                {
                    // Idle measurement starts from the wake position, with the timer at zero.
                    _hasFiredWake = true;
                    _lastMovedPosition = transform.position;
                    _idleTimer = 0f;

                    OnIntentionalStateChanged?.Invoke(true);
                }
            }
            else
            {
                // Check for Sleep
                if (Vector3.Distance(_lastMovedPosition, transform.position) >= idleMovementThreshold)
                {
                    // Slow drift still counts, because _lastMovedPosition only moves here: with a
                    // threshold of 0.03, steps of 0.01 reach 0.03 after three steps and restart
                    // the timer.
                    _idleTimer = 0f;
                    _lastMovedPosition = transform.position;
                }
                else
                {
                    // With a fixed step of 0.02 s and idleTimeSeconds of 3, this takes 150 still
                    // steps.
                    _idleTimer += Time.fixedDeltaTime;

                    if (_idleTimer >= idleTimeSeconds)
                    {
                        // Timeout reached! 

                        // 3. Fire False event
                        OnIntentionalStateChanged?.Invoke(false);

                        // 4. Reset to look for the next wake event
                        ResetTracking();
                    }
                }
            }
        }

        /// <summary>
        /// Wake distance is measured from wherever the object is when this runs.
        /// </summary>
        private void ResetTracking()
        {
            _hasFiredWake = false;
            _startPosition = transform.position;
            _idleTimer = 0f;
        }
        private void OnDisable()
        {
            if (_isQuitting)
                return;

            if (!this.gameObject.scene.isLoaded)
                return;

            // Fires false only after a true, so listeners never get a stray false from this path.
            if (_hasFiredWake)
            {
                OnIntentionalStateChanged?.Invoke(false);
                ResetTracking();
            }
        }

        private void OnApplicationQuit()
        {
            // Lets OnDisable stay silent during shutdown.
            _isQuitting = true;
        }


    }
}

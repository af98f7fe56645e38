using UnityEngine;
using UnityEngine.Events;

namespace LorroRa.Utilities
{
    /// <summary>
    /// A component that counts consecutive button presses and triggers an event 
    /// when a target count is reached within a specific time frame.
    /// </summary>
    public class MultiPressTrigger : MonoBehaviour
    {
        [Header("Press Settings")]
        [Tooltip("Number of presses required to trigger the event.")]
        [SerializeField] private int requiredPresses = 5;

        [Tooltip("Time allowed (either between presses, or total time, depending on the toggle below).")]
        [SerializeField] private float timeWindow = 1.0f;

        [Tooltip("FALSE = Timer resets on every press.\nTRUE = Timer starts on the first press and does not reset.")]
        [SerializeField] private bool useTotalTimeWindow = false;

        [Header("Events")]
        [Tooltip("The event invoked when the required number of presses is reached.")]
        [SerializeField] private UnityEvent onTargetReached;

        private int _countPressed = 0;
        private BoolTimer _boolTimer;

        /// <summary>
        /// Starts disabled so FixedUpdate does not run until the first press.
        /// </summary>
        private void Start()
        {
            _boolTimer = default;
            this.enabled = false;
        }

        /// <summary>
        /// Call this method to register a press (e.g. from a Slider's onValueChanged event).
        /// </summary>
        public void RegisterPress()
        {
            // Enabling turns on the expiry check in FixedUpdate.
            this.enabled = true;

            // Logic to set the timer
            if (_countPressed == 0 || !useTotalTimeWindow)
            {
                // If this is the first press OR we are resetting on every press:
                // Set a new timeout.
                _boolTimer.Set(timeWindow, true);
            }
            // If useTotalTimeWindow is true and this is NOT the first press:
            // We do absolutely nothing to the timer. It continues to tick down 
            // from when the first press happened.

            _countPressed++;

            // A requiredPresses of 1 or less fires on the first press.
            if (_countPressed >= requiredPresses)
            {
                onTargetReached?.Invoke();
                // Disables again, so an expired timer left behind does nothing.
                ResetTrigger();
            }
        }

        private void FixedUpdate()
        {
            // If the timer expires, reset the count so the user has to start the sequence over.
            if (!_boolTimer.Value)
            {
                ResetTrigger();
            }
        }

        private void ResetTrigger()
        {
            _countPressed = 0;
            this.enabled = false;
        }
    }
}

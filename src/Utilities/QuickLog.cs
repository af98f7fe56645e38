using System;
using UnityEngine;

namespace LorroRa.Utilities
{
    /// <summary>
    /// Allows an event to log a message to the Unity Console, with optional tracking 
    /// for enable/disable state changes.
    /// </summary>
    public class QuickLog : MonoBehaviour
    {
        [Tooltip("The default string to log. Used by the public method and when the object is enabled.")]
        public string primaryMessage = "Default log message";

        [Tooltip("The string to log when the GameObject is disabled (only used if logOnStateChange is true).")]
        public string disabledMessage = "Now disabled";



        // --- Log Level Enum ---
        public LogLevel logLevel;
 
      

        // --- State Tracking Logic ---
        [Header("Advanced: GameObject state tracking")]
        [Tooltip("If enabled, this script will automatically add a DoOn component (if missing) and log state changes.")]
        [SerializeField] private bool _logOnStateChange = false;

        private DoOn _doOnTracker;

        // --- Lifecycle ---

        private void Awake()
        {
            // Read only in Awake. Changing the flag later has no effect.
            if (_logOnStateChange)
            {
                SetupStateTracking();
            }
        }

        private void OnDestroy()
        {
            // Clean up the event subscription if the object is destroyed
            if (_doOnTracker != null)
            {
                _doOnTracker.OnActiveStateChanged -= HandleStateChange;
            }
        }

        // --- Public Logging Method ---

        /// <summary>
        /// Logs the message defined in the primaryMessage field.
        /// This method can be connected to a UnityEvent or other game events.
        /// </summary>
        public void LogPrimaryMessage()
        {
            OutputLog(primaryMessage);
        }

        // --- State Management Methods ---

        private void SetupStateTracking()
        {
            // 1. Get or Add the DoOn component (satisfies the no-update requirement)
            _doOnTracker = GetComponent<DoOn>();
            if (_doOnTracker == null)
            {
                // The added DoOn stays on the object after this component is gone.
                _doOnTracker = gameObject.AddComponent<DoOn>();
            }

            // 2. Subscribe to the event
            _doOnTracker.OnActiveStateChanged += HandleStateChange;
        }

        /// <summary>
        /// DoOn skips disables caused by quitting or unloading, so disabledMessage is not logged
        /// then.
        /// </summary>
        private void HandleStateChange(bool isActive)
        {
            if (isActive)
            {
                // The OnEnable will happen first, logging the primaryMessage
                OutputLog(primaryMessage);
            }
            else
            {
                // The OnDisable will happen second, logging the disabledMessage
                OutputLog(disabledMessage);
            }
        }

        // --- Core Logging Logic ---

        private void OutputLog(string message)
        {
            // Any value outside the enum falls through to a plain Log.
            switch (logLevel)
            {
                case LogLevel.Warning:
                    // The GameObject is passed as context so selecting the console entry
                    // highlights it.
                    Debug.LogWarning(message, this.gameObject);
                    break;

                case LogLevel.Error:
                    Debug.LogError(message, this.gameObject);
                    break;

                case LogLevel.Log:
                default:
                    Debug.Log(message, this.gameObject);
                    break;
            }
        }
    }


    #region Enums

    /// <summary>
    /// Serialized by integer value. Reordering members changes what existing inspector settings
    /// mean.
    /// </summary>
    public enum LogLevel
    {
        Log,
        Warning,
        Error
    }
    #endregion Enums
}

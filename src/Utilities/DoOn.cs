using System;
using UnityEngine;
using UnityEngine.Events;

namespace LorroRa.Utilities
{
    /// <summary>
    /// This function will trigger events after Awake, Start, Enable, Disable, and Destroy; passing the corresponding messages to the specified events.
    /// <para>Note that OnAwake, you do not have access to other scripts yet, that is what OnStart is for; tho it will launch <br/>
    /// after OnAwake has fired.</para>
    /// </summary>
    public class DoOn : MonoBehaviour
    {
        /// <summary>
        /// doOnReEnable fires only on enables after Start, never on the first one.
        /// </summary>
        public UnityEvent doOnAwake, doOnEnable, doOnStart, doOnReEnable, doOnDisable, doOnDestroy;

        /// <summary>
        /// Invoked when the GameObject is enabled or disabled.
        /// Parameter is true if enabled, false if disabled.
        /// </summary>
        public event Action<bool> OnActiveStateChanged;

        // --- State Flags ---
        public bool HasStarted { get; private set; }

        private bool _isQuitting = false;

        // --- Lifecycle Methods ---

        private void Awake()
        {
            // Awake runs even when the component starts disabled, hence the check.
            if (enabled)
                doOnAwake?.Invoke();
        }

        private void OnEnable()
        {
            doOnEnable?.Invoke();
            OnActiveStateChanged?.Invoke(true);

            // OnEnable runs before Start, so HasStarted is still false on the first enable.
            if (HasStarted)
                doOnReEnable?.Invoke();
        }

        private void Start()
        {
            doOnStart?.Invoke();
            HasStarted = true;
        }

        private void OnDisable()
        {
            // Skip invocation if application quit OR the object is no longer in a valid scene.
            if (_isQuitting || !this.gameObject.scene.isLoaded)
                return;

            doOnDisable?.Invoke();
            OnActiveStateChanged?.Invoke(false);
        }

        private void OnDestroy()
        {
            // Skip invocation if application quit OR the object is no longer in a valid scene.
            if (_isQuitting || !this.gameObject.scene.isLoaded)
                return;

            // doOnDestroy fires only if the component is still enabled when destroyed.
            if (enabled)
                doOnDestroy?.Invoke();
        }

        // --- Tracking Application State ---

        private void OnApplicationQuit()
        {
            // OnApplicationQuit runs before the OnDisable and OnDestroy calls at quit, so the flag
            // is set in time.
            _isQuitting = true;
        }
    }
}

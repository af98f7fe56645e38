using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace LorroRa.Utilities
{
    /// <summary>
    /// This function will trigger events when the given input action is performed (pressed) and canceled (released)
    /// </summary>
    public class DoOnInput : MonoBehaviour
    {
        [SerializeField]
        private InputActionReference input;

        [Tooltip("Triggered when the input is performed (pressed)")]
        public UnityEvent doOnInput;


        [Tooltip("If enabled, deactivating the GameObject while the input is held will trigger the Release event.")]
        public bool triggerOnDeactivate;

        [Tooltip("Triggered when the input is canceled (released)")]
        public UnityEvent doOnInputReleased;

        // Local state tracked purely on input events
        private bool isInputHeld = false;

        /// <summary>
        /// This component never enables the action. Performed and canceled only arrive if it is
        /// enabled elsewhere.
        /// </summary>
        private void OnEnable()
        {
            // Releases that happened while disabled were missed, so start out as not held.
            isInputHeld = false; // Reset state when re-enabling
            if (input != null && input.action != null)
            {
                input.action.performed += Do;
                input.action.canceled += DoOnRelease;
            }
        }

        private void OnDisable()
        {
            // Cleanup
            if (input != null && input.action != null)
            {
                // Removes the same handlers added in OnEnable. Swapping the action reference while
                // enabled would leave the old ones attached.
                input.action.performed -= Do;
                input.action.canceled -= DoOnRelease;
            }

            // Optional: If the object is turned off while the button is STILL held down,
            // force the Release event so the system doesn't get stuck in a "dragging" state.
            if (triggerOnDeactivate && isInputHeld)
            {
                doOnInputReleased?.Invoke();
            }

            // Cleared whether or not a release was forced, so the next enable starts clean.
            isInputHeld = false;
        }

        private void Do(InputAction.CallbackContext ctx)
        {
            if (this.enabled)
            {
                // Set before the event so listeners that disable this object trigger the forced
                // release.
                isInputHeld = true;
                doOnInput?.Invoke();
            }
        }

        private void DoOnRelease(InputAction.CallbackContext ctx)
        {
            if (this.enabled)
            {
                isInputHeld = false;
                doOnInputReleased?.Invoke();
            }
        }
    }
}

using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LorroRa.Utilities
{
    /// <summary>
    /// Guarantees a Toggle on this object, so GetComponent in Awake finds one.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class ToggleInverter : MonoBehaviour
    {
        [Tooltip("Fires the opposite of the Toggle's current value")]
        public BoolEvent onInvertedValueChanged;

        private Toggle _myToggle;

        private void Awake()
        {
            _myToggle = GetComponent<Toggle>();

            // Listen to the Toggle's value change directly
            _myToggle.onValueChanged.AddListener(HandleToggleValueChanged);
        }

        private void HandleToggleValueChanged(bool isOn)
        {
            // Fire the event with the INVERSE of the current Toggle State
            // If Toggle is TRUE, we fire FALSE.
            // If Toggle is FALSE, we fire TRUE.
            onInvertedValueChanged.Invoke(!isOn);
        }

        private void OnDestroy()
        {
            if (_myToggle != null)
            {
                _myToggle.onValueChanged.RemoveListener(HandleToggleValueChanged);
            }
        }

        /// <summary>
        /// A concrete serializable subclass is needed for a UnityEvent&lt;bool&gt; to appear in the
        /// inspector.
        /// </summary>
        [Serializable]
        public class BoolEvent : UnityEvent<bool>
        {
        }
    }
}

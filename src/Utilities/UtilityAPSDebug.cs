/*
 * Mirrors the APS debug mode. On Awake, and on every later change, it invokes one of two events
 * and can show or hide a GameObject. It subscribes in Awake and unsubscribes in OnDestroy.
 */
using Welradex;
using UnityEngine;
using UnityEngine.Events;

namespace LorroRa.Utilities
{ 
    public class UtilityAPSDebug : MonoBehaviour
    {

        public UnityEvent IsDebug;       // Invoked when debug is ON
        public UnityEvent IsNotInDebug;  // Invoked when debug is OFF

        [Header("Optional, toggle gameObject based on APS debug state")]
        public GameObject objectToShow;
        public bool showInDebug = true;
        
        private APS _aps;

        void Awake()
        {
            _aps = Singleton<APS>.instance;

            _aps.OnDebugModeChanged += CallEvents;

            CallEvents(_aps.DebugMode);
        }

        void OnDestroy()
        {
            if (_aps != null)
            {
                _aps.OnDebugModeChanged -= CallEvents;
            }
        }

        void CallEvents(bool debugMode)
        {
            if (debugMode)
            {
                IsDebug?.Invoke();
            }
            else
            {
                IsNotInDebug?.Invoke();
            }
            if (objectToShow != null)
            {
                // Active when the debug state matches showInDebug; with showInDebug false, the
                // object shows only outside debug mode.
                objectToShow.SetActive(showInDebug == debugMode);
            }
        }
    }
}

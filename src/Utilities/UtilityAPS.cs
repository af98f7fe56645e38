using Welradex;
using UnityEngine;

namespace LorroRa.Utilities
{
    /// <summary>
    /// Entry points that forward reset and debug-mode calls to the APS singleton.
    /// </summary>
    public class UtilityAPS : MonoBehaviour
    {
        [ContextMenu("ResetAllTools")]
        public void ResetAllTools() => Singleton<APS>.instance.ResetAllTools();

        [ContextMenu("ToggleDebugMode")]
        public void ToggleDebugMode() => Singleton<APS>.instance.ToggleDebugMode();

        public static void SetDebugMode(bool value) => Singleton<APS>.instance.DebugMode = value;
    }
}

/*
 * Turns RecenterTool's feet and head recentering into two parameterless methods that forward to
 * the tool held by APS.
 */
using Welradex;
using UnityEngine;

namespace LorroRa.Scripts.Utilities
{ 
    public class UtilityRecenterAsk : MonoBehaviour
    {
        public void AskRecenterFeetToTarget() => Singleton<APS>.instance.GetTool<RecenterTool>().RecenterFeetToTarget();
        public void AskRecenterHeadToTarget() => Singleton<APS>.instance.GetTool<RecenterTool>().RecenterHeadToTarget();
        
    }
}

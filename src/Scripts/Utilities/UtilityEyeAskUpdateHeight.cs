/*
 * Forwards a parameterless call to ChangeEyeHeight on the EyeHeightTool held by APS.
 */
using Welradex;
using UnityEngine;

namespace LorroRa.Scripts.Utilities
{ 
    public class UtilityEyeAskUpdateHeight : MonoBehaviour
    {
        public void AskUpdateEyeHeight() => Singleton<APS>.instance.GetTool<EyeHeightTool>().ChangeEyeHeight();
    }
}

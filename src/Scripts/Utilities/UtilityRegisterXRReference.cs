/*
 * On Awake, hands this object's transform to RecenterTool under the chosen reference type, so each
 * XR object can register itself with the tool.
 */
using Welradex;
using UnityEngine;

namespace LorroRa.Scripts.Utilities
{ 
    public class UtilityRegisterXRReference : MonoBehaviour
    {

        [SerializeField] private XRReferenceType referenceType;

        void Awake()
        {
            //Register the tranform of the XRRefType to the Tool
            RecenterTool recenterTool = Singleton<APS>.instance.GetTool<RecenterTool>(true);
            if (recenterTool != null)
            {
                recenterTool.RegisterReference(referenceType, transform);
            }
        }
    }
}

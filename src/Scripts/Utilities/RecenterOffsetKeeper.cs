/*
 * On Start, puts the rig back at RecenterTool's saved offset under the current target.
 */
using Welradex;
using UnityEngine;

namespace LorroRa.Scripts.Utilities
{ 
    public class RecenterOffsetKeeper : MonoBehaviour
    {
        void Start()
        {
            Singleton<APS>.instance.GetTool<RecenterTool>().ApplyOffset();
        }
    }
}

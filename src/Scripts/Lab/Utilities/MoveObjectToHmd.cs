/*
 * Moves this object to the headset's world position and rotation, taken from RecenterTool, when
 * MoveToHmd is called or chosen from the context menu. Roll can optionally be removed so the
 * object stays level. Nothing happens if the tool or the headset is missing.
 */
using Welradex;
using LorroRa.Scripts.Utilities;
using UnityEngine;

namespace LorroRa.Scripts.Lab.Utilities
{ 
    public class MoveObjectToHmd : MonoBehaviour
    {
        [SerializeField] private bool enableRoll;
        
        [ContextMenu("MoveToHmd")]
        public void MoveToHmd()
        {
            var recenterTool = Singleton<APS>.instance.GetTool<RecenterTool>(true);
            if (recenterTool != null)
            {
                Transform hmdPose = recenterTool.Headset;
                
                if (hmdPose != null)
                {
                    // Match position and rotation
                    transform.position = hmdPose.position;
                    transform.rotation = hmdPose.rotation;

                    if (!enableRoll)
                    {
                        // Zeroing the Euler z keeps yaw and pitch, so a head tilted 15 degrees
                        // sideways still gives an upright object.
                        Vector3 euler = transform.eulerAngles;
                        euler.z = 0f;
                        transform.eulerAngles = euler;
                    }
                }
            }
            
        }
    }
}

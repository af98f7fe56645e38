/*
 * Holds the user's eye height, 1.5 m until calibrated. ChangeEyeHeight reads it from the headset
 * and then notifies the onCalibrated listeners.
 */
using Welradex;
using System;
using UnityEngine;

namespace LorroRa.Scripts.Utilities
{ 
    public class EyeHeightTool : MonoBehaviour, IAPSTool
    {
        private float _eyeHeight = 1.5f;
        public float EyeHeight => _eyeHeight;

        public Action onCalibrated;

        public void ChangeEyeHeight()
        {
            var recenterTool = Singleton<APS>.instance.GetTool<RecenterTool>();

            Transform headset = recenterTool.Headset;

            if (headset != null)
            {
                // Local Y, so this is the height relative to the headset's parent, not the world
                // height.
                _eyeHeight = headset.localPosition.y;
                Debug.Log("Eye height set to " + _eyeHeight + " meters.");
                onCalibrated?.Invoke();
            }
        }


    }
}

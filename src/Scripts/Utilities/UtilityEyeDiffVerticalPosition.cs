/*
 * Keeps this object's local Y at eye height plus a fixed offset. It updates once at Start and
 * again each time the eye height is recalibrated.
 */
using Welradex;
using UnityEngine;

namespace LorroRa.Scripts.Utilities
{ 
    public class UtilityEyeDiffVerticalPosition : MonoBehaviour
    {
        [SerializeField] private float verticalOffset;
        private EyeHeightTool _eyeHeightTool;

        void Start()
        {
            _eyeHeightTool = Singleton<APS>.instance.GetTool<EyeHeightTool>();

            _eyeHeightTool.onCalibrated += UpdateVerticalOffset;
            UpdateVerticalOffset();
        }

        void OnDestroy()
        {

            if (_eyeHeightTool != null)
            {
                // Unsubscribes so the tool no longer calls back into a destroyed object.
                _eyeHeightTool.onCalibrated -= UpdateVerticalOffset;
            }

        }
        
        public void UpdateVerticalOffset()
        {
            transform.localPosition = new Vector3(transform.localPosition.x, _eyeHeightTool.EyeHeight + verticalOffset, transform.localPosition.z);
        }
    }
}

/*
 * Places this object's local Y at a fraction of the eye height, recomputed at Start and whenever
 * EyeHeightTool reports a calibration; the other axes are kept. If the tool is not found, the
 * object is left as it is.
 */
using Welradex;
using UnityEngine;

namespace LorroRa.Scripts.Utilities
{ 
    public class UtilityEyeProportionalVerticalPosition : MonoBehaviour
    {
        [Tooltip("Position as a percentage of eye height. 1.0 = eyes, 0.0 = feet.")]
        [Range(0f, 1.5f)] [SerializeField] private float heightRatio = 0.8f;

        private EyeHeightTool _eyeHeightTool;

        void Start()
        {
            _eyeHeightTool = Singleton<APS>.instance.GetTool<EyeHeightTool>();
            if (_eyeHeightTool != null)
            {
                _eyeHeightTool.onCalibrated += UpdateVerticalOffset;
                UpdateVerticalOffset();
            }
        }

        void OnDestroy()
        {
            if (_eyeHeightTool != null)
            {
                _eyeHeightTool.onCalibrated -= UpdateVerticalOffset;
            }
        }

        public void UpdateVerticalOffset()
        {
            // An eye height of 1.6 with a ratio of 0.8 gives 1.28; the default height of 1.5 gives
            // 1.2.
            float targetY = _eyeHeightTool.EyeHeight * heightRatio;

            transform.localPosition = new Vector3(transform.localPosition.x, targetY, transform.localPosition.z);
        }
    }
}

using Welradex;
using UnityEngine;

namespace LorroRa.Scripts.Utilities
{ 
    /// <summary>
    /// Holds the XR transforms registered at runtime and moves the rig so the head or the feet land
    /// on the target. The rig's resulting local pose is saved so it can be applied again later.
    /// </summary>
    public class RecenterTool : MonoBehaviour, IAPSTool
    {
        [SerializeField] private Transform targetPosition;
        [SerializeField] private Transform headset;
        [SerializeField] private Transform xrRig;
        [SerializeField] private Transform leftController;
        [SerializeField] private Transform rightController;
        [SerializeField] private Transform eyeGaze;
        
        private Vector3 _savedRigLocalPosition;  // To save the local position
        private Quaternion _savedRigLocalRotation;  // To save the local rotation

        public Transform Headset => headset;
        public Transform LeftController => leftController;
        public Transform RightController => rightController;
        public Transform EyeGaze => eyeGaze;
        public Transform XRRig => xrRig;

        [ContextMenu("Recenter VR Head to Target")]
        public void RecenterHeadToTarget()
        {
            // Parented as for the feet, so the saved local pose is relative to the target, where
            // ApplyOffset puts it back.
            xrRig.SetParent(targetPosition, true);

            // Yaw comes first because rotating the rig moves the head, so the offset below must be
            // measured afterwards.
            ApplyYRotationToRig();
            Vector3 rigPos = xrRig.position;
            Vector3 headPos = headset.position;
            // Vector from the head to the rig origin. Adding it to the target puts the head
            // exactly on the target, height included.
            Vector3 headOffset = rigPos - headPos;

            xrRig.position = targetPosition.position + headOffset;

            SaveRigOffset(); 
        }

        [ContextMenu("Recenter VR Feet to Target")]
        public void RecenterFeetToTarget()
        {
            if (xrRig == null || headset == null || targetPosition == null)
            {
                Debug.LogError("RecenterTool: Missing required references. Ensure XR Rig, Headset, and Target are registered.");
                return;
            }

            // 1. Parent the XR Rig to the Target
            xrRig.SetParent(targetPosition, true);

            // Done after parenting; the rig's world yaw is set, so the target's yaw counts once.
            ApplyYRotationToRig();

            // 2. Calculate Horizontal Correction (ignoring Y axis)
            Vector3 rigPos = xrRig.position;
            Vector3 headPos = headset.position;
            
            // Create a target for where the head should be (X/Z only, but keeping the rig's height so we don't squash it)
            Vector3 desiredHeadPos = new Vector3(headPos.x, xrRig.position.y, headPos.z);
            
            // The offset we need to reverse to center the user on the floor
            Vector3 horizontalOffset = rigPos - desiredHeadPos;

            // Y of the offset is zero, so the rig origin goes to the target height. E.g. rig
            // (0,0,0), head (0.3,1.6,0.2), target (5,1,5) give offset (-0.3,0,-0.2), rig
            // (4.7,1,4.8), and the head ends above the target at (5,2.6,5).
            xrRig.position = targetPosition.position + horizontalOffset;

            SaveRigOffset();
        }

        private void ApplyYRotationToRig()
        {
            // Target yaw minus head yaw, e.g. target 90 and head 30 give the rig 60, so rig and
            // head yaw add back up to 90.
            float targetYaw = targetPosition.rotation.eulerAngles.y;
            float headYaw = headset.localRotation.eulerAngles.y;
            xrRig.rotation = Quaternion.Euler(0, targetYaw - headYaw, 0);
        }

        /// <summary>
        /// Stored relative to the rig's parent at this moment. ApplyOffset and ChangeXRRig reapply
        /// these values.
        /// </summary>
        private void SaveRigOffset()
        {
            _savedRigLocalPosition = xrRig.localPosition;
            _savedRigLocalRotation = xrRig.localRotation;
        }

        // Method to change the rig and target dynamically
        public void ChangeXRRig(Transform newXRRig, Transform newHeadset, Transform newTarget)
        {
            // The new rig is not reparented here, so the saved local pose applies under whatever
            // parent it already has.
            xrRig = newXRRig;
            headset = newHeadset;
            targetPosition = newTarget;
            
            //Reapply local transform that has been saved
            xrRig.localPosition = _savedRigLocalPosition;
            xrRig.localRotation = _savedRigLocalRotation;
        }

        /// <summary>
        /// SetParent keeps the world pose, then the saved local values overwrite it, so the rig
        /// returns to where it sat relative to the target.
        /// </summary>
        public void ApplyOffset()
        {
            //Reset to target
            xrRig.SetParent(targetPosition, true);
            
            //Reapply local transform that has been saved
            xrRig.localPosition = _savedRigLocalPosition;
            xrRig.localRotation = _savedRigLocalRotation;
        }

        public void RegisterReference(XRReferenceType type, Transform referenceTransform)
        {
            // A null transform never clears an already registered reference.
            if (referenceTransform == null)
            {
                Debug.LogWarning($"RecenterTool: Attempted to register a null transform.");
                return;
            }

            // Each call overwrites the previous reference of that type. A type not listed here is
            // ignored.
            switch (type)
            {
                case XRReferenceType.Headset:
                    headset = referenceTransform;
                    break;
                case XRReferenceType.LeftController:
                    leftController = referenceTransform;
                    break;
                case XRReferenceType.RightController:
                    rightController = referenceTransform;
                    break;
                case XRReferenceType.RigRoot:
                    xrRig = referenceTransform;
                    break;
                case XRReferenceType.RecenterTarget:
                    targetPosition = referenceTransform;
                    break;
                case XRReferenceType.EyeGaze:
                    eyeGaze = referenceTransform;
                    break;
            }

        }
    }
}

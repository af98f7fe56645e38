using UnityEngine;
using UnityEngine.InputSystem;

namespace LorroRa
{
    public class AnimateHandOnInput : MonoBehaviour
    {
        public InputActionProperty triggerValue;
        public InputActionProperty gripValue;
        public Animator handAnimator;

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            // Throws if either action property has no action assigned.
            float triggerVal = triggerValue.action.ReadValue<float>();
            float gripVal = gripValue.action.ReadValue<float>();

            // Names must match float parameters in the Animator controller, or the values are not
            // applied.
            handAnimator.SetFloat("Trigger", triggerVal);
            handAnimator.SetFloat("Grip", gripVal);
        }
    }
}

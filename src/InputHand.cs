using UnityEngine;
using UnityEngine.InputSystem;

namespace LorroRa
{
    public class InputHand : MonoBehaviour
    {
        public InputActionProperty testActionValue;
        public InputActionProperty testActionButton;


        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            // Logs two console lines every frame while enabled.
            float triggerVal = testActionValue.action.ReadValue<float>();
            Debug.Log("InputHand Value: " + triggerVal.ToString());

            // IsPressed stays true for the whole hold, not only the frame of the press.
            bool pressButton = testActionButton.action.IsPressed();
            Debug.Log("InputHand Button: " + pressButton.ToString());
        }
    }
}

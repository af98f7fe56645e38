/*
 * Lets events or other code press a UI Button by invoking its onClick listeners, and logs a
 * warning when no target is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LorroRa.Utilities
{
    public class TriggerButton : MonoBehaviour
    {
        public Button targetButton;

        public void ClickTarget()
        {
            if (targetButton != null)
            {
                // This runs the listeners even when the button is not interactable.
                targetButton.onClick.Invoke();
            }
            else
            {
                Debug.LogWarning("TriggerButton: No target button assigned!", this);
            }
        }
    }
}

/*
 * Shows or hides one target object, keeping its own flag that is read from the target's activeSelf
 * at Start.
 */
using UnityEngine;

namespace LorroRa.Utilities
{
    public class GameObjectToggle : MonoBehaviour
    {
        [SerializeField]
        private GameObject targetGameObject;
        private bool isActive;

        private void Start()
        {
            isActive = targetGameObject.activeSelf;
        }

        public void SwitchState()
        {
            // Flips the stored flag, not the target's current activeSelf.
            isActive = !isActive;
            targetGameObject.SetActive(isActive);
        }
        public void SetState(bool state)
        {
            isActive = state;
            targetGameObject.SetActive(isActive);
        }

    }
}

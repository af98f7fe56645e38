using UnityEngine;

namespace LorroRa.Utilities
{
    /// <summary>
    /// Manages switching between a list of GameObjects.
    /// </summary>
    public class GameObjectListDisplay : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private GameObject[] gameObjects;

        [Tooltip("The index of the object that should be active when the game starts.")]
        [SerializeField] private int startIndex = 0;
        [Tooltip("If true, going past the last item returns to the first (and vice versa).")]
        public bool AllowCycling = true;

        // Properties
        public int CurrentIndex => currentIndex;

        /// <summary>
        /// Stays 0 when the array is empty, even though nothing is shown.
        /// </summary>
        private int currentIndex = 0;

        private void Awake()
        {
            // With no objects, nothing is touched and every call below returns early.
            if (gameObjects == null || gameObjects.Length == 0) return;

            // Clamp start index to prevent errors if the array changes size
            int safeStart = Mathf.Clamp(startIndex, 0, gameObjects.Length - 1);
            ShowSpecific(safeStart);
        }

        /// <summary>
        /// Public method to force a specific index.
        /// </summary>
        public void ShowSpecific(int index)
        {
            if (gameObjects == null || gameObjects.Length == 0) return;

            // Out-of-range requests warn and leave the current selection unchanged.
            if (index < 0 || index >= gameObjects.Length)
            {
                Debug.LogWarning($"Index {index} out of range for {gameObject.name}", this);
                return;
            }

            // Loop through all objects: Activate target, deactivate everything else
            for (int i = 0; i < gameObjects.Length; i++)
            {
                // Safety check: only activate if it exists
                if (gameObjects[i] != null)
                {
                    gameObjects[i].SetActive(i == index);
                }
            }

            // Updated even when the target slot is null.
            currentIndex = index;
        }

        [ContextMenu("Show Next")]
        public void ShowNext()
        {
            if (gameObjects == null || gameObjects.Length == 0) return;

            int nextIndex = currentIndex + 1;

            // Handle wrapping
            if (nextIndex >= gameObjects.Length)
            {
                // With cycling off, going past the last item does nothing and logs nothing.
                if (AllowCycling)
                    nextIndex = 0;
                else
                    return; // Stop if we are at the end and cycling is off
            }

            ShowSpecific(nextIndex);
        }

        [ContextMenu("Show Previous")]
        public void ShowPrevious()
        {
            if (gameObjects == null || gameObjects.Length == 0) return;

            int prevIndex = currentIndex - 1;

            // Handle wrapping
            if (prevIndex < 0)
            {
                // For example, going back from 0 with 4 objects lands on 3.
                if (AllowCycling)
                    prevIndex = gameObjects.Length - 1;
                else
                    return; // Stop if we are at the start and cycling is off
            }

            ShowSpecific(prevIndex);
        }

        // Inspector validation to prevent weird numbers in the Editor
        private void OnValidate()
        {
            // Runs in the editor only. Awake clamps again in case the array changed afterwards.
            if (gameObjects != null && gameObjects.Length > 0)
            {
                startIndex = Mathf.Clamp(startIndex, 0, gameObjects.Length - 1);
            }
            else
            {
                startIndex = 0;
            }
        }
    }
}

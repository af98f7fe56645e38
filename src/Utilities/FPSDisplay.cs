using TMPro;
using UnityEngine;

namespace LorroRa.Utilities
{
    public class FPSDisplay : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned, or the first update throws.
        /// </summary>
        public TextMeshProUGUI fpsText;
        private float timer = 0.0f;
        private int frameCount = 0;
        private readonly float updateInterval = 1.0f; // Update every 1 second

        void Update()
        {
            // Unscaled, so changing or pausing timeScale does not skew the reading.
            timer += Time.unscaledDeltaTime;
            frameCount++;

            if (timer >= updateInterval)
            {
                // Calculate FPS based on the timer interval, not just 1.0f, a bit better DT;
                int fps = Mathf.RoundToInt(frameCount / timer);

                fpsText.text = fps.ToString();

                // Keeps the overshoot. For example, 75 frames in 1.25 s shows 60, and 0.25 s
                // carries into the next interval.
                timer -= updateInterval;
                frameCount = 0;
            }
        }
    }
}

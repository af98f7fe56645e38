/*
 * Watches a rigidbody's tilt on every physics step and, the first time it leans too far, plays a
 * spill sound, switches scene objects on or off, then quits the application after a delay.
 * FixedUpdate measures the tilt and sets the one-shot flag. OnSpill then does the effects and
 * starts the quit coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorroRa
{
    public class CoffeQuit : MonoBehaviour
    {
        [Header("Target")]
        [SerializeField]
        private Rigidbody targetRigidbody;

        [Header("Audio")]
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private AudioClip spillClip;

        [Header("Objects")]
        [SerializeField]
        private GameObject objectToEnableA;
        [SerializeField]
        private GameObject objectToEnableB;
        [SerializeField]
        private GameObject objectToDisable;

        [SerializeField]
        [Range(0f, 180f)]
        private float tiltThreshold = 70f; // degrees from upright

        [Header("Quit")]
        [SerializeField]
        [Min(0f)]
        private float quitDelay = 3f; // real time, so it works at timeScale 0

        /// <summary>
        /// Set before OnSpill runs and never cleared, so the spill sequence and the quit happen at
        /// most once per instance.
        /// </summary>
        private bool triggered;

        /// <summary>
        /// Editor callback that fills both references from this GameObject when the component is
        /// added or reset.
        /// </summary>
        private void Reset()
        {
            targetRigidbody = GetComponent<Rigidbody>();
            audioSource = GetComponent<AudioSource>();
        }

        private void FixedUpdate()
        {
            if (triggered || targetRigidbody == null) return;

            // Angle between the body's up axis and world-up.
            float tilt = Vector3.Angle(targetRigidbody.rotation * Vector3.up, Vector3.up);

            // Strictly greater: with threshold 70, a tilt of 70 does nothing and 70.1 triggers.
            // Since Vector3.Angle tops out at 180, a threshold of 180 never fires.
            if (tilt > tiltThreshold)
            {
                triggered = true;
                OnSpill(tilt);
            }
        }

        private void OnSpill(float tilt)
        {
            Debug.Log($"CoffeQuit: tilt {tilt:F1}° exceeded {tiltThreshold}°, spilling.");

            if (spillClip != null)
            {
                // Without a source, the clip plays at the body's position instead.
                if (audioSource != null)
                    audioSource.PlayOneShot(spillClip);
                else
                    AudioSource.PlayClipAtPoint(spillClip, targetRigidbody.position);
            }

            if (objectToEnableA != null) objectToEnableA.SetActive(true);
            if (objectToEnableB != null) objectToEnableB.SetActive(true);
            if (objectToDisable != null) objectToDisable.SetActive(false);

            StartCoroutine(QuitAfterDelay());
        }

        private IEnumerator QuitAfterDelay()
        {
            yield return new WaitForSecondsRealtime(quitDelay);
            // Does nothing in Editor play mode.
            Application.Quit();
        }
    }
}

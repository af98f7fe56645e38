using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace LorroRa.Utilities
{
    /// <summary>
    /// This function will trigger events after a set amount of time. That time is what you set in the Editor; it will trigger after Awake, Start, and/or when Triggered manually.
    /// <para>Note that OnAwake, you do not have access to other scripts yet, that is what OnStart is for; tho it will launch <br/>
    /// after OnAwake has fired. <br/>
    /// 
    /// DoAfterTime will not run under a disabled game object nor Prefab.</para>
    /// </summary>
    public class DoAfterTime : MonoBehaviour
    {
        /// <summary>
        /// Seconds of scaled time. WaitForSeconds does not finish while Time.timeScale is 0.
        /// </summary>
        public float timeToWait = 1f;
        public UnityEvent doOnAwake, doOnEnable, doOnStart;
        [Space]
        public UnityEvent doOnTrigger;


        /// <summary>
        /// Awake runs even when the component starts disabled, hence the check.
        /// </summary>
        void Awake()
        {
            if (this.enabled)
                StartCoroutine(DelayAwake());
        }
        /// <summary>
        /// Runs on every enable, so doOnEnable repeats each time. On first activation, this delay
        /// and the Awake delay run side by side.
        /// </summary>
        void OnEnable()
        {
            if (this.enabled)
                StartCoroutine(DelayEnable());
        }
        void Start()
        {
            if (this.enabled)
                StartCoroutine(DelayStart());
        }

        [ContextMenu("Trigger after delay")]
        public void Trigger()
        {
            // StartCoroutine fails on an inactive object, so the component must be active and
            // enabled. Each call starts its own delay, so overlapping calls all fire.
            if(this.isActiveAndEnabled)
                StartCoroutine(DelayTrigger());
        }

        IEnumerator DelayAwake()
        {
            yield return new WaitForSeconds(timeToWait);
            // Disabling the component does not stop the coroutine, so enabled is checked again
            // after the wait.
            if (this.enabled)
                doOnAwake?.Invoke();
        }
        IEnumerator DelayEnable()
        {
            yield return new WaitForSeconds(timeToWait);
            if (this.enabled)
                doOnEnable?.Invoke();
        }
        IEnumerator DelayStart()
        {
            yield return new WaitForSeconds(timeToWait);
            if (this.enabled)
                doOnStart?.Invoke();
        }

        IEnumerator DelayTrigger()
        {
            yield return new WaitForSeconds(timeToWait);
            if (this.enabled)
                doOnTrigger?.Invoke();
        }
    }
}

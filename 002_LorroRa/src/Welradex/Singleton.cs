using UnityEngine;

namespace Welradex
{
    /// <summary>
    /// Base class holding the quit flag shared by every singleton.
    /// </summary>
    public class Singleton : MonoBehaviour
    {
        [SerializeField]
        protected bool _persistent;

        public static bool isQuitting { get; private set; }

        public bool isPersistent
        {
            get { return _persistent; }
        }

        protected virtual void Awake()
        {
            // The flag is static, so any singleton's Awake clears it for all of them.
            isQuitting = false;
        }

        protected virtual void OnApplicationQuit()
        {
            isQuitting = true;
            OnAppQuit();
        }

        protected virtual void OnAppQuit()
        {
        }
    }
}

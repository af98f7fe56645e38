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

    /// <summary>
    /// One instance of T at a time, reached through instance. Awake makes it the instance (a
    /// second one destroys its own object), keeps it across scene loads when persistent, then
    /// calls OnInit; OnDestroy calls OnDispose and clears the instance.
    /// </summary>
    public abstract class Singleton<T> : Singleton where T : Singleton<T>
    {
        public static T instance { get; private set; }

        /// <summary>
        /// True while an instance exists and the game is not quitting.
        /// </summary>
        public static bool isActive
        {
            get { return instance != null && !isQuitting; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = (T)this;
            if (_persistent)
            {
                DontDestroyOnLoad(gameObject);
            }
            OnInit();
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                OnDispose();
                instance = null;
            }
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnDispose()
        {
        }
    }
}

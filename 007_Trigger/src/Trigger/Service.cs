using UnityEngine;

namespace Trigger
{
    /// <summary>
    /// Base of every service. I is the scene's instance of T (a subclass of T too), or null when
    /// the scene has none. InitService runs once, before the first use: on the first I or in
    /// Awake, whichever comes first.
    /// </summary>
    public abstract class Service<T> : MonoBehaviour where T : Service<T>
    {
        private static T _instance;

        private bool _initialized;

        public static T I
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }

                if (_instance != null)
                {
                    _instance.Initialize();
                }

                return _instance;
            }
        }

        protected void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (_initialized) return;

            _initialized = true;
            InitService();
        }

        protected virtual void InitService()
        {
        }
    }
}

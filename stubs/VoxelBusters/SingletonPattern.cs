// Stands in for VoxelBusters' SingletonPattern: one live component of type T, found in the scene or
// made on first use, kept across scene loads.
using UnityEngine;

namespace VoxelBusters.DesignPatterns
{
    public class SingletonPattern<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<T>();
                if (instance == null)
                    new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }

        public GameObject CachedGameObject
        {
            get { return gameObject; }
        }

        protected virtual void Awake()
        {
            Init();
        }

        /// <summary>
        /// The first one becomes the instance; a later copy removes its GameObject.
        /// </summary>
        protected virtual void Init()
        {
            if (instance == null || instance == this)
            {
                instance = this as T;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}

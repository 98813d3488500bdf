using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// A scene-wide service: LoadInstance puts it on a root object of its own, and a restart,
    /// which destroys the roots, clears it.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T Instance { get; protected set; }

        public static void LoadInstance()
        {
            Instance = new GameObject(typeof(T).Name).AddComponent<T>();
            Instance.LoadSettings();
            Instance.LoadData();
        }

        /// <summary>
        /// Fills the settings before LoadData runs; SingletonSettings reads them from JSON.
        /// </summary>
        protected virtual void LoadSettings()
        {
        }

        protected virtual void LoadData()
        {
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}

/*
 * Created lazily as its own GameObject on first access. Initialize starts a coroutine that waits
 * on each service before starting the next, then on each InitializableMono's coroutine in turn;
 * FindObjectsOfType sees only active objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Runs the IInitializable services by Priority, highest first, then each InitializableMono's
    /// initialization; IsInitialized turns true once all of them are done.
    /// </summary>
    public class Initializer : MonoBehaviour
    {
        private static Initializer _instance;

        /// <summary>
        /// Only SaveManager is registered, so Priority has nothing to order against.
        /// </summary>
        private readonly List<IInitializable> _services = new List<IInitializable> { SaveManager.Instance };

        /// <summary>
        /// A destroyed instance compares equal to null, so a new one is made.
        /// </summary>
        public static Initializer Instance => _instance != null ? _instance : _instance = new GameObject(nameof(Initializer)).AddComponent<Initializer>();

        public bool IsInitialized { get; private set; }

        public void Initialize() => StartCoroutine(InitializeCoroutine());

        private IEnumerator InitializeCoroutine()
        {
            foreach (var service in _services.OrderByDescending(x => x.Priority))
            {
                service.Initialize();
                yield return new WaitUntil(() => service.IsInitialized);
            }

            foreach (var mono in FindObjectsOfType<InitializableMono>())
            {
                yield return StartCoroutine(mono.InitializationCoroutine());
            }

            IsInitialized = true;
        }
    }
}

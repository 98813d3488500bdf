using System.Collections;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// A scene object that the Initializer waits for: it runs InitializationCoroutineInternal once.
    /// </summary>
    public abstract class InitializableMono : MonoBehaviour
    {
        public bool IsInitialized { get; private set; }

        public IEnumerator InitializationCoroutine()
        {
            yield return StartCoroutine(InitializationCoroutineInternal());
            IsInitialized = true;
        }

        protected abstract IEnumerator InitializationCoroutineInternal();
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Copies of a prefab under this object, handed out active and taken back inactive.
    /// </summary>
    public class GameObjectPool : MonoBehaviour
    {
        [SerializeField] private GameObject _prefab;

        private readonly Stack<GameObject> _free = new Stack<GameObject>();

        public GameObject Get()
        {
            GameObject go = _free.Count > 0 ? _free.Pop() : Instantiate(_prefab, transform, false);
            go.SetActive(true);
            return go;
        }

        public void Return(GameObject go)
        {
            go.SetActive(false);
            if (!_free.Contains(go))
            {
                _free.Push(go);
            }
        }
    }
}

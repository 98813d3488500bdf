using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Copies of a prefab under this object: Get hands one out active, ReturnObject takes it back.
    /// </summary>
    public class ObjectPool : MonoBehaviour
    {
        [SerializeField] private GameObject _prefab;

        private readonly Stack<GameObject> _free = new Stack<GameObject>();

        public GameObject Get()
        {
            var go = _free.Count > 0 ? _free.Pop() : Instantiate(_prefab, transform, false);
            go.SetActive(true);
            go.transform.SetAsLastSibling();
            return go;
        }

        public void ReturnObject(GameObject go)
        {
            go.SetActive(false);
            if (!_free.Contains(go))
            {
                _free.Push(go);
            }
        }
    }
}

using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The pool of the card menus: an ObjectPool whose objects go back through Return.
    /// </summary>
    public class GameObjectPool : ObjectPool
    {
        public void Return(GameObject go) => ReturnObject(go);
    }
}

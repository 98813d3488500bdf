using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo
{
    public static class ComponentExtension
    {
        /// <summary>
        /// The first pooled object that is free, or a new copy of the prefab under the owner,
        /// added to the pool. The caller activates it.
        /// </summary>
        public static T GetObj<T>(this Component owner, T prefab, List<T> pool) where T : CommonFxFlying
        {
            T free = pool.Find(x => x != null && !x.IsUsing);
            if (free != null)
            {
                return free;
            }

            T created = Object.Instantiate(prefab, owner.transform, false);
            pool.Add(created);
            return created;
        }
    }
}

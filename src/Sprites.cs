/*
 * Each name is loaded from Resources once and cached. An entry that is null, either because no
 * sprite had that name or because the sprite was destroyed, is loaded again on the next request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The game's sprites by name, from Resources "Sprites/&lt;name&gt;".
    /// </summary>
    public static class Sprites
    {
        private static readonly Dictionary<string, Sprite> Cache = new Dictionary<string, Sprite>();

        public static Sprite GetSprite(string name)
        {
            if (!Cache.TryGetValue(name, out Sprite sprite) || sprite == null)
            {
                sprite = Cache[name] = Resources.Load<Sprite>("Sprites/" + name);
            }

            return sprite;
        }
    }
}

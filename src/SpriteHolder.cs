using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// A named set of sprites on a prefab; a name it lacks comes from Sprites.
    /// </summary>
    public class SpriteHolder : MonoBehaviour
    {
        [SerializeField] private List<Sprite> _sprites;

        public Sprite GetSprite(string name) => _sprites.FirstOrDefault(x => x != null && x.name == name) ?? Sprites.GetSprite(name);
    }
}

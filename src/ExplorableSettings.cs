/*
 * A Unity component holding per-type layout data loaded as a resource. It stores the local offset
 * and size read by Explorable, monster positions, child part settings that become inner rooms, and
 * colorize flags.
 */
using UnityEngine;

namespace AlvoRo {
    public class ExplorableSettings : MonoBehaviour {
        [SerializeField] public ExplorableType Type;
        [SerializeField] public int LocalX;
        [SerializeField] public int LocalY;
        [SerializeField] public int Width;
        [SerializeField] public int Height;
        [SerializeField] public int RectWidth;
        [SerializeField] public int RectHeight;
        [SerializeField] public string OverridenBlick;

        [SerializeField] public System.Collections.Generic.List<Vector2> MonsterPositions;

        [SerializeField] public System.Collections.Generic.List<ExplorableSettings> Parts;

        //Colorize
        [Header("Colorize"), Space(10)] 
        [SerializeField] public bool Main;
        [SerializeField] public bool Submain;
        [SerializeField] public bool Lamps;

        /// <summary>
        /// The value is simply the part count, so DetailSplitter's loop up to Value always stays
        /// within the Parts list.
        /// </summary>
        public int Value {
            get { return Parts.Count; }
        }
    }
}

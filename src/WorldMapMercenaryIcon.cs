/*
 * Shows a mercenary icon on the map; entering any 2D trigger calls GameManager.CompleteGame with
 * false.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// The Rigidbody2D and BoxCollider2D are required so OnTriggerEnter2D can fire.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D), typeof(BoxCollider2D))]
    public class WorldMapMercenaryIcon : MonoBehaviour
    {
        [SerializeField] private Image _mercenaryImage;

        private void OnTriggerEnter2D(Collider2D other) => GameManager.Instance.CompleteGame(false);

        public void SetImage(Mercenary merc)
        {
            // An empty icon id leaves the current sprite unchanged.
            if (string.IsNullOrEmpty(merc.SmallIconId)) return;
            _mercenaryImage.sprite = Sprites.GetSprite(merc.SmallIconId);
            _mercenaryImage.SetNativeSize();
        }
    }
}

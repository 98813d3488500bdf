using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// The icon of a monster's ability on its battle panel; it flashes when the ability is used.
    /// </summary>
    public class AbilityIcon : MonoBehaviour
    {
        [SerializeField] private Image _icon;

        public AbilityType AbilityType { get; private set; }

        public void Init(AbstractAbility ability)
        {
            AbilityType = ability.Type;
            _icon.sprite = Sprites.GetSprite(ability.Icon);
            _icon.color = Color.white;
        }

        public void Blick()
        {
            _icon.DOKill();
            _icon.color = Color.white;
            _icon.DOColor(Color.yellow, 0.15f).SetLoops(4, LoopType.Yoyo);
        }

        public void Deinit()
        {
            _icon.DOKill();
            Destroy(gameObject);
        }
    }
}

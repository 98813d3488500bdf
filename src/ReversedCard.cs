using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// A dealt card, face down. A click flips it: its Card opens, applying its reward unless the
    /// deal is fake, and turns face up in its place. Later clicks go to the Card.
    /// </summary>
    public class ReversedCard : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Image _cover;

        private bool _faceDown;

        public bool FakeOpen { private get; set; }

        public Card Card { private get; set; }

        public CardRarity Rarity
        {
            set
            {
                _cover.sprite = Sprites.GetSprite(value == CardRarity.Common ? "card_back" : "card_back_gold");
                _faceDown = true;
                transform.localScale = Vector3.one;
            }
        }

        public void OnPointerClick(PointerEventData eventData) => TryClick();

        public bool TryClick()
        {
            if (_faceDown && gameObject.activeSelf)
            {
                _faceDown = false;
                SoundManager.Instance.ButtonClick();
                Card.transform.position = transform.position;
                Card.Open(FakeOpen);
                DOTween.Sequence()
                    .Append(transform.DOScaleX(0, 0.15f))
                    .AppendCallback(() => gameObject.SetActive(false))
                    .Append(Card.transform.DOScaleX(1, 0.15f));
                return true;
            }

            return Card != null && Card.TryClick();
        }
    }
}

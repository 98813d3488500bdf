/*
 * Init binds a card to a weapon, and Refresh reads that weapon afresh on each call, so it can
 * redraw the card after the weapon changes. A click plays the button sound and raises Selected
 * with the card. IsSelected only shows or hides the highlight, so whoever listens to Selected
 * decides which card counts as selected.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// A weapon in the inventory's scroll: its picture, damage and owner. A click selects it.
    /// </summary>
    public class WeaponCard : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Image _selection;
        [SerializeField] private Image _ownerIcon;
        [SerializeField] private TextMeshProUGUI _damage;
        [SerializeField] private TextMeshProUGUI _ammoCapacity;
        [SerializeField] private CanvasGroup _canvasGroup;

        private bool _isSelected;

        public event Action<WeaponCard> Selected = c => { };

        public Weapon Weapon { get; private set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                _selection.gameObject.SetActive(value);
            }
        }

        public void Init(Weapon weapon)
        {
            Weapon = weapon;
            name = weapon.Id;
            Refresh();
        }

        public void Refresh()
        {
            _icon.sprite = Sprites.GetSprite(Weapon.Id);
            _damage.text = Weapon.Damage.ToString();
            // Weapons with endless ammo show 999 instead of their capacity.
            _ammoCapacity.text = Weapon.EndlessAmmo ? "999" : Weapon.AmmoCapacity.ToString();
            // The owner icon is hidden for an unowned weapon, and its sprite is looked up only
            // when there is an owner.
            _ownerIcon.gameObject.SetActive(Weapon.Owner != null);
            if (Weapon.Owner != null)
            {
                _ownerIcon.sprite = Sprites.GetSprite(Weapon.Owner.SmallIconId);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            SoundManager.Instance.ButtonClick();
            Selected(this);
        }

        /// <summary>
        /// Fades out, then destroys the card.
        /// </summary>
        public void SmoothDestroy() => StartCoroutine(SmoothDestroyCoroutine());

        private IEnumerator SmoothDestroyCoroutine()
        {
            // The card is destroyed only after the 0.25-second fade finishes. The wait also ends
            // if the fade tween is killed first.
            yield return _canvasGroup.DOFade(0, 0.25f).WaitForCompletion();
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // Drops every subscriber so the destroyed card keeps no listener delegates alive.
            Selected = c => { };
        }
    }
}

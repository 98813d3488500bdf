/*
 * Shows one ammo type's count from GlobalInventory on an on or off background sprite chosen by
 * IsSelected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class InventoryAmmoPanel : MonoBehaviour
    {
        [SerializeField] 
        private AmmoType _ammoType;
        [SerializeField] 
        private Image _background;
        [SerializeField] 
        private TextMeshProUGUI _amountText;

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            // Every assignment redraws, so the count is re-read from GlobalInventory only here and
            // in Awake.
            set
            {
                _isSelected = value;
                Refresh();
            }
        }

        public AmmoType AmmoType => _ammoType;

        private void Awake()
        {
            Refresh();
        }

        private void Refresh()
        {
            var suffix = IsSelected ? "on" : "off";
            var spriteName = "ammo_back_" + suffix;

            _background.sprite = Sprites.GetSprite(spriteName);
            _amountText.text = GlobalInventory.Instance.GetAmmo(_ammoType).ToString();
        }
    }
}

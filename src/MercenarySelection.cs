/*
 * Draws one mercenary's selection tile and handles its clicks. SetModel either shows the hidden
 * overlay and stops, with no event subscriptions or click listener, or draws the tile and
 * subscribes to unlock, current-mercenary, level-up and language changes so UpdatePanel redraws
 * it. Clicking an unlocked tile makes its mercenary current and clears a pending level-up badge;
 * clicking a locked one raises LockedMercenaryClicked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class MercenarySelection : MonoBehaviour
    {
        [SerializeField] 
        private Image _background;
        [SerializeField]
        private Image _mercIcon;
        [SerializeField]
        private Image _namePlate;
        [SerializeField]
        private Image _selectionBorder;
        [SerializeField] 
        private TextMeshProUGUI _nameText;
        [SerializeField] 
        private Sprite _namePlateActive;
        [SerializeField]
        private Sprite _namePlateInactive;
        [SerializeField]
        private Sprite _backgroundActive;
        [SerializeField]
        private Sprite _backgroundInactive;
        [SerializeField] 
        private GameObject _levelupObject;
        [SerializeField]
        private GameObject _hiddenPanel;

        private Mercenary _model;

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event Action LockedMercenaryClicked = () => {};

        public void SetModel(Mercenary model)
        {
            _model = model;

            if (_model.IsHidden)
            {
                MakeHidden();
                return;
            }

            UpdatePanel();

            // These subscriptions are removed in OnDestroy; the click listener is added only on
            // this path, so a hidden tile gets no OnClick listener from here.
            Mercenaries.Instance.OnUnlocked += OnMercenaryUnlocked;
            Mercenaries.Instance.CurrentMercenaryChanged += OnCurrentMercenaryChanged;
            Mercenaries.Instance.OnLevelUp += OnMercenaryLevelUp;
            GetComponent<Button>().onClick.AddListener(OnClick);

            LocalizationManager.Instance.OnLangChanged += UpdatePanel;

            _levelupObject.SetActive(model.ShowLevelUp);
        }

        /// <summary>
        /// Only a level-up of this tile's own type updates the badge, from the model's ShowLevelUp
        /// flag.
        /// </summary>
        private void OnMercenaryLevelUp(MercenaryType mercenaryType)
        {
            if (mercenaryType == _model.Type)
            {
                _levelupObject.SetActive(_model.ShowLevelUp);
            }
        }

        /// <summary>
        /// Each manager is checked for null first, so unsubscribing is skipped for a manager that
        /// no longer exists.
        /// </summary>
        private void OnDestroy()
        {
            if (Mercenaries.Instance != null)
            {
                Mercenaries.Instance.OnLevelUp -= OnMercenaryLevelUp;
                Mercenaries.Instance.OnUnlocked -= OnMercenaryUnlocked;
                Mercenaries.Instance.CurrentMercenaryChanged -= OnCurrentMercenaryChanged;
            }

            if (LocalizationManager.Instance != null)
            {
                LocalizationManager.Instance.OnLangChanged -= UpdatePanel;
            }
        }

        private void OnMercenaryUnlocked(MercenaryType mercenaryType)
        {
            if (mercenaryType == _model.Type)
            {
                UpdatePanel();
            }
        }

        private void OnCurrentMercenaryChanged(Mercenary mercenary)
        {
            UpdatePanel();
        }

        /// <summary>
        /// Unlocked state picks the active or inactive sprites, and locked mercenaries get a
        /// near-black portrait tint; the border shows only on the current mercenary. A name such as
        /// A-B is shown as A- and B on two lines.
        /// </summary>
        private void UpdatePanel()
        {
            _hiddenPanel.SetActive(false);

            _background.sprite = _model.IsUnlocked ? _backgroundActive : _backgroundInactive;
            _namePlate.sprite = _model.IsUnlocked ? _namePlateActive : _namePlateInactive;
            _selectionBorder.enabled = Mercenaries.Instance.CurrentMercenary == _model;
            _nameText.text = _model.Name.Replace("-", $"-{Environment.NewLine}");
            _mercIcon.sprite = Sprites.GetSprite(_model.Id);
            _mercIcon.color = _model.IsUnlocked ? Color.white : new Color(0.05f, 0.05f, 0.05f, 1f);
            _mercIcon.SetNativeSize();
        }

        private void MakeHidden()
        {
            _hiddenPanel.SetActive(true);
        }

        /// <summary>
        /// Selecting a tile with a pending badge also plays the upgrade sound and stores
        /// ShowLevelUp as false, so the badge stays off when SetModel runs again with this model.
        /// </summary>
        private void OnClick()
        {
            if (_model.IsHidden)
            {
                return;
            }
            
            if (_model.IsUnlocked)
            {
                Mercenaries.Instance.CurrentMercenary = _model;
                SoundManager.Instance.ButtonClick();

                if (_levelupObject.activeSelf)
                {
                    SoundManager.Instance.Upgrade();
                    _levelupObject.SetActive(false);
                    _model.ShowLevelUp = false;
                }
            }
            else
            {
                LockedMercenaryClicked();
            }
        }
    }
}

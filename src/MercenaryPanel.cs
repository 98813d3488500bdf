/*
 * Shows a mercenary's portrait, level, health, secondary weapon damage and perks, refreshing when
 * SetModel assigns a model and whenever Mercenaries reports a perk upgrade. Portrait offsets per
 * mercenary type come from the serialized MercOffset list and are turned into a dictionary in
 * Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class MercenaryPanel : MonoBehaviour
    {
        [SerializeField] 
        private Image _mercenaryIcon;
        [SerializeField]
        private TextMeshProUGUI _mercenaryLevel;
        [SerializeField]
        private TextMeshProUGUI _mercenaryHealth;
        [SerializeField]
        private TextMeshProUGUI _mercenaryAxeDamage;
        [SerializeField]
        private PerkPanel[] _perkPanels;
        [SerializeField] 
        private MercOffset[] _offsets;

        private  Dictionary<MercenaryType, Vector2> _positions;
        private Mercenary _model;

        /// <summary>
        /// Type holds a MercenaryType name as text; Awake parses it with Enum.Parse, which throws
        /// on an unknown name, and ToDictionary throws if two entries name the same type.
        /// </summary>
        [Serializable]
        private struct MercOffset
        {
            [SerializeField]
            public string Type;
            [SerializeField]
            public Vector2 Offset;
        }

        private void Awake()
        {
            Mercenaries.Instance.PerkUpgraded += OnPerkUpgraded;

            _positions = _offsets.ToDictionary(x => (MercenaryType)Enum.Parse(typeof(MercenaryType), x.Type), y => y.Offset);
        }

        private void OnDestroy()
        {
            if (Mercenaries.Instance != null)
            {
                Mercenaries.Instance.PerkUpgraded -= OnPerkUpgraded;
            }
        }

        private void OnPerkUpgraded(Perk perk)
        {
            Refresh();
        }

        public void SetModel(Mercenary mercenary)
        {
            _model = mercenary;

            Refresh();
        }

        /// <summary>
        /// Relies on SetModel having set _model; a type without an offset entry makes the
        /// dictionary lookup throw KeyNotFoundException. Every perk panel gets the same model.
        /// </summary>
        private void Refresh()
        {
            _mercenaryIcon.sprite = Sprites.GetSprite(_model.Id);
            _mercenaryIcon.SetNativeSize();

            var pos = _positions[_model.Type];
            _mercenaryIcon.rectTransform.anchoredPosition = pos;

            _mercenaryLevel.text = _model.Level.ToString();
            _mercenaryHealth.text = _model.Health.ToString();
            _mercenaryAxeDamage.text = _model.GetResultDamage(_model.SecondaryWeapon).ToString();

            foreach (var perkPanel in _perkPanels)
            {
                perkPanel.SetModel(_model);
            }
        }
    }
}

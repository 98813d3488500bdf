#region

using TMPro;
using UnityEngine;

#endregion


namespace AlvoRo
{
    /// <summary>
    /// Shows the current mercenary's name, weapon tabs and mercenary panel.
    /// </summary>
    public class InventoryMenu: CommonMenu
    {
        [SerializeField]
        private TextMeshProUGUI _nameField;
        
        [SerializeField]
        private WeaponTabPanel _weaponTabPanel;
        
        [SerializeField]
        private MercenaryPanel _mercenaryPanel;

        private Mercenary      _model;
        
        void Start()
        {
            // Takes the mercenary selected when the menu opens; later changes are not picked up.
            SetModel( SingletonSettings<Mercenaries>.Instance.CurrentMercenary );
        }

        private void SetModel( Mercenary model )
        {
            _model = model;
            _weaponTabPanel.Init( model );
            _mercenaryPanel.SetModel( model );
            UpdateView();
        }

        void Update()
        {
        }

        private void UpdateView()
        {
            _nameField.text = _model.Name;
        }
    }
}

/*
 * Shows and switches the current mercenary. Start binds the child selection widgets to mercenaries
 * and subscribes to the current-mercenary event. Arrow keys change the current mercenary, and the
 * change reaches SetModel through that event. OnDestroy removes the subscription.
 */
#region

using TMPro;
using UnityEngine;

#endregion


namespace AlvoRo
{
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
            // Takes the mercenary selected when the menu opens, and then each one selected in it.
            SetModel( SingletonSettings<Mercenaries>.Instance.CurrentMercenary );
            var mercs = SingletonSettings<Mercenaries>.Instance.GetAll();
            var selections = GetComponentsInChildren<MercenarySelection>( true );
            // Pairs selections and mercenaries by index and stops at the shorter list, so extra
            // selections are left unset.
            for ( int i = 0; i < selections.Length && i < mercs.Count; i++ )
            {
                selections[ i ].SetModel( mercs[ i ] );
            }

            SingletonSettings<Mercenaries>.Instance.CurrentMercenaryChanged += SetModel;
        }

        private void OnDestroy()
        {
            // Skips unsubscribing when the settings instance is null at teardown.
            if ( SingletonSettings<Mercenaries>.Instance != null )
            {
                SingletonSettings<Mercenaries>.Instance.CurrentMercenaryChanged -= SetModel;
            }
        }

        /// <summary>
        /// Passes the model to the weapon tab and mercenary panel and then refreshes the name, so
        /// the model must not be null.
        /// </summary>
        private void SetModel( Mercenary model )
        {
            _model = model;
            _weaponTabPanel.Init( model );
            _mercenaryPanel.SetModel( model );
            UpdateView();
        }

        void Update()
        {
            if ( Input.GetKeyDown( KeyCode.RightArrow ) )
            {
                SingletonSettings<Mercenaries>.Instance.NextMercenary();
            }
            else if ( Input.GetKeyDown( KeyCode.LeftArrow ) )
            {
                SingletonSettings<Mercenaries>.Instance.PrevMercenary();
            }
        }

        private void UpdateView()
        {
            _nameField.text = _model.Name;
        }
    }
}

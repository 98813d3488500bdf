#region
using DG.Tweening;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace AlvoRo
{
    public class MainMenu : CommonMenu
    {
        [SerializeField]
        private Button achievsButton;

        [SerializeField]       
        private Image startFade;

        [SerializeField]
        private Button _playButton;
        
        public override bool HiddenCloseButton => true;

        void Start()
        {
            achievsButton.onClick.AddListener(OnButtonAchievsClicked);
            _playButton.onClick.AddListener(OnEnterPressed);
            startFade.gameObject.SetActive( true );
            startFade.color = new Color( 1, 1, 1, 1 );

            // The overlay is deactivated once fully transparent, half a second after start.
            startFade.DOFade( 0, .5f )
                     .OnComplete( () =>
                     {
                         startFade.gameObject.SetActive( false );
                     } );
        }
        void Update()
        {
            if ( Input.GetKeyDown( KeyCode.I ) || Input.GetKeyDown( KeyCode.B ) )
            {
                // Opens the inventory only when MenuManager reports no other menu open, checked
                // with this menu's type.
                if ( !MenuManager.Instance.IsAnyMenuOpened( GetType() ) )
                {
                    MenuManager.Instance.OpenMenu<InventoryMenu>( );
                }   
            }
        }
        private void OnButtonAchievsClicked()
        {
            SteamFriends.ActivateGameOverlay("Achievements");
        }

        public override void OnCloseButtonClick()
        {
            // A count of one means only this menu is open, so back opens the exit prompt;
            // otherwise it does nothing.
            if ( MenuManager.Instance.GetOpenedMenusCount() == 1 )
            {
                MenuManager.Instance.OpenMenu<ExitMenu>( );
            }
        }

        public override void OnEnterPressed()
        {
            base.OnEnterPressed();
           
            // Play is ignored while a tutorial runs.
            if (TutorialManager.Instance.InTutorial)
            {
                return;
            }
            
            if ( _playButton.interactable )
            {
                // Disabling the button first means only the first press opens the world map and
                // closes this menu. The map opens in raid-start mode with the current mercenary.
                _playButton.interactable = false;
                var worldMapScreen = ScreenManager.Instance.ActivateScreen<WorldMapScreen>();
                var currentMerc = SingletonSettings<Mercenaries>.Instance.CurrentMercenary;
                worldMapScreen.Init( WorkMode.StartRaid, currentMerc, true );
                MenuManager.Instance.CloseMenu<MainMenu>();
            }
        }
    }
}

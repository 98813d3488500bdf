/*
 * Shows a notice for one map event. SetEvent stores the event and Start picks its localized
 * description and sprite, so SetEvent must be called before Start. The OK button, the alternate
 * back button and Enter all close the menu through the base close handler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class MapEventMenu : CommonMenu
    {
        [SerializeField]
        private Button buttonOk;
        
        [SerializeField]
        private Button altBackButton;
        
        [SerializeField]
        private Image eventImg;
        
        [SerializeField]
        private TextMeshProUGUI eventDesc;

        [SerializeField]
        private Sprite carnageSprite;
        
        [SerializeField]
        private Sprite boxesSprite;
        
        [SerializeField]
        private Sprite gasesSprite;
        
        [SerializeField]
        private Sprite superArmorSprite;
        
        private MapEvent _currentEvent;
        
        public override bool HiddenCloseButton => true;

        public void SetEvent( MapEvent mapEvent )
        {
            _currentEvent = mapEvent;
        }

        /// <summary>
        /// Listeners are added before the switch, so closing works whichever event is set.
        /// </summary>
        void Start()
        {
            buttonOk.onClick.AddListener( OnCloseButtonClick );
            altBackButton.onClick.AddListener( OnCloseButtonClick );
            
            // Each of the four handled events sets a localization key and a sprite. Any other
            // value leaves the text and image as they are.
            switch ( _currentEvent )
            {
                case MapEvent.Carnage :
                    eventDesc.text = Singleton<LocalizationManager>.Instance.Get("ui.event_carnage");
                    eventImg.sprite = carnageSprite;
                    break;
                case MapEvent.Boxes:
                    eventDesc.text = Singleton<LocalizationManager>.Instance.Get("ui.event_boxes");
                    eventImg.sprite = boxesSprite;
                    break;
                case MapEvent.ToxicGas:
                    eventDesc.text = Singleton<LocalizationManager>.Instance.Get("ui.event_gases");
                    eventImg.sprite = gasesSprite;
                    break;
                case MapEvent.SuperArmor:
                    eventDesc.text = Singleton<LocalizationManager>.Instance.Get("ui.event_superarmor");
                    eventImg.sprite = superArmorSprite;
                    break;
            }
        }

        public override void OnEnterPressed()
        {
            OnCloseButtonClick();
        }
    }
}

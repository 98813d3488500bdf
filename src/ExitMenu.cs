/*
 * Confirms quitting: the exit button and Enter call Application.Quit, while the cancel and
 * alternate back buttons both go through the base close handler.
 */
#region

using TMPro;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace AlvoRo
{
    public class ExitMenu : CommonMenu
    {
        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private Button _exitButton;

        [SerializeField]
        private Button _altBackButton;
        
        /// <summary>
        /// Listeners are added in Start, so the buttons do nothing before it runs.
        /// </summary>
        private void Start()
        {
            _exitButton.onClick.AddListener(OnExitButtonClicked);
            _altBackButton.onClick.AddListener(OnCloseButtonClick);
            _cancelButton.onClick.AddListener(OnCloseButtonClick);
        }

        private void OnExitButtonClicked()
        {
            Application.Quit();
        }

        public override void OnEnterPressed()
        {
            OnExitButtonClicked();
        }
    }
}

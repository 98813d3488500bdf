/*
 * Shows a progress screen that tells every stat panel to refresh its state each time the menu is
 * enabled, and wires the alternate back button to close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class TotalProgressMenu : CommonMenu
    {
        [SerializeField]
        private Button altBackButton;
        [SerializeField] private List<StatPanel> statPanels;
  
        private void Start()
        {
            altBackButton.onClick.AddListener(OnCloseButtonClick);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            foreach (var panel in statPanels)
            {
                panel.UpdateState();
            }
        }

    }
}

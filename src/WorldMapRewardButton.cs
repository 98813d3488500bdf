/*
 * Starts rewarding on click when the node is Actual and a screen is set; once passed, the skull
 * image gives way to the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class WorldMapRewardButton : AbstractWorldMapNodeButton
    {
        [SerializeField] private Image _skullImage;

        protected override void OnClick()
        {
            if (WorldMapScreen == null || State != WorldMapNodeState.Actual)
                return;

            WorldMapScreen.StartRewarding();
        }


        /// <summary>
        /// Hides the skull after the base state change and shows the inherited text label.
        /// </summary>
        public override void MakePassed()
        {
            base.MakePassed();
            _skullImage.gameObject.SetActive(false);
            _text.gameObject.SetActive(true);
        }
    }
}

/*
 * A storyline node that opens a dialog on click while Actual, with its talk icon visible only in
 * the Actual state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class WorldMapStorylinePanel : AbstractWorldMapNodeButton
    {
        [SerializeField] private Image _talkIcon;

        protected override void OnClick()
        {
            if (WorldMapScreen == null || State != WorldMapNodeState.Actual)
                return;
            WorldMapScreen.StartDialog();
        }

        public override void MakeActual()
        {
            base.MakeActual();
            _talkIcon.gameObject.SetActive(true);
        }

        public override void MakeLocked()
        {
            base.MakeLocked();
            _talkIcon.gameObject.SetActive(false);
        }

        public override void MakePassed()
        {
            base.MakePassed();
            _talkIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Turns off the fx arrow that the base button can show.
        /// </summary>
        protected override bool ShowFxArrow => false;
    }
}

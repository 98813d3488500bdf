/*
 * A button that plays a short scale bounce, and optionally a click sound, on each pointer press.
 * It turns off the standard Selectable transition and builds one reusable sequence in Awake: scale
 * to 0.9 over 0.125s, overshoot to 1.05 over 0.09s, then settle at 1.0 over 0.05s, for 0.265s in
 * all.
 */
using DG.Tweening;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    public class ButtonFeedback : UnityEngine.UI.Button
    {
        private Sequence feedbackSeq;
        public bool useSoundFeedback = true;
        protected override void Awake()
        {
            base.Awake();
            transition = Transition.None;
            // Auto-kill is off and the sequence starts paused, so it survives completion and
            // Restart can replay it on every press.
            feedbackSeq = DOTween.Sequence().SetAutoKill(false).Pause();
            feedbackSeq.Append(transform.DOScale(0.9f, 0.125f));
            feedbackSeq.Append(transform.DOScale(1.05f, 0.09f));
            feedbackSeq.Append(transform.DOScale(1.0f, 0.05f));
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            if (useSoundFeedback)
            {
                SoundManager.Instance.ButtonClick();
            }
            feedbackSeq.Restart();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The sequence is never auto-killed, so it is killed here when the button is
            // destroyed.
            feedbackSeq.Kill();
        }
    }
}

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// Base of the level-complete and game-over menus: a full-screen fade, the title, the raid's
    /// results and the continue button. The Process methods start at once and return what to wait on.
    /// </summary>
    public abstract class CommonEndRaidMenu : CommonMenu
    {
        [SerializeField] protected Button continueButton;
        [SerializeField] protected RaidStatsGroup raidStatsGroup;
        [SerializeField] protected RectTransform title;
        [SerializeField] protected RectTransform content;
        [SerializeField] private Image _fade;

        protected bool IsAnimationActive { get; set; }

        protected void HideContinueButton() => continueButton.gameObject.SetActive(false);

        protected YieldInstruction ProcessShowFade()
        {
            _fade.gameObject.SetActive(true);
            return _fade.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
        }

        protected YieldInstruction ProcessHideFade() =>
            _fade.DOFade(0, 0.3f).SetEase(Ease.Linear).OnComplete(() => _fade.gameObject.SetActive(false)).WaitForCompletion();

        protected YieldInstruction ProcessShowContinueButton()
        {
            continueButton.gameObject.SetActive(true);
            continueButton.transform.localScale = Vector3.zero;
            return continueButton.transform.DOScale(1, 0.2f).WaitForCompletion();
        }
    }
}

/*
 * Poison bar that shows an avatar's toxic level as a fraction of its maximum health, measured
 * against its grandparent's width. While enabled, the bar image pulses its alpha between 0.2 and 1
 * each second. SetModel subscribes to toxic level changes and sets the first ratio; later events
 * use the values they carry.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class PoisonBar : BaseBar<CommonAvatar>
    {
        private Image _bar;

        protected override void Awake()
        {
            base.Awake();
           _bar = GetComponent<Image>(); 
        }

        private void OnEnable()
        {
            // Clears any earlier pulse before starting a new one, so enabling again does not add a
            // second loop.
            _bar.DOKill();
            _bar.color = new Color(1, 1, 1, 0.2f);
            _bar.DOFade(1f, 1f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _bar.DOKill();
        }

        public override void SetModel(CommonAvatar model)
        {
            base.SetModel(model);
            // For example, a toxic level of 20 with 100 max health gives 0.2; with a grandparent
            // 300 wide, the bar is 60 wide.
            SetRatio((float)model.ToxicLevel / model.MaxHealth);
        }

        protected override float GetMaxWidth()
        {
            // Measured against the grandparent rather than the parent, as with the white bar.
            return ((RectTransform)Transform.parent.parent).rect.width;
        }

        private void OnToxicLevelChanged(int newValue, int maxValue)
        {
            SetRatio((float)newValue / maxValue);
        }

        protected override void Subscribe()
        {
            if (Model == null)
            {
                return;
            }

            // Removes any earlier handler so it is not added twice.
            Unsubscribe();
            Model.ToxicLevelChanged += OnToxicLevelChanged;
        }

        protected override void Unsubscribe()
        {
            if (Model == null)
            {
                return;
            }

            Model.ToxicLevelChanged -= OnToxicLevelChanged;
        }
    }
}
